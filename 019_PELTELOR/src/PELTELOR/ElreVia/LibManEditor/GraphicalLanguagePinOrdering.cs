using System.Collections.Generic;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// The order of the pins of a box in the graphical preview: the order of declaration.
    /// </summary>
    internal static class GraphicalLanguagePinOrdering
    {
        internal static IEnumerable<VariableInfo> OrderVariables(ISignature signature, IEnumerable<VariableInfo> variables)
        {
            return variables;
        }
    }
}
