// Stand-in for the IDE's input assistant category of structured types; declaration only.
namespace PELTELOR.ElreVia.InputAssistant
{
    public interface IStructuredTypesInputAssistantCategory : IInputAssistantCategory
    {
    }
}
