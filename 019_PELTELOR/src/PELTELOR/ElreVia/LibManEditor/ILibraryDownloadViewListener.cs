using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor
{
    internal interface ILibraryDownloadViewListener
    {
        // pass data that is needed to continue initialisation after the form has been shown
        void Initialize(IEnumerable<ILibraryDownloadItem> unavailableLibraries, int iProjectHandle, Guid gdLibManObject);

        /// <summary>
        /// SetSelected applies one state to every node it is given.
        /// </summary>
        bool IsSelected(LibraryDownloadNode node);

        void SetSelected(IEnumerable<LibraryDownloadNode> nodes, bool bSelected);

        void DownloadMissingLibrariesCompoundAction();

        void DownloadStateChanged(LibraryDownloadNode node);

        void CancelDownload();

        void Uninstall();

        /// <summary>
        /// Tells the model its view is gone.
        /// </summary>
        void PresentationLayerDestroyed();
    }
}
