using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// New interface to inform all hosting editors about changes, which require a globaly applied update
    /// </summary>
    [ReleasedInterface]
    public interface ICFCEventWatcher
    {
        /// <summary>
        /// Notify system that a batch operation is currently performing an change.
        /// From now, all events will be reported, but the recalculation of anything
        /// will first happen after EndCFCModification is called.
        /// </summary>
        void BeginCFCModification();

        /// <summary>
        /// Batch operation is now completed.
        /// The system will now send an global event to all hosting editors.
        /// </summary>
        void EndCFCModification();
    }
}
