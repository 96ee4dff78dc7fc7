using System.Globalization;
using Xunit;

public class ResourceTests
{
    [Fact]
    public void StringsComeFromTheDefaultSet()
    {
        Resources2.SetCulture(new CultureInfo("de-DE"));
        Assert.Equal("The meeting m1 no longer exists. Delete this appointment?", string.Format(Resources2.GetResourceString("MoveConfToTrash"), "m1"));
        Assert.NotNull(Resources2.GetResourceString("NotAllDataForMigrated"));
        Assert.NotNull(Resources2.GetResourceString("FailedUpdateMeeting"));
        Assert.Null(Resources2.GetResourceString("NoSuchKey"));
    }

    [Fact]
    public void IconAndLogoAreBitmaps()
    {
        Assert.Equal(16, ImageResources.GetIconBitmap().Width);
        Assert.Equal(32, ImageResources.GetLogoBitmap().Width);
    }
}
