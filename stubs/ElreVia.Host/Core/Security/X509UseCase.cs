// Stand-in for the IDE's X509 use cases (PELTELOR.ElreVia.Core.Security).
namespace PELTELOR.ElreVia.Core.Security
{
    public enum X509UseCase
    {
        ProjectEncryption,
        ProjectEncryptionPolicy,
        ProjectSignature,
        ProjectLoading,
        ProjectLoadingPrimary,
        ProjectLoadingLibrary,
        ArchiveSigningValidation,
        CodeSign,
        LibraryVerification,
    }
}
