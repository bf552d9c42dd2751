using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Extension of <see cref="ICFCElement"/>.
    /// </summary>
    /// <remarks>For the general extension interface, see also <see cref="ICFCElement"/>.</remarks>
    [ReleasedInterface]
    public interface ICFCElement6 : ICFCElement5
    {
        /// <summary>
        /// Gets whether this element has new forced semantics.
        /// </summary>
        bool CanForceValue { get; }

        /// <summary>
        /// Gets whether this element should be forced.
        /// </summary>
        /// <remarks>
        /// This is only relevant if <see cref="ICFCElement6.CanForceValue"/> is true
        /// and <see cref="ICFCElement2.PageArea"/> is either <see cref="PageArea.Decl"/> or <see cref="PageArea.Graph"/>.
        ///
        /// If true, the language model will use the new semantics:
        /// - at page local declaration area only the initial value will be forced
        /// - at the graph area the test variable will be forced
        /// </remarks>
        bool Forced { get; set; }
    }
}
