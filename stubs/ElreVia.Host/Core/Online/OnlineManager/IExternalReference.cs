// Stand-in for the IDE's external reference of a download (PELTELOR.ElreVia.Core.Online.OnlineManager);
// declaration only.
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.Core.Online.OnlineManager
{
    public interface IExternalReference
    {
        string Name { get; }
        IDataLocation PointerLocation { get; }
    }

    public interface IExternalReference2 : IExternalReference
    {
        uint CRC { get; }
        ISignature Signature { get; }
    }
}
