namespace PELTELOR.ElreVia.LibManObject
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Core.Components;

    /// <summary>
    /// Class representing a required interface library
    /// </summary>
    [DebuggerDisplay(@"DisplayName: {DisplayName}")]
    [TypeGuid("{700B3389-F7A7-42F8-95EA-13F05D54C5BE}")]
    public class RequiredInterfaceLibrary : RequiredLibrary, IRequiredInterfaceLibrary
    {
        /// <summary>
        /// Stays null when the public constructor is used until DisplayName is set; the getter then
        /// fails validation.
        /// </summary>
        private string _stDisplayName;

        /// <summary>
        /// Initializes a new instance of the <see cref="RequiredInterfaceLibrary"/> class.
        /// </summary>
        public RequiredInterfaceLibrary()
        {
        }

        private RequiredInterfaceLibrary(string stDisplayName)
            : this()
        {
            _stDisplayName = stDisplayName;
        }

        /// <summary>
        /// Gets the display name that occurs in library repository dialog.
        /// </summary>
        /// <exception cref="ArgumentException">The value must not be <c>null</c> or empty.</exception>
        /// <exception cref="InvalidOperationException">Exception is thrown if this class was not properly created.
        /// Please use provided static helper methods instead.</exception>
        public string DisplayName
        {
            get
            {
                ValidateInstance("DisplayName", _stDisplayName);
                return _stDisplayName;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException($@"Value passed to {nameof(DisplayName)} property must not be null or empty");
                }
                _stDisplayName = value;
            }
        }

        internal override int GetHashtableKey()
        {
            // The constant part is fixed, so the key depends only on the display name; 573276439 *
            // -1117827282 wraps around and unchecked keeps it from throwing.
            return unchecked(573276439 * -1117827282) + EqualityComparer<string>.Default.GetHashCode(_stDisplayName);
        }

        internal override RequiredLibrary Duplicate()
        {
            // The copy takes the display name straight from the field, so it skips the setter's
            // null-or-empty check.
            var lib = new RequiredInterfaceLibrary(_stDisplayName);
            // The copy takes the references too, so it is not linked to the original.
            lib.AddReferences(GetReferences());
            return lib;
        }

        internal override bool Represents(string stPlaceholderOrDisplayName)
        {
            // The comparison is ordinal and case-sensitive; it throws if the display name was
            // never set.
            return DisplayName.Equals(stPlaceholderOrDisplayName);
        }
    }
}
