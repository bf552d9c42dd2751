/*
 * Defines combinable bit flags for textual cross-reference filtering. All is the union of every
 * named flag, and None adds nothing to it.
 */
using System;

namespace PELTELOR.ElreVia.CrossReferenceView
{
    [Flags]
    internal enum ECrossRefTextualFilter : uint
    {
        None = 0x00,
        Symbol = 0x01,
        POU = 0x02,
        Variable = 0x04,
        Access = 0x10,
        Type = 0x20,
        Address = 0x40,
        Object = 0x80,
        Context = 0x100,
        All = None | Symbol | POU | Variable | Access | Type | Address | Object | Context,
    }
}
