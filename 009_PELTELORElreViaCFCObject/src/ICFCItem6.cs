using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.InputAssistant;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Extension interface of <see cref="ICFCItem5"/>.
    /// </summary>
    [ReleasedInterface]
    public interface ICFCItem6 : ICFCItem5
    {
        /// <summary>
        /// Returns the declaration for the necessary variables if a FB has parameters to initialize.
        /// </summary>
        string ParameterInitializationDeclaration { get; }
    }
}
