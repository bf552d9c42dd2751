// Stand-in for the IDE's input assistant category of standard types; declaration only.
namespace PELTELOR.ElreVia.InputAssistant
{
    public interface IStandardTypesInputAssistantCategory : IInputAssistantCategory
    {
    }
}
