// Stand-in for what precompile and compile contexts have in common.
using System;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ICompileContextCommon
    {
        Guid ApplicationGuid { get; }
        ISignature GetSignature(Guid objectGuid);
        ISignature GetSignatureById(int nSignatureId);
        ISignature[] AllSignatures { get; }
    }
}
