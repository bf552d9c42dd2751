namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// The kind of call of a CFC element
    /// </summary>
    public enum KindOfCall
    {
    }
}
