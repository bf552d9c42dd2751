using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Creates a source position from an encoded position.
    /// </summary>
    [ReleasedDelegate]
    public delegate ISourcePos CreateSourcePos(long lPosition);
}
