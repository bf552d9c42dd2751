// Stand-in for the IDE's resource manager: strings from the .resources named after a type,
// icons and bitmaps from the manifest resources of the type's assembly.
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;

namespace PELTELOR.ElreVia.Core
{
    public class ResourceManager : IResourceManager
    {
        private readonly ConcurrentDictionary<Type, System.Resources.ResourceManager> _managers = new ConcurrentDictionary<Type, System.Resources.ResourceManager>();

        public string GetString(Type type, string name)
        {
            var manager = _managers.GetOrAdd(type, t => new System.Resources.ResourceManager(t.FullName, t.Assembly));
            return manager.GetString(name) ?? name;
        }

        public Icon GetIcon(Type type, string resourceName)
        {
            using (Stream stream = type.Assembly.GetManifestResourceStream(resourceName))
                return stream == null ? null : new Icon(stream);
        }

        public Bitmap GetBitmap(Type type, string resourceName)
        {
            using (Stream stream = type.Assembly.GetManifestResourceStream(resourceName))
                return stream == null ? null : new Bitmap(stream);
        }
    }
}
