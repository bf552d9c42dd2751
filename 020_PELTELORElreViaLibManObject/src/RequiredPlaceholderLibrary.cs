namespace PELTELOR.ElreVia.LibManObject
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Core.Components;

    /// <summary>
    /// Library required by some entity via its placeholder
    /// </summary>
    [DebuggerDisplay(@"Placeholder: {Placeholder}, DefaultResolution: {DefaultResolution}")]
    [TypeGuid("{DD8BFDAB-D43B-42DC-B106-87DB2C1D919F}")]
    public class RequiredPlaceholderLibrary : RequiredLibrary, IRequiredPlaceholderLibrary
    {
        private string _stDefaultResolution;
        /// <summary>
        /// Both fields stay null when the public constructor is used until their setters run.
        /// </summary>
        private string _stPlaceholder;

        /// <summary>
        /// Initializes a new instance of the <see cref="RequiredPlaceholderLibrary"/> class.
        /// </summary>
        public RequiredPlaceholderLibrary()
        {
        }

        /// <summary>
        /// Unlike the interface library, this constructor does not chain to this(), which has no
        /// effect because the default constructor is empty.
        /// </summary>
        private RequiredPlaceholderLibrary(string stPlaceholder, string stDefaultResolution)
        {
            _stPlaceholder = stPlaceholder;
            _stDefaultResolution = stDefaultResolution;
        }

        /// <summary>
        /// Gets the placeholder identifying this required library.
        /// </summary>
        /// <exception cref="ArgumentException">The value must not be <c>null</c> or empty.</exception>
        /// <exception cref="InvalidOperationException">Exception is thrown if this class was not properly created.
        /// Please use provided static helper methods instead.</exception>
        public string Placeholder
        {
            get
            {
                ValidateInstance("Placeholder", _stPlaceholder);
                return _stPlaceholder;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException($@"Value passed to {nameof(Placeholder)} property must not be null or empty");
                }
                _stPlaceholder = value;
            }
        }

        /// <summary>
        /// Gets the default library resolution for the specified placeholder.
        /// </summary>
        /// <exception cref="ArgumentException">The value must not be <c>null</c> or empty.</exception>
        /// <exception cref="InvalidOperationException">Exception is thrown if this class was not properly created.
        /// Please use provided static helper methods instead.</exception>
        public string DefaultResolution
        {
            get
            {
                ValidateInstance("DefaultResolution", _stDefaultResolution);
                return _stDefaultResolution;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException($@"Value passed to {nameof(DefaultResolution)} property must not be null or empty");
                }
                _stDefaultResolution = value;
            }
        }

        internal override int GetHashtableKey()
        {
            // The key combines placeholder and default resolution, so the same placeholder with
            // another resolution gives a different key. Each step wraps on overflow in the default
            // unchecked context.
            return (unchecked(746863817 * -1035628376) + EqualityComparer<string>.Default.GetHashCode(_stPlaceholder)) * -1035628376 +
                   EqualityComparer<string>.Default.GetHashCode(_stDefaultResolution);
        }

        internal override RequiredLibrary Duplicate()
        {
            // The fields are copied directly, so a duplicate keeps the original values without
            // running the setter checks.
            var lib = new RequiredPlaceholderLibrary(_stPlaceholder, _stDefaultResolution);
            lib.AddReferences(GetReferences());
            return lib;
        }

        internal override bool Represents(string stPlaceholderOrDisplayName)
        {
            // Only the placeholder is matched, so pinning by name applies whatever the default
            // resolution is.
            return Placeholder.Equals(stPlaceholderOrDisplayName);
        }
    }
}
