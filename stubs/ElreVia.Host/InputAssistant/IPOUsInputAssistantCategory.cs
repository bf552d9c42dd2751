// Stand-in for the IDE's input assistant category of POUs (PELTELOR.ElreVia.InputAssistant): the
// POUs of the kinds in POUTypes that the callback accepts.
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.InputAssistant
{
    public interface IPOUsInputAssistantCategory : IInputAssistantCategory
    {
        string Name { get; set; }
        Operator[] POUTypes { get; set; }
        AcceptSignatureEventHandler CallbackSignature { get; set; }
        void SetFlag(CategoryFlags flag, bool bValue);
    }

    /// <summary>True when the signature may be offered.</summary>
    public delegate bool AcceptSignatureEventHandler(IPreCompileContext pcc, ISignature signature, ISignature signParent, ISignature signCurrent);
}
