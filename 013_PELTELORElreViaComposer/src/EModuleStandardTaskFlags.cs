namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Flags of a standard task reference.
    /// </summary>
    public enum EModuleStandardTaskFlags { }
}
