namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Flags of a module.
    /// </summary>
    public enum EModuleFlags { }
}
