// Stand-in for the IDE's base of stored objects that can be saved for another profile
// (PELTELOR.ElreVia.Core.Components).
namespace PELTELOR.ElreVia.Core.Components
{
    public abstract class GenericObject2 : GenericObject, IArchivable2
    {
        /// <summary>The storage form of a generic collection member; null for the default.</summary>
        public virtual GenericCollectionSerializationMode? GetGenericCollectionSerializationMode(string valueName, IArchiveVersionInfo info, bool forceLegacy, IArchiveReporter reporter)
        {
            return null;
        }
    }
}
