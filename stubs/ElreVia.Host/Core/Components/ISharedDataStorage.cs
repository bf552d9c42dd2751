// Stand-in for the IDE's shared data storage interfaces (PELTELOR.ElreVia.Core.Components): the
// string and schema tables that the objects of a project share in storage.
using System.IO;

namespace PELTELOR.ElreVia.Core.Components
{
    public interface ISharedDataStorage
    {
        void Load(Stream stringTable, Stream schemaTable);
        void Save(Stream stringTable, Stream schemaTable);
    }

    public interface ISharedDataStorage2 : ISharedDataStorage
    {
        void GetStatistics(out int stringCountTotal, out int stringLengthTotal, out int stringCountUnused,
            out int stringLengthUnused, out int schemaCountTotal, out int schemaCountUnused, out bool compacted);
        void CompactTables();
    }
}
