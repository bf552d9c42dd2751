// Stand-in for the IDE's input assistant category of POUs: holds what the caller set; the stand-in
// InputAssistantService lists the POUs.
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.InputAssistant
{
    [TypeGuid("{3c9e2d71-8b4a-4f06-a1d5-7e2b90c4f613}")]
    public class POUsInputAssistantCategory : IPOUsInputAssistantCategory
    {
        public string Name { get; set; }
        public Operator[] POUTypes { get; set; }
        public AcceptSignatureEventHandler CallbackSignature { get; set; }
        public CategoryFlags Flags { get; private set; }
        public void SetFlag(CategoryFlags flag, bool bValue) => Flags = bValue ? Flags | flag : Flags & ~flag;
    }
}
