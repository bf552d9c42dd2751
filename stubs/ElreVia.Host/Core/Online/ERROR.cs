// Stand-in for the IDE's result codes of online services (PELTELOR.ElreVia.Core.Online). Both
// names of the success code are kept (_SUCCESS is an alias of Ok).
namespace PELTELOR.ElreVia.Core.Online
{
    public enum ERROR : ushort
    {
        Ok = 0,
        _SUCCESS = Ok,
        Failed = 1,
        Parameter = 2,
        NotSupported = 3,
        Pending = 4,
        NoObject = 5,
        TypeMismatch = 6,
        IdMismatch = 7,
        VersionMismatch = 8,
        Exception = 9,
        AppNotCreated = 10,
        LicenseExceeded = 11,
        MaxSourceDownloadSizeExceeded = 12,
        CHCMessagesize = 13,
        PasswordChangeRequired = 14,
        ActivateUserMgt = 15,
        L7UnknownCmd = 16
    }
}
