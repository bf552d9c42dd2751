// Stand-in for the IDE's resource manager interface (PELTELOR.ElreVia.Core).
using System;
using System.Drawing;

namespace PELTELOR.ElreVia.Core
{
    public interface IResourceManager
    {
        string GetString(Type type, string name);
        Icon GetIcon(Type type, string resourceName);
        Bitmap GetBitmap(Type type, string resourceName);
    }
}
