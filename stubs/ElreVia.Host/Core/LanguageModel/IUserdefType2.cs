// Stand-in for the IDE's user-defined type, version 2 (the type name as written).
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IUserdefType2 : IUserdefType
    {
        string NameExpression { get; }
    }
}
