/*
 * Hosts the system events tab as a DataGridView filled from an EventModel, with command buttons
 * above it. The constructor creates the SysEventsConfigController with this window as its
 * listener, and the controller then sets the model, selects and focuses cells, toggles buttons and
 * shows dialogs through it. User actions go the other way. _bFilling filters grid events so that
 * refills and programmatic selections do not echo back. Model Changed events refresh one row or
 * the whole grid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.TaskConfigEditor.Common;

namespace PELTELOR.ElreVia.TaskConfigEditor.SystemEvents
{
	/// <summary>
	/// The system events tab: a table of the configured events (handler name and active switch
	/// editable) and buttons to add and remove events, show an event's information, open its
	/// handler and reset the monitored values. What the user does goes to the
	/// SysEventsConfigController.
	/// </summary>
	internal class SysEventsConfigWindow : UserControl, ISysEventsConfigModelListener
	{
		private readonly SysEventsConfigController _controller;
		private readonly DataGridView _grid = new DataGridView
		{
			Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false,
			SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
		};
		private readonly FlowLayoutPanel _buttons = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
		/// <summary>
		/// Buttons keyed by command position, so SetVisible, SetEnabled and IsButtonUsable can
		/// reach them; each position holds one button.
		/// </summary>
		private readonly Dictionary<EEditorPosition, Button> _buttonOf = new Dictionary<EEditorPosition, Button>();
		private EventModel _model;
		private TaskConfigEditor _editor;
		/// <summary>
		/// True while the window itself changes the grid, so SelectionChanged and CellValueChanged
		/// do not report those changes to the controller.
		/// </summary>
		private bool _bFilling;

		internal SysEventsConfigWindow()
		{
			AddButton(EEditorPosition.AddEvent, "AddEvent", () => _controller.AddEvent());
			AddButton(EEditorPosition.RemoveEvent, "RemoveEvent", () => _controller.RemoveEvent());
			AddButton(EEditorPosition.ShowEventInfo, "ShowEventInfo", () => _controller.ShowEventInformation());
			AddButton(EEditorPosition.OpenEventFunction, "OpenEventFunction", () => _controller.OpenEventFunction());
			AddButton(EEditorPosition.OnlineReset, "OnlineReset", () => _controller.OnlineReset());
			Controls.Add(_grid);
			Controls.Add(_buttons);
			_grid.SelectionChanged += (s, e) =>
			{
				if (!_bFilling)
					_controller.EventNodeSelected(SelectedNode);
			};
			_grid.CellValueChanged += OnCellValueChanged;
			// A checkbox change is committed at once, so CellValueChanged fires on the click
			// rather than when the cell is left.
			_grid.CurrentCellDirtyStateChanged += (s, e) =>
			{
				if (_grid.CurrentCell is DataGridViewCheckBoxCell)
					_grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
			};
			_grid.ColumnHeaderMouseClick += (s, e) => _controller.Sort(e.ColumnIndex);
			_grid.CellDoubleClick += (s, e) =>
			{
				// Double-clicking the editable handler or active cell edits it instead of opening
				// the handler; header cells have row index -1.
				if (e.RowIndex >= 0 && e.ColumnIndex != EventModel.COLUMN_FUNCTION && e.ColumnIndex != EventModel.COLUMN_ACTIVE)
					_controller.OpenEventFunction();
			};
			DialogShower = dialog => dialog.ShowDialog(FindForm());
			// Buttons, grid handlers and DialogShower exist before the controller is created with
			// this window as its listener, so calls back into the window during Initialize find
			// them.
			_controller = new SysEventsConfigController(this);
			_controller.Initialize();
		}

		internal SysEventsConfigController Controller { get { return _controller; } }

		/// <summary>Shows the controller's dialogs; the default shows them modally over the editor.</summary>
		internal Func<Form, DialogResult> DialogShower { get; set; }

		internal void SetEditor(TaskConfigEditor editor)
		{
			_editor = editor;
			_controller.SetOwningEditor(editor);
		}

		internal void SetOwningTabControlAndTagePage(TabControl tabControl, TabPage tabPage)
		{
			OwningTabControl = tabControl;
			OwningTabPage = tabPage;
		}

		internal TabControl OwningTabControl { get; private set; }

		internal TabPage OwningTabPage { get; private set; }

		/// <summary>Undo and redo of the editor's actions, while not monitoring.</summary>
		internal bool CanExecuteStandardCommand(Guid commandGuid)
		{
			// Besides the monitoring case in the summary, a missing editor or undo manager gives
			// false, and so does any command other than undo or redo.
			if (_editor == null || _editor.UndoManager == null || _editor.Monitoring)
				return false;
			if (commandGuid == Guids.EDIT_UNDO)
				return _editor.UndoManager.CanUndo;
			if (commandGuid == Guids.EDIT_REDO)
				return _editor.UndoManager.CanRedo;
			return false;
		}

		internal void ExecuteStandardCommand(Guid commandGuid)
		{
			if (!CanExecuteStandardCommand(commandGuid))
				return;
			if (commandGuid == Guids.EDIT_UNDO)
				_editor.UndoManager.Undo();
			else
				_editor.UndoManager.Redo();
		}

		internal void SelectEvent(short sWhichEvent)
		{
			_controller.SelectEvent(sWhichEvent);
		}

		internal void StartMonitoring(Guid guidApplication)
		{
			_controller.StartMonitoring(guidApplication);
		}

		internal void StopMonitoring()
		{
			_controller.StopMonitoring();
		}

		internal void MonitoringStopped()
		{
			_controller.MonitoringStopped();
		}

		/// <summary>The node of the selected row, or null.</summary>
		internal EventNode SelectedNode
		{
			get
			{
				if (_model == null || _grid.SelectedRows.Count == 0)
					return null;
				return _model.GetNode(_grid.SelectedRows[0].Index);
			}
		}

		/// <summary>Whether a button of the tab is enabled and shown.</summary>
		internal bool IsButtonUsable(EEditorPosition position)
		{
			Button button;
			// Only a Tag of false counts as hidden; AddButton starts every button with true.
			return _buttonOf.TryGetValue(position, out button) && button.Enabled && !false.Equals(button.Tag);
		}

		#region ISysEventsConfigModelListener

		public void SetTableModel(EventModel model)
		{
			if (_model != null)
				_model.Changed -= OnModelChanged;
			_model = model;
			_model.Changed += OnModelChanged;
			Fill();
		}

		public void SelectNode(EventNode node)
		{
			int iRow = _model == null ? -1 : _model.IndexOf(node);
			if (iRow < 0 || iRow >= _grid.Rows.Count)
				return;
			// The selection is changed with the grid's own notification suppressed, then reported
			// once to the controller below.
			_bFilling = true;
			try
			{
				_grid.ClearSelection();
				_grid.Rows[iRow].Selected = true;
			}
			finally
			{
				_bFilling = false;
			}
			_controller.EventNodeSelected(node);
		}

		public void FocusCell(int iRow, int iColumn)
		{
			if (iRow >= 0 && iRow < _grid.Rows.Count && iColumn >= 0 && iColumn < _grid.Columns.Count)
			{
				_bFilling = true;
				try
				{
					// Setting CurrentCell throws InvalidOperationException when the grid cannot
					// move the current cell; the focus request is then dropped, but the controller
					// is still told of the row.
					_grid.CurrentCell = _grid.Rows[iRow].Cells[iColumn];
				}
				catch (InvalidOperationException)
				{
				}
				finally
				{
					_bFilling = false;
				}
				_controller.EventNodeSelected(_model.GetNode(iRow));
			}
		}

		public void SetVisible(EEditorPosition position, bool bVisible)
		{
			Button button;
			if (_buttonOf.TryGetValue(position, out button))
			{
				button.Visible = bVisible;
				// Visible reads false while a parent is hidden, so the requested visibility is
				// also kept in Tag for IsButtonUsable.
				button.Tag = bVisible;
			}
		}

		public void SetEnabled(EEditorPosition position, bool bEnabled)
		{
			Button button;
			if (_buttonOf.TryGetValue(position, out button))
				button.Enabled = bEnabled;
		}

		public DialogResult ShowDialog(Form dialog)
		{
			using (dialog)
				return DialogShower(dialog);
		}

		#endregion

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			_controller.PresentationLayerCreated();
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			_controller.PresentationLayerDestroyed();
			base.OnHandleDestroyed(e);
		}

		private void AddButton(EEditorPosition position, string stText, Action action)
		{
			// Every button starts disabled until the controller enables it; Tag true marks it as
			// shown.
			Button button = new Button { Text = Helper.I18N(stText), AutoSize = true, Enabled = false, Tag = true };
			button.Click += (s, e) => action();
			_buttons.Controls.Add(button);
			_buttonOf[position] = button;
		}

		private void OnModelChanged(object sender, TreeTableModelEventArgs e)
		{
			// A change naming a node that has a grid row refreshes only that row; a null node, as
			// RaiseChanged() sends, or a node without a row rebuilds the whole grid.
			EventNode node = e == null ? null : e.Node as EventNode;
			if (node != null && node.GetIndex() >= 0 && node.GetIndex() < _grid.Rows.Count)
				FillRow(_grid.Rows[node.GetIndex()], node);
			else
				Fill();
		}

		private void Fill()
		{
			_bFilling = true;
			try
			{
				if (_grid.Columns.Count == 0 && _model != null)
				{
					for (int i = 0; i < _model.ColumnCount; i++)
					{
						// The active column is a checkbox column, and columns are created only
						// once, from the first model that has any.
						DataGridViewColumn column = i == EventModel.COLUMN_ACTIVE ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
						column.HeaderText = _model.GetColumnName(i);
						column.SortMode = DataGridViewColumnSortMode.Programmatic;
						_grid.Columns.Add(column);
					}
				}
				// The selected row index survives the rebuild if the new rows still reach it:
				// index 4 stays selected after a sort, but after a removal that leaves 4 rows
				// nothing is selected.
				int iSelected = _grid.SelectedRows.Count > 0 ? _grid.SelectedRows[0].Index : -1;
				_grid.Rows.Clear();
				if (_model == null)
					return;
				for (int i = 0; i < _model.Count; i++)
				{
					int iRow = _grid.Rows.Add();
					FillRow(_grid.Rows[iRow], _model.GetNode(i));
				}
				_grid.ClearSelection();
				if (iSelected >= 0 && iSelected < _grid.Rows.Count)
					_grid.Rows[iSelected].Selected = true;
			}
			finally
			{
				_bFilling = false;
			}
		}

		private void FillRow(DataGridViewRow row, EventNode node)
		{
			// The previous flag is restored rather than cleared, because Fill calls this while
			// already filling.
			bool bWasFilling = _bFilling;
			_bFilling = true;
			try
			{
				for (int i = 0; i < _model.ColumnCount; i++)
				{
					row.Cells[i].Value = node.GetValue(i);
					row.Cells[i].ReadOnly = !node.IsEditable(i);
				}
				row.DefaultCellStyle.ForeColor = node.Supported ? SystemColors.ControlText : SystemColors.GrayText;
			}
			finally
			{
				_bFilling = bWasFilling;
			}
		}

		private void OnCellValueChanged(object sender, DataGridViewCellEventArgs e)
		{
			if (_bFilling || _model == null || e.RowIndex < 0)
				return;
			EventNode node = _model.GetNode(e.RowIndex);
			// The value is read now; the deferred action below uses this copy even if the grid
			// changes in the meantime.
			object value = _grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
			if (node != null)
			{
				// The edit and row refresh run after the grid's event handler has returned, so the
				// grid is not rebuilt from inside its own CellValueChanged.
				BeginInvokeIfPossible(() =>
				{
					node.SetValue(e.ColumnIndex, value);
					int iRow = node.GetIndex();
					if (iRow >= 0 && iRow < _grid.Rows.Count)
						FillRow(_grid.Rows[iRow], node);
				});
			}
		}

		private void BeginInvokeIfPossible(Action action)
		{
			// Without a window handle BeginInvoke cannot be used, so the action runs at once.
			if (IsHandleCreated)
				BeginInvoke(action);
			else
				action();
		}
	}
}
