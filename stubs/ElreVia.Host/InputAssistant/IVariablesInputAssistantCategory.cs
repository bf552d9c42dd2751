// Stand-in for the IDE's input assistant category of variables (PELTELOR.ElreVia.InputAssistant):
// the variables of the type classes in typeClasses that the callback accepts.
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.InputAssistant
{
    public interface IVariablesInputAssistantCategory : IInputAssistantCategory
    {
        string Name { get; set; }
        TypeClass[] typeClasses { get; set; }
        AcceptVariableEventHandler CallbackVariable { get; set; }
        void SetFlag(CategoryFlags flag, bool bValue);
    }

    /// <summary>True when the variable (of the signature) may be offered.</summary>
    public delegate bool AcceptVariableEventHandler(IPreCompileContext pcc, ISignature signature, IVariable variable, ISignature signTopLevel, ISignature signCurrent);
}
