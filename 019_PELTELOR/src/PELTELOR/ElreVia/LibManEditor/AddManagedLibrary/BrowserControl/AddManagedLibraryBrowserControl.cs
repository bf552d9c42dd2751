/*
 * Shows managed libraries in a tree table under a tool strip that holds a full-text search box and
 * two view toggle buttons, and reports which libraries the user picked. Every tool strip change
 * goes through UpdateFromToolStrip. It syncs the button states, picks one of three tree table
 * models and assigns it to _resultView. Each model gets the filter and blacklist callbacks from
 * Initialize, plus BeginUpdate and EndUpdate so it can freeze the view on its own. Initialize
 * should run before OnLoad, because OnLoad builds the first model. The timer and Cancel forward to
 * the current model, and GetSelection reads the selected model nodes back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls;
using PELTELOR.ElreVia.Controls.Common;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Controls.Extensions;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.LibManEditor;
using PELTELOR.ElreVia.LibManEditor.AddManagedLibrary;
using PELTELOR.ElreVia.LibManEditor.LibraryRepository;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary.BrowserControl
{
	public partial class AddManagedLibraryBrowserControl : UserControl, IAddManagedLibraryBrowserControl
	{
		/// <summary>
		/// Set only by Initialize and handed to every model that UpdateFromToolStrip builds; they
		/// are still null if a model is built before Initialize.
		/// </summary>
		private FilterCallback _filterCallback;
		private BlacklistCallback _blacklistCallback;

		private readonly ToolStripSpringTextBox _fullTextSearchTextBox;
		/// <summary>
		/// Names the tool strip event that triggered an update; None is the initial pass from
		/// OnLoad, which restores the saved view.
		/// </summary>
		private enum ToolStripAction
		{
			None,
			FullTextSearch,
			CategoryView,
			ListView
		}
		/// <summary>
		/// Guards UpdateFromToolStrip against re-entry: clearing the search box inside it raises
		/// TextChanged, which would call it again.
		/// </summary>
		private bool _updatingFromToolStrip;
		/// <summary>
		/// False until the first update computes default column widths from the control width;
		/// after that the current widths are kept.
		/// </summary>
		private bool _adjustedColumnWidths;
		private readonly LibraryIconProvider _iconProvider;

		public AddManagedLibraryBrowserControl()
		{
			InitializeComponent();

			// Don't change the order of the following lines, and don't let the designer force another order!
			_fullTextSearchTextBox = new ToolStripSpringTextBox();
			_fullTextSearchTextBox.CueBannerText = Strings.SearchCue;
			_fullTextSearchTextBox.TextChanged += OnFullTextSearchTextBoxTextChanged;
			_toolStrip.Renderer = new ProfessionalToolStripRenderer();
			// Index 0 puts the search box ahead of the designer's two buttons and separator.
			_toolStrip.Items.Insert(0, _fullTextSearchTextBox);
			// Built once from all libraries, ordered by title, and passed only to the list view
			// model; it is disposed when the handle is destroyed.
			_iconProvider = new LibraryIconProvider(((IManagedLibraryManager)APEnvironment.ManagedLibraryMgr).GetAllLibraries(true).OrderBy(lib => lib.Title).ToArray());
		}

		internal Form Owner { get; set; }

		protected override void OnHandleDestroyed(EventArgs e)
		{
			base.OnHandleDestroyed(e);
			_iconProvider?.Dispose();
		}

		public void Initialize(FilterCallback filterCallback, BlacklistCallback blacklistCallback)
		{
			this._filterCallback = filterCallback;
			this._blacklistCallback = blacklistCallback;
		}

		/// <summary>
		/// Collects the display name and object GUID of each selected node whose model node is an
		/// AbstractLibraryBrowserTreeTableNode with a non-null display name. The result is never
		/// null, and the method returns true only if at least one entry was collected.
		/// </summary>
		public bool GetSelection(out IEnumerable<SelectionInfo> result)
		{
			var itemDataList = new List<SelectionInfo>();
			foreach (TreeTableViewNode node in _resultView.SelectedNodes)
			{
				var tableNode = _resultView.GetModelNode(node) as AbstractLibraryBrowserTreeTableNode;
				if (tableNode?.LibraryDisplayName != null)
				{
					itemDataList.Add(new SelectionInfo(tableNode.LibraryDisplayName, tableNode.ObjectGuid));
				}
			}
			result = itemDataList;
			return result.Any();
		}

		public event EventHandler SelectionChanged;

		public event EventHandler ItemDoubleClick;
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Runs the None pass, which clears the search box, restores the saved view choice and
			// builds the first model.
			UpdateFromToolStrip(ToolStripAction.None);
		}

		private void UpdateFromToolStrip(ToolStripAction action)
		{
			if (_updatingFromToolStrip) // Avoid recursion
				return;
			// In the designer no model is built.
			if (DesignMode)
				return;
			try
			{
				_updatingFromToolStrip = true;

				switch (action)
				{
					case ToolStripAction.None:
						_fullTextSearchTextBox.Text = String.Empty;
						_categoryViewButton.Checked = !OptionsHelper.LibraryBrowser2ListView;
						_listViewButton.Checked = OptionsHelper.LibraryBrowser2ListView;
						break;
					case ToolStripAction.FullTextSearch:
						// Typing never changes the saved option. With text in the box both buttons
						// are unchecked, and once the box is blank again the saved view's button
						// is checked again.
						_categoryViewButton.Checked = !OptionsHelper.LibraryBrowser2ListView && string.IsNullOrWhiteSpace(_fullTextSearchTextBox.Text);
						_listViewButton.Checked = OptionsHelper.LibraryBrowser2ListView && string.IsNullOrWhiteSpace(_fullTextSearchTextBox.Text);
						break;
					case ToolStripAction.CategoryView:
						_fullTextSearchTextBox.Text = String.Empty;
						// Only the two button actions store the view choice in
						// OptionsHelper.LibraryBrowser2ListView, and the None pass reads it back.
						OptionsHelper.LibraryBrowser2ListView = false;
						_categoryViewButton.Checked = true;
						_listViewButton.Checked = false;
						break;
					case ToolStripAction.ListView:
						_fullTextSearchTextBox.Text = String.Empty;
						OptionsHelper.LibraryBrowser2ListView = true;
						_categoryViewButton.Checked = false;
						_listViewButton.Checked = true;
						break;
				}

				int columnWidthLibraryName;
				int columnWidthCheckOutDate;
				if (_adjustedColumnWidths)
				{
					// The widths are read before the model is swapped and written back in the
					// finally block, so a rebuilt model gets the same column sizes.
					columnWidthLibraryName = _resultView.Columns[0].Width;
					columnWidthCheckOutDate = _resultView.Columns[1].Width;
				}
				else
				{
					// Splits the width, less one vertical scroll bar, into two thirds and one
					// third, minus 2 each. For a width of 600 and a 17 pixel scroll bar, 583 gives
					// 2*583/3-2 = 386 and 583/3-2 = 192, using integer division.
					columnWidthLibraryName = 2 * (_resultView.Width - SystemInformation.VerticalScrollBarWidth) / 3 - 2;
					columnWidthCheckOutDate = (_resultView.Width - SystemInformation.VerticalScrollBarWidth) / 3 - 2;
					_adjustedColumnWidths = true;
				}
				try
				{
					Cursor = Cursors.WaitCursor;
					_resultView.BeginUpdate();
					AbstractLibraryBrowserTreeTableModel newModel;
					// Whitespace-only text counts as no search and falls back to the list or
					// category model chosen by the buttons.
					if (string.IsNullOrWhiteSpace(_fullTextSearchTextBox.Text))
					{
						if (_listViewButton.Checked)
						{
							newModel = new ListViewLibraryBrowserTreeTableModel(_iconProvider, _filterCallback, _blacklistCallback, BeginUpdate, EndUpdate);
						}
						else
						{
							newModel = new CategoryViewLibraryBrowserTreeTableModel(_filterCallback, _blacklistCallback, BeginUpdate, EndUpdate);
						}
					}
					else
					{
						// An existing full-text model is reused and only given the new search
						// string, so typing does not rebuild it; only this model receives Owner.
						var model = _resultView.Model 
							as FullTextSearchLibraryBrowserTreeTableModel
							?? new FullTextSearchLibraryBrowserTreeTableModel(Owner, _filterCallback, _blacklistCallback, BeginUpdate, EndUpdate);
						newModel = model;
						model.SetSearchString(_fullTextSearchTextBox.Text);
					}
					// Every model gets the box text as highlight text, which is blank for the two
					// browse views.
					newModel.SetHighlightText(_fullTextSearchTextBox.Text);
					_resultView.Model = newModel;
				}
				finally
				{
					// Runs even if building the model throws, so EndUpdate and the default cursor
					// still follow the BeginUpdate above.
					_resultView.Columns[0].Width = columnWidthLibraryName;
					_resultView.Columns[1].Width = columnWidthCheckOutDate;
					_resultView.EndUpdate();
					Cursor = Cursors.Default;

				}
			}
			finally
			{
				_updatingFromToolStrip = false;
			}
		}
		/// <summary>
		/// Passed to each model together with EndUpdate, so the model can show the wait cursor and
		/// freeze _resultView during its own changes; the two calls need to be paired.
		/// </summary>
		private void BeginUpdate()
		{
			Cursor = Cursors.WaitCursor;
			_resultView.BeginUpdate();
		}

		private void EndUpdate()
		{
			_resultView.EndUpdate();
			Cursor = Cursors.Default;
		}

		
		private void OnFullTextSearchTextBoxTextChanged(
			object sender, 
			EventArgs e)
		{
			UpdateFromToolStrip(ToolStripAction.FullTextSearch);
		}

		private void OnListViewButtonClick(
			object sender,
			EventArgs e)
		{
			UpdateFromToolStrip(ToolStripAction.ListView);
		}

		private void OnCategoryViewButtonClick(
			object sender,
			EventArgs e)
		{
			UpdateFromToolStrip(ToolStripAction.CategoryView);
		}

		/// <summary>
		/// Forwards each tick of the designer-enabled timer to the current model; the tick is
		/// ignored when the model is not an AbstractLibraryBrowserTreeTableModel.
		/// </summary>
		private void OnTimerTick(object sender, EventArgs e)
		{
			var model = _resultView.Model as AbstractLibraryBrowserTreeTableModel;
			model?.HandleTimerTick();
		}

		private void OnResultViewSelectionChanged(
			object sender,
			EventArgs e)
		{
			// Re-raises the event with this control as sender, so listeners never see _resultView.
			SelectionChanged?.Invoke(this, EventArgs.Empty);
		}

		private void OnResultViewDoubleClick(
			object sender,
			EventArgs e)
		{
			ItemDoubleClick?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Does nothing when no library browser model is set.
		/// </summary>
		public void Cancel()
		{
			var model = _resultView.Model as AbstractLibraryBrowserTreeTableModel;
			model?.Cancel();
		}
	}
}
