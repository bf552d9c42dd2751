using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// The signature (or property) a view of the library contents shows.
    /// </summary>
    internal class SignatureOrPropertyInfo
    {
        internal SignatureOrPropertyInfo(ISignature signature)
        {
            Signature = signature;
        }

        internal ISignature Signature { get; }
    }
}
