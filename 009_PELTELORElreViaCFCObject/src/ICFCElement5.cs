using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Extension of <see cref="ICFCElement"/>. 
    /// </summary>
    /// <remarks>For the general extension interface, see also <see cref="ICFCElement"/>.</remarks>
    [ReleasedInterface]
    public interface ICFCElement5 : ICFCElement4
    {
        /// <summary>
        /// Gets / sets whether the element has extensible inputs
        /// </summary>
        bool ContainsExtensibleInputs { get; set; }
    }
}
