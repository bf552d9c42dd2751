namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    /// <summary>
    /// A group's state for one permission on the selected objects: set on the object itself, taken
    /// from a parent, not set, mixed over several objects, or not available.
    /// </summary>
    internal enum State
    {
        Unknown,
        Cleared,
        Granted,
        GrantedImplicitly,
        Denied,
        DeniedImplicitly,
        Indeterminate
    }
}
