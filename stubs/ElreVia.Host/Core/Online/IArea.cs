// Stand-in for the IDE's memory area of an application (PELTELOR.ElreVia.Core.Online): the areas a
// download creates and the compile context's data manager lists; declaration only.
using System;

namespace PELTELOR.ElreVia.Core.Online
{
    [Flags]
    public enum DataSegmentFlags : ushort
    {
        None = 0,
        Code = 1,
        Data = 2,
        Virtual = 0x100
    }

    public interface IArea
    {
        int Index { get; }
        uint Size { get; }
        DataSegmentFlags Flags { get; }
    }

    public interface IArea2 : IArea
    {
        uint Checksum { get; }
    }

    public interface IPersistentArea : IArea
    {
        uint Checksum { get; }
    }
}
