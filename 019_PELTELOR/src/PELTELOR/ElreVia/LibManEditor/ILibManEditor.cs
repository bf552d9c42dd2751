namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// The editor view of a library manager object.
    /// </summary>
    public interface ILibManEditor
    {
    }
}
