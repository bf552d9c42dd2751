using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.LibManEditor.PlaceholdersDialog;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.Placeholder.RequiredLibraries
{
    /// <summary>
    /// The too-old placeholder resolutions of one library manager, as the required-library provider
    /// reports them; each can be redirected to the newest installed version of its library when
    /// that version is new enough.
    /// </summary>
    internal class TooOldPlaceholderResolutionsController : ITooOldPlaceholderResolutionsViewListener
    {
        private readonly ITooOldPlaceholderResolutionsModelListener _modelListener;
        private readonly int _nProjectHandle;
        private readonly Guid _libManObjectGuid;
        private readonly IPlaceholderDialogConsumer _consumer;
        private TooOldPlaceholderResolutionsTreeTableModel _model;

        internal TooOldPlaceholderResolutionsController(ITooOldPlaceholderResolutionsModelListener modelListener, int nProjectHandle, Guid libManObjectGuid, IPlaceholderDialogConsumer consumer)
        {
            _modelListener = modelListener;
            _nProjectHandle = nProjectHandle;
            _libManObjectGuid = libManObjectGuid;
            _consumer = consumer;
        }

        public void Initialize()
        {
            _model = new TooOldPlaceholderResolutionsTreeTableModel();
            IEnumerable<ITooOldPlaceholderResolution> resolutions = APEnvironment.RequiredLibraryProviderOrNull?.CollectTooOldPlaceholderResolutions(_nProjectHandle)
                ?? Enumerable.Empty<ITooOldPlaceholderResolution>();
            foreach (ITooOldPlaceholderResolution resolution in resolutions.Where(r => r.LibManObject == _libManObjectGuid))
                _model.AddNode(new TooOldPlaceholderResolutionsTreeTableModel.ResolutionNode(resolution));
            _modelListener.SetTableModel(_model);
        }

        /// <summary>
        /// The newest installed version of the placeholder's library if it is at least the required
        /// one, else null.
        /// </summary>
        private static string NewestVersion(TooOldPlaceholderResolutionsTreeTableModel.ResolutionNode node)
        {
            IManagedLibrary inUse = (node.Resolution.LibManItem as IPlaceholderLibManItem)?.EffectiveResolution;
            IManagedLibrary newest = inUse != null ? Common.FindNewestLibrary(inUse.DisplayName) : null;
            return newest != null && newest.Version >= node.Resolution.VersionRequired ? newest.DisplayName : null;
        }

        /// <summary>
        /// With bAutomaticUpdate, the placeholders are redirected at once.
        /// </summary>
        public bool NewVersionAvailable(bool bAutomaticUpdate)
        {
            bool bAvailable = _model.Nodes.Any(n => NewestVersion(n) != null);
            if (bAvailable && bAutomaticUpdate)
            {
                SetAllItemsToNewestVersion();
                Save();
            }
            return bAvailable;
        }

        /// <summary>
        /// The new resolution of each placeholder for which a new enough version is installed; the
        /// placeholders and their new resolutions are returned.
        /// </summary>
        public Dictionary<string, string> SetAllItemsToNewestVersion()
        {
            _modelListener.EndEdit();
            var result = new Dictionary<string, string>();
            foreach (TooOldPlaceholderResolutionsTreeTableModel.ResolutionNode node in _model.Nodes)
            {
                string stNewest = NewestVersion(node);
                if (stNewest != null)
                    result[node.Resolution.PlaceholderName] = node.NewResolution = stNewest;
            }
            _model.Changed();
            return result;
        }

        /// <summary>
        /// The new resolutions become redirections of the library manager, as one change.
        /// </summary>
        public void Save()
        {
            var changed = _model.Nodes.Where(n => n.NewResolution != null).ToArray();
            if (changed.Length == 0)
                return;
            _consumer.ModifyPlaceholderRedirection((lmo, redirection) =>
            {
                foreach (TooOldPlaceholderResolutionsTreeTableModel.ResolutionNode node in changed)
                    redirection.SetRedirectedPlaceholderResolution(node.Resolution.PlaceholderName, node.NewResolution);
                return true;
            });
        }
    }
}
