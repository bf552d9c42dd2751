namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Type of an I/O connection.
    /// </summary>
    public enum EIoConnectionType { }
}
