// Stand-in for the IDE's dongle wrapper (PELTELOR.ElreVia.CodeMeter): the runtime's licence state.
// 021 uses the runtime's names (lsValid, lsGuard), 007 the device's (Valid, Processing, Activated,
// Unknown); a licence that a device reports as activated is valid.
namespace PELTELOR.ElreVia.CodeMeter
{
    public enum LicenseState
    {
        lsValid,
        lsGuard,
        lsInvalid,
        Processing,
        Unknown,
        Valid = lsValid,
        Activated = lsValid
    }
}
