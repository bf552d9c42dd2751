namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Flags of a variable declaration.
    /// </summary>
    public enum EVarDeclFlags { }
}
