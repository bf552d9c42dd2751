// Stand-in for the IDE's licence state (PELTELOR.ElreVia.LicenseManagement). Parts 007 and 021 name
// the states differently: Licensed is the valid state (021's required-licence check), Disabled the
// invalid one (007).
namespace PELTELOR.ElreVia.LicenseManagement
{
    public enum LicenseState
    {
        Valid,
        Guard,
        Invalid,
        Expired,
        NotActivated,
        Testing,
        Licensed = Valid,
        Disabled = Invalid
    }
}
