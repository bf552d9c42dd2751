using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Data storage for <see cref="CFCItemEventHandler"/>
    /// </summary>
    [ReleasedClass]
    public class CFCItemEventArgs : EventArgs
    {
        /// <summary>
        /// Constructs a new event data object
        /// </summary>
        /// <param name="item">The CFC item the event fired for</param>
        public CFCItemEventArgs(ICFCItem item)
        {
            // The item is stored as given, so a null item reaches every handler unchanged.
            _item = item;
        }

        /// <summary>
        /// Gets the item the event is fired for
        /// </summary>
        /// <value> The item the event is fired for (usually CFC element or CFC text).</value>
        public ICFCItem Item
        {
            get
            {
                return _item;
            }
        }

        /// <summary>
        /// The field is assigned only in the constructor, so Item stays the same for the lifetime
        /// of the event data.
        /// </summary>
        private ICFCItem _item;
    }
}
