namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Orientation of a line segment
    /// </summary>
    public enum Orientation
    {
    }
}
