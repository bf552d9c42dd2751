using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Extension of <see cref="ICFCPin"/>
    /// </summary>
    [ReleasedInterface]
    public interface ICFCExtensiblePin : ICFCPin
    {
        /// <summary>
        /// Gets / sets whether this input pin is an extensible one
        /// </summary>
        bool IsExtensiblePin
        { get; set; }
    }
}
