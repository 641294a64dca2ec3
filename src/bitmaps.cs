using System.Windows.Media.Imaging;

namespace AtasciiView {
    /// <summary>
    /// The glyph images, one per byte value: Main.LoadBitmaps fills standard and international at
    /// start, and LoadCustom fills custom from a chosen folder (null until one loads).
    /// </summary>
    public static class bitmaps {
        public static BitmapImage[] standard;
        public static BitmapImage[] international;
        public static BitmapImage[] custom;
    }
}
