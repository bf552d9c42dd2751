using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary.BrowserControl
{
    /// <summary>
    /// The rows of the add-library browser. Only libraries that the filter and the blacklist let
    /// through are shown.
    /// </summary>
    internal abstract class AbstractLibraryBrowserTreeTableModel : AbstractTreeTableModel
    {
        private readonly FilterCallback _filterCallback;
        private readonly BlacklistCallback _blacklistCallback;
        protected readonly Action _beginUpdate;
        protected readonly Action _endUpdate;

        protected AbstractLibraryBrowserTreeTableModel(FilterCallback filterCallback, BlacklistCallback blacklistCallback, Action beginUpdate, Action endUpdate)
        {
            _filterCallback = filterCallback;
            _blacklistCallback = blacklistCallback;
            _beginUpdate = beginUpdate;
            _endUpdate = endUpdate;
            UnderlyingModel.AddColumn(Strings.ColumnLibrary, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            UnderlyingModel.AddColumn(Strings.ColumnCompany, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
        }

        /// <summary>
        /// The installed libraries that may be shown, ordered by title and then newest first.
        /// </summary>
        protected IEnumerable<IManagedLibrary> GetLibraries()
        {
            return APEnvironment.ManagedLibraryMgr.GetAllLibraries(true)
                .Where(l => (_filterCallback == null || _filterCallback(l)) && (_blacklistCallback == null || _blacklistCallback(l.DisplayName)))
                .OrderBy(l => l.Title, StringComparer.OrdinalIgnoreCase).ThenByDescending(l => l.Version);
        }

        protected void SetRootNodes(IEnumerable<AbstractLibraryBrowserTreeTableNode> nodes)
        {
            UnderlyingModel.ClearRootNodes();
            foreach (AbstractLibraryBrowserTreeTableNode node in nodes)
                UnderlyingModel.AddRootNode(node);
            RaiseStructureChanged();
        }

        /// <summary>The text that the rows mark (the full-text search).</summary>
        internal string HighlightText { get; private set; }

        internal void SetHighlightText(string stText)
        {
            HighlightText = stText;
        }

        /// <summary>
        /// The models search at once; nothing goes on in the background.
        /// </summary>
        internal virtual void HandleTimerTick()
        {
        }

        internal virtual void Cancel()
        {
        }
    }
}
