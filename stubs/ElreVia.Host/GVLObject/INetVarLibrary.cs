// Stand-in for the IDE's network-variable library (PELTELOR.ElreVia.GVLObject): the library blocks
// of one network-variable protocol.
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.GVLObject
{
    public interface INetVarLibrary
    {
        string LibraryName { get; }
        INetVarParameter[] Parameter { get; }
        ISignature FindNetVarManager();
        ISignature FindTxFB();
        ISignature FindRxFB();
        ISignature FindDataItemDUT();
        ISignature FindTxDiagnosis();
        ISignature FindRxDiagnosis();
    }
}
