// Stand-in for the IDE's set/reset reference of an assignment (PELTELOR.ElreVia.Core.LanguageModel); declaration only.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public enum SetResetRef { }
}
