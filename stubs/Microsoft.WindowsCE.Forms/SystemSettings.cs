// Stand-in for the handheld's device assembly Microsoft.WindowsCE.Forms: the desktop has no
// rotating screen, so the orientation is only a value that starts upright and keeps what it is set to.
namespace Microsoft.WindowsCE.Forms
{
    public enum ScreenOrientation
    {
        Angle0,
        Angle90,
        Angle180,
        Angle270
    }

    public static class SystemSettings
    {
        public static ScreenOrientation ScreenOrientation { get; set; }
    }
}
