// Stand-in for the IDE's variable reference, version 3 (PELTELOR.ElreVia.Core.LanguageModel):
// with the instance path of a stack variable; declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IVarRef3 : IVarRef
    {
        IExpression InstancePathExpression { get; }
    }
}
