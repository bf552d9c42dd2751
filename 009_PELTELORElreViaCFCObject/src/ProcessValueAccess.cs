namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// How a pin accesses its process value
    /// </summary>
    public enum ProcessValueAccess
    {
    }
}
