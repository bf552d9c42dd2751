namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// The area of a CFC page an element lies in
    /// </summary>
    public enum PageArea
    {
        Decl,
        Graph
    }
}
