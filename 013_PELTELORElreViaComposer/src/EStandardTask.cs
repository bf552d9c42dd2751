namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// The standard tasks of a toplevel module.
    /// </summary>
    public enum EStandardTask { }
}
