using System;
using System.Diagnostics;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.LibManObject
{
    /// <summary>
    /// Carries information on too old placeholder resolution. 
    /// </summary>
    [DebuggerDisplay("Placeholder: {PlaceholderName}, VersionInUse: {VersionInUse}, VersionRequired: {VersionRequired}")]
    internal class TooOldPlaceholderResolution : ITooOldPlaceholderResolution
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="stPlaceholderName">Placeholder name</param>
        /// <param name="versionInUse">Version in use</param>
        /// <param name="versionRequired">Version required</param>
        /// <param name="lmi">Derived from <see cref="ILibManItem"/> </param>
        /// <param name="gdLibManObject">LibMan object that owns this placeholder</param>
        internal TooOldPlaceholderResolution(string stPlaceholderName, Version versionInUse, Version versionRequired, ILibManItem lmi, Guid gdLibManObject)
        {
            PlaceholderName = stPlaceholderName;
            VersionInUse = versionInUse;
            VersionRequired = versionRequired;
            LibManItem = lmi;
            LibManObject = gdLibManObject;
        }

        /// <summary>
        /// <see cref="ITooOldPlaceholderResolution.PlaceholderName"/>
        /// </summary>
        public string PlaceholderName { get; private set; }

        /// <summary>
        /// <see cref="ITooOldPlaceholderResolution.VersionInUse"/>
        /// </summary>
        public Version VersionInUse { get; private set; }

        /// <summary>
        /// <see cref="ITooOldPlaceholderResolution.VersionRequired"/>
        /// </summary>
        public Version VersionRequired { get; private set; }

        /// <summary>
        /// <see cref="ITooOldPlaceholderResolution.LibManItem"/>
        /// </summary>
        public ILibManItem LibManItem { get; private set; }

        /// <summary>
        /// <see cref="ITooOldPlaceholderResolution.LibManObject"/>
        /// </summary>
        public Guid LibManObject { get; private set; }
    }
}
