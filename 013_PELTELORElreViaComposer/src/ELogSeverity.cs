namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Severity of a logged message.
    /// </summary>
    public enum ELogSeverity { }
}
