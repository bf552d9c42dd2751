// Stand-in for the IDE's input assistant category (PELTELOR.ElreVia.InputAssistant); declaration only.
namespace PELTELOR.ElreVia.InputAssistant
{
    public interface IInputAssistantCategory { }
}
