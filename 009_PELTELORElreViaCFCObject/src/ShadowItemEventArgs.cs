using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Data storage for <see cref="ICFCDiff.ShadowItemCreated"/>
    /// </summary>
    [ReleasedClass]
    public class ShadowItemEventArgs : EventArgs
    {
        /// <summary>
        /// Creates a new instance of ShadowItemEventArgs
        /// </summary>
        /// <param name="item">The created shadow item</param>
        /// <param name="bLeft">Wether the virtual left is the origin; useful for creation of 'opposite' item</param>
        public ShadowItemEventArgs(ICFCItem item, bool bLeft)
        {
            // The setters are private, so Item and Left keep their constructor values for every
            // handler.
            Item = item;
            // Left true means the shadow item came from the virtual left side; a handler building
            // the opposite item should use the right side.
            Left = bLeft;
        }

        /// <summary>
        /// Item created for new implementation object
        /// </summary>
        public ICFCItem Item { get; private set; }

        /// <summary>
        /// Virtual left is base for new instance
        /// </summary>
        public bool Left { get; private set; }
    }
}
