namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Flags of a connection point (start, end)
    /// </summary>
    public enum PointFlags
    {
    }
}
