using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[DebuggerNonUserCode]
internal sealed class ImageResources
{
    private static ResourceManager mResourceManager;
    private static CultureInfo mResourceCulture;

    internal ImageResources()
    {
    }

    internal static ResourceManager GetResourceManager()
    {
        if (mResourceManager == null)
        {
            mResourceManager = new ResourceManager("RenmeLix.Properties.Resources", typeof(ImageResources).Assembly);
        }
        return mResourceManager;
    }

    internal static CultureInfo GetResourceCulture()
    {
        return mResourceCulture;
    }

    internal static void SetResourceCulture(CultureInfo inCulture)
    {
        mResourceCulture = inCulture;
    }

    internal static Bitmap GetIconBitmap()
    {
        return (Bitmap)GetResourceManager().GetObject("Icon", mResourceCulture);
    }

    internal static Bitmap GetLogoBitmap()
    {
        return (Bitmap)GetResourceManager().GetObject("Logo", mResourceCulture);
    }
}
