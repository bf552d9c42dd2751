namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Type of a module declaration token.
    /// </summary>
    public enum EMTokenType { }
}
