/*
 * Builds, at construction, one LibraryInfo per item id by walking the library manager's compact
 * hierarchy depth first; GetLibraryInfoOfItem later returns the cached info or computes and stores
 * a new one. Each info takes its state from the referenced library (missing, unlicensed, verified
 * or available), its node text from a placeholder's name and resolution, and its error state from
 * whether it or its dependencies resolve. All infos share one flag telling whether the library
 * manager belongs to the project itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.LibManCtrl
{
    /// <summary>
    /// The library infos of all items of a library manager (top-level items and dependencies),
    /// computed when the table is made.
    /// </summary>
    public class LibraryInfoTable
    {
        private readonly Dictionary<long, LibraryInfo> _infos = new Dictionary<long, LibraryInfo>();
        private readonly ILibManObject _libMan;
        private readonly bool _bLibInPool;

        internal LibraryInfoTable(ILibManObject9 libMan)
        {
            _libMan = libMan;
            // Counts as the pool when there is no meta object or its parent guid is empty.
            _bLibInPool = libMan?.MetaObject == null || libMan.MetaObject.ParentObjectGuid == Guid.Empty;
            if (libMan != null)
            {
                foreach (ILibManNode node in libMan.GetLibraryHierarchyCompact())
                    Collect(node);
            }
        }

        private void Collect(ILibManNode node)
        {
            ILibManItem item = (node as ILibManNode3)?.Item;
            // An id already collected stops the walk, so an item reached twice is not revisited
            // together with its children.
            if (item == null || _infos.ContainsKey(item.Id))
                return;
            GetLibraryInfoOfItem(item);
            foreach (ILibManNode child in node.ChildNodes)
                Collect(child);
        }

        public IEnumerable<LibraryInfo> AllLibraryInfos => _infos.Values;

        public LibraryInfo GetLibraryInfoOfItem(ILibManItem item)
        {
            // The new info is stored under the item's id before it is returned, so later calls get
            // the same instance.
            if (!_infos.TryGetValue(item.Id, out LibraryInfo info))
                _infos[item.Id] = info = CreateInfo(item);
            return info;
        }

        private LibraryInfo CreateInfo(ILibManItem item)
        {
            IManagedLibrary library = Common.GetReferencedLibrary(item, out _);
            bool bOptional = item is IExtendedLibManItemAttributes5 attributes && attributes.Optional;
            LibraryState state;
            // The checks run in order, so a library that needs a missing license reports
            // Unlicensed even if it is verified.
            if (library == null)
                state = bOptional ? LibraryState.UnavailableOptional : LibraryState.Unavailable;
            else if (library is IManagedLibrary2 library2 && library2.LicenseRequired && !library2.CheckLicense())
                state = LibraryState.Unlicensed;
            else if (library is IManagedLibrary6 library6 && library6.SupportsVerification && library6.IsVerified())
                state = LibraryState.SignedWithCertificate;
            else
                state = LibraryState.Available;

            string stDisplayName = library?.DisplayName ?? item.Name;
            bool bRedirected = false;
            string stNodeText = item.Name;
            if (item is IPlaceholderLibManItem placeholder)
            {
                // False when the library manager lacks the redirection interface or the
                // redirection yields null for the placeholder name.
                bRedirected = (_libMan as ILibManObject5)?.PlaceholderRedirection?.GetRedirectedPlaceholderResolution(placeholder.PlaceholderName) != null;
                // For example, placeholder "P" with no resolved library and default resolution "D"
                // shows "P = D".
                stNodeText = placeholder.PlaceholderName + " = " + (library?.DisplayName ?? placeholder.DefaultResolution);
            }

            // The version is empty for an unresolved item; no per-device resolution is filled in
            // here.
            var info = new LibraryInfo(stDisplayName, state, stNodeText, library?.Version?.ToString() ?? string.Empty, null, bRedirected, _bLibInPool);
            info.HasChildren = library != null && item.GetDependencies().Length > 0;
            // An unavailable optional item gets no error state; a resolved library with any
            // unresolved dependency gets DependencyError.
            if (state == LibraryState.Unavailable)
                info.ErrorState = LibraryErrorState.Error;
            else if (library != null && item.GetDependencies().Any(d => Common.GetReferencedLibrary(d, out _) == null))
                info.ErrorState = LibraryErrorState.DependencyError;
            return info;
        }
    }
}
