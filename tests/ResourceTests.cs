/*
 * Checks that text resources come from the default set whatever culture is chosen, that an unknown
 * key gives null, and that both bitmaps load with their expected widths.
 */
using System.Globalization;
using Xunit;

public class ResourceTests
{
    [Fact]
    public void StringsComeFromTheDefaultSet()
    {
        Localization.SetCulture(new CultureInfo("de-DE"));
        Assert.Equal("The meeting m1 no longer exists. Delete this appointment?", string.Format(Localization.GetResourceString("MoveConfToTrash"), "m1"));
        Assert.NotNull(Localization.GetResourceString("NotAllDataForMigrated"));
        Assert.NotNull(Localization.GetResourceString("FailedUpdateMeeting"));
        Assert.Null(Localization.GetResourceString("NoSuchKey"));
    }

    [Fact]
    public void IconAndLogoAreBitmaps()
    {
        Assert.Equal(16, ImageResources.GetIconBitmap().Width);
        Assert.Equal(32, ImageResources.GetLogoBitmap().Width);
    }
}
