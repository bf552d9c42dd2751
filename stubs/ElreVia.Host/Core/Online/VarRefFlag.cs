// Stand-in for the IDE's flags of a variable reference.
namespace PELTELOR.ElreVia.Core.Online
{
    public enum VarRefFlag
    {
        None,
        VariableOverride,
        PragmaExpression,
        This
    }
}
