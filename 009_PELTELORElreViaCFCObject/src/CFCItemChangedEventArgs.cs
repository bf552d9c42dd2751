using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Data storage for <see cref="CFCItemChangedEventHandler"/>
    /// </summary>
    [ReleasedClass]
    public class CFCItemChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Constructs a new event data object
        /// </summary>
        /// <param name="item">The item which property changed</param>
        /// <param name="stProperty">The name of the changed property</param>
        /// <param name="oldValue">The old value of the property</param>
        /// <param name="newValue">The new value of the property</param>
        public CFCItemChangedEventArgs(ICFCItem item, string stProperty, object oldValue, object newValue)
        {
            // All four values are kept as passed; OldValue and NewValue are object-typed, so value
            // types arrive boxed and handlers must cast to the property's real type.
            _item = item;
            // Property holds the changed member's name as text, so handlers usually compare it
            // with a name string; renaming a property changes what they see.
            _stProperty = stProperty;
            _oldValue = oldValue;
            _newValue = newValue;
        }

        /// <summary>
        /// Gets the item which property changed
        /// </summary>
        public ICFCItem Item
        {
            get
            {
                return _item;
            }
        }

        /// <summary>
        /// Gets the property which changed
        /// </summary>
        public string Property
        {
            get
            {
                return _stProperty;
            }
        }

        /// <summary>
        /// Gets the old value of this property
        /// </summary>
        public object OldValue
        {
            get
            {
                return _oldValue;
            }
        }

        /// <summary>
        /// Gets the new value of this property
        /// </summary>
        public object NewValue
        {
            get
            {
                return _newValue;
            }
        }

        /// <summary>
        /// None of these fields is reassigned after construction, so the same event data can be
        /// given to several handlers in turn.
        /// </summary>
        private ICFCItem _item;
        private string _stProperty;
        private object _oldValue;
        private object _newValue;
    }
}
