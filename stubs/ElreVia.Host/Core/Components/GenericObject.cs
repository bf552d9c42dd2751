// Stand-in for the IDE's base of stored objects (PELTELOR.ElreVia.Core.Components): Clone is a deep
// copy of the [DefaultSerialization] fields through the plain binary archive.
using System;
using System.IO;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.Core.Components
{
    public abstract class GenericObject : IGenericObject, IArchivable, ICloneable
    {
        public virtual object Clone()
        {
            using (var mem = new MemoryStream())
            {
                var writer = new BinaryArchiveWriter();
                writer.Initialize(mem, System.Text.Encoding.UTF8);
                writer.Save(this);
                mem.Position = 0;
                var reader = new BinaryArchiveReader();
                reader.Initialize(mem);
                return reader.Load();
            }
        }

        /// <summary>Called by the archive reader once the fields are filled.</summary>
        public virtual void AfterDeserialize()
        {
        }
    }
}
