namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Kind of a module variable.
    /// </summary>
    public enum EVarKind { }
}
