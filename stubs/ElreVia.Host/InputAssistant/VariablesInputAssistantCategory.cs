// Stand-in for the IDE's input assistant category of variables: holds what the caller set; the
// stand-in InputAssistantService lists the variables.
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.InputAssistant
{
    [TypeGuid("{3c9e2d71-8b4a-4f06-a1d5-7e2b90c4f614}")]
    public class VariablesInputAssistantCategory : IVariablesInputAssistantCategory
    {
        public string Name { get; set; }
        public TypeClass[] typeClasses { get; set; }
        public AcceptVariableEventHandler CallbackVariable { get; set; }
        public CategoryFlags Flags { get; private set; }
        public void SetFlag(CategoryFlags flag, bool bValue) => Flags = bValue ? Flags | flag : Flags & ~flag;
    }
}
