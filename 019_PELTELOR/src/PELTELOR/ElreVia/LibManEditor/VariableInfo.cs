using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// A variable of a signature as the graphical preview shows it.
    /// </summary>
    internal class VariableInfo
    {
        internal VariableInfo(IVariable variable)
        {
            Variable = variable;
        }

        internal IVariable Variable { get; }

        internal IType DisplayType => Variable.OriginalType ?? Variable.Type;

        internal IExpression ExpInitialValue => Variable.Initial;
    }
}
