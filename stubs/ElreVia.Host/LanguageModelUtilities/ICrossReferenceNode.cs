// Stand-in for the IDE's cross-reference node (PELTELOR.ElreVia.LanguageModelUtilities): one place
// where a symbol is declared or used.
using System;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.LanguageModelUtilities
{
    public interface ICrossReferenceNode
    {
        IMetaObjectStub MetaObject { get; }
        int ProjectHandle { get; }
        Guid ObjectGuid { get; }
        ISignature Signature { get; }
        IVariable Variable { get; }
        string NameText { get; }
        string AccessText { get; }
        string TypeText { get; }
        string AddressText { get; }
        string Location { get; }
        string CommentText { get; }
        IAccessInfo AccessInfo { get; }
        long Position { get; }
        short PositionOffset { get; }
        short Length { get; }
    }
}
