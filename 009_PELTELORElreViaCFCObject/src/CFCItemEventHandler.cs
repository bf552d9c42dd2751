using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{

    /// <summary>
    /// Signature of an event handler for CFC item events.
    /// </summary>
    [ReleasedDelegate]
    public delegate void CFCItemEventHandler(object sender, CFCItemEventArgs e);

    /// <summary>
    /// Signature of an event handler for CFC item changed events.
    /// </summary>
    [ReleasedDelegate]
    public delegate void CFCItemChangedEventHandler(object sender, CFCItemChangedEventArgs e);
}
