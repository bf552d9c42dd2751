using System;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.LibManEditor.LibManCtrl
{
    /// <summary>
    /// What the library tree shows of one library: its state, the text of its node and the
    /// version it resolves to.
    /// </summary>
    public class LibraryInfo
    {
        public LibraryInfo(string stDisplayName, LibraryState state, string stNodeText, string stEffectiveVersion,
            IDictionary<Guid, string> resolutionByDevice, bool bExplicitlyRedirected, bool bLibInPool)
        {
            DisplayName = stDisplayName;
            State = state;
            NodeText = stNodeText;
            EffectiveVersion = stEffectiveVersion;
            ResolutionByDevice = resolutionByDevice;
            ExplicitlyRedirected = bExplicitlyRedirected;
            LibInPool = bLibInPool;
        }

        /// <summary>
        /// Display name of the library the item resolves to, or the name of the item.
        /// </summary>
        public string DisplayName { get; }

        public LibraryState State { get; }

        public string NodeText { get; }

        public string EffectiveVersion { get; }

        /// <summary>
        /// The library each device resolves the item to; null outside a device.
        /// </summary>
        public IDictionary<Guid, string> ResolutionByDevice { get; }

        /// <summary>
        /// The placeholder is redirected by the library manager.
        /// </summary>
        public bool ExplicitlyRedirected { get; }

        /// <summary>
        /// The library manager is the one of the project (the pool), not of an application.
        /// </summary>
        public bool LibInPool { get; }

        public LibraryErrorState ErrorState { get; set; }

        public bool HasChildren { get; set; }

        public bool AtLeastOneUnsignedDependency { get; set; }
    }
}
