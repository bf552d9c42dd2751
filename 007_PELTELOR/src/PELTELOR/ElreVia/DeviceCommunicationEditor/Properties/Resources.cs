using System.Drawing;

namespace PELTELOR.ElreVia.DeviceCommunicationEditor.Properties
{
    /// <summary>
    /// The images of the part (blank 16x16 placeholders).
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap GrantPermissionSmall => new Bitmap(16, 16);

        internal static Bitmap DenyPermissionSmall => new Bitmap(16, 16);

        internal static Bitmap Download => new Bitmap(16, 16);

        internal static Bitmap Upload => new Bitmap(16, 16);
    }
}
