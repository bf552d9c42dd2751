/*
 * A WinForms user control that edits one task object of a project: it builds a table of labelled
 * field rows and a POU call list with buttons, shows what TaskConfigController reports through
 * ITaskConfigModelListener, and forwards each user action to the controller. Each handler for a
 * user action goes through Apply, which calls the controller and then stores the task with Save,
 * even when the controller throws. _metaObject caches either the read-only object or a modifiable
 * copy: GetTaskToModify swaps in a copy, Save commits it and clears the cache, and SetObject and
 * Reload clear it so the next read fetches the stored object. Values the controller pushes in are
 * set inside Showing, which raises _bShowing so control events don't send them back as edits.
 */
namespace PELTELOR.ElreVia.TaskEditor.Configuration
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;
	using PELTELOR.ElreVia.ApplicationObject;
	using PELTELOR.ElreVia.Controls.Controls;
	using PELTELOR.ElreVia.Core.Components;
	using PELTELOR.ElreVia.Core.Objects;
	using PELTELOR.ElreVia.Core.Online;
	using PELTELOR.ElreVia.Core.Views;
	using PELTELOR.ElreVia.TaskConfig;

	/// <summary>
	/// The editor of one task: its kind, priority, interval or event, watchdog, task group and the
	/// POUs it calls. The view shows what the controller (TaskConfigController) tells it and hands
	/// every user change to the controller; after each change the edited task is stored.
	/// </summary>
	[TypeGuid("{5B4E3F21-9C7A-4D2E-8F61-3A0C2B9D7E14}")]
	public class TaskEditor : UserControl, IEditorView, IEditor, ITaskConfigModelListener
	{
		/// <summary>
		/// Created in the constructor with this editor as its listener, so it exists before any
		/// control event can fire.
		/// </summary>
		private readonly TaskConfigController _controller;
		/// <summary>
		/// The control each position names for enabling, focus and shown text; for a row built by
		/// AddRow it is the second control passed, or the only one.
		/// </summary>
		private readonly Dictionary<EEditorPosition, Control> _fields = new Dictionary<EEditorPosition, Control>();
		/// <summary>
		/// The message label of each AddRow row; lookups mask off the row and column bits of a
		/// position first.
		/// </summary>
		private readonly Dictionary<EEditorPosition, Label> _messages = new Dictionary<EEditorPosition, Label>();
		/// <summary>
		/// The label, value panel and message label of each row; their Tag holds the intended
		/// visibility, which IsFieldVisible reads.
		/// </summary>
		private readonly Dictionary<EEditorPosition, Control[]> _rows = new Dictionary<EEditorPosition, Control[]>();
		private readonly ToolTip _toolTip = new ToolTip();
		private readonly TableLayoutPanel _layout = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 4 };
		private readonly ComboBox _cbType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 180 };
		private readonly TextBox _tbPriority = new TextBox { Width = 80 };
		private readonly Label _lblPriority = new Label { AutoSize = true };
		private readonly TextBox _tbInterval = new TextBox { Width = 120 };
		private readonly ComboBox _cbIntervalUnit = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 60 };
		private readonly TextBox _tbEvent = new TextBox { Width = 180 };
		private readonly Button _btnEvent = new Button { Text = "...", Width = 30 };
		private readonly ComboBox _cbExternalEvent = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 180 };
		private readonly ComboBox _cbParentTask = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 180 };
		private readonly ComboBox _cbTaskGroup = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 180 };
		private readonly CheckBox _chkWatchdog = new CheckBox { AutoSize = true };
		private readonly TextBox _tbWatchdogTime = new TextBox { Width = 120 };
		private readonly ComboBox _cbWatchdogUnit = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 60 };
		private readonly TextBox _tbSensitivity = new TextBox { Width = 80 };
		private readonly ListView _lvPOUs = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, LabelEdit = true };
		private readonly FlowLayoutPanel _buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
		private POUModel _pouModel;
		/// <summary>
		/// -1 means no object has been set; GetObjectToRead, IsLoggedIn and Description check for
		/// it.
		/// </summary>
		private int _nProjectHandle = -1;
		private Guid _objectGuid = Guid.Empty;
		/// <summary>
		/// Either the read-only object or, after GetTaskToModify, the modifiable copy that Save
		/// stores and then clears.
		/// </summary>
		private IMetaObject _metaObject;
		/// <summary>
		/// True while values are being pushed into controls; handlers of events that also fire for
		/// changes made in code check it, so those values aren't reported as user edits.
		/// </summary>
		private bool _bShowing;
		private bool _bExternalEventCycleTime;

		public TaskEditor()
		{
			_controller = new TaskConfigController(this);
			Dock = DockStyle.Fill;
			// Both unit boxes offer these two texts; the Show methods fall back to "ms" for an
			// empty unit, and Select appends any other unit the controller passes.
			_cbIntervalUnit.Items.AddRange(new object[] { "ms", "µs" });
			_cbWatchdogUnit.Items.AddRange(new object[] { "ms", "µs" });
			_chkWatchdog.Text = Strings.Get("Watchdog");
			_lblPriority.Text = Strings.Get("Priority");

			AddRow(EEditorPosition.TaskType, new Label { Text = Strings.Get("Type"), AutoSize = true }, _cbType);
			AddRow(EEditorPosition.Priority, _lblPriority, _tbPriority);
			AddRow(EEditorPosition.Interval, new Label { Text = Strings.Get("Interval"), AutoSize = true }, _tbInterval, _cbIntervalUnit);
			AddRow(EEditorPosition.Event, new Label { Text = Strings.Get("Event"), AutoSize = true }, _tbEvent, _btnEvent);
			AddRow(EEditorPosition.ExternalEvent, new Label { Text = Strings.Get("ExternalEvent"), AutoSize = true }, _cbExternalEvent);
			AddRow(EEditorPosition.ParentSynchronTask, new Label { Text = Strings.Get("ParentTask"), AutoSize = true }, _cbParentTask);
			AddRow(EEditorPosition.TaskGroup, new Label { Text = Strings.Get("TaskGroup"), AutoSize = true }, _cbTaskGroup);
			// This row has only the check box, so AddRow gives it an empty label as value cell and
			// _fields maps Watchdog to the check box itself.
			AddRow(EEditorPosition.Watchdog, _chkWatchdog);
			AddRow(EEditorPosition.WatchdogTime, new Label { Text = Strings.Get("WatchdogTime"), AutoSize = true }, _tbWatchdogTime, _cbWatchdogUnit);
			AddRow(EEditorPosition.WatchdogSensitivity, new Label { Text = Strings.Get("WatchdogSensitivity"), AutoSize = true }, _tbSensitivity);
			// The unit boxes share a row with their text box, so they are registered under their
			// own positions to be enabled, focused and read separately.
			_fields[EEditorPosition.IntervalUnit] = _cbIntervalUnit;
			_fields[EEditorPosition.WatchdogTimeUnit] = _cbWatchdogUnit;

			_lvPOUs.Columns.Add(Strings.Get("ColumnPOU"), 200);
			_lvPOUs.Columns.Add(Strings.Get("ColumnComment"), 300);
			// Each button runs its action through Apply, so the task is stored after the call;
			// SelectedPOU is -1 when nothing is selected.
			AddButton(EEditorPosition.AddPOUCall, "AddCall", () => _controller.AddPOUCall(FindForm()));
			AddButton(EEditorPosition.RemovePOUCall, "RemoveCall", () => _controller.RemovePOU(SelectedPOU));
			AddButton(EEditorPosition.ChangePOUCall, "ChangeCall", () => _controller.ChangePOUCall(FindForm(), SelectedPOU));
			AddButton(EEditorPosition.OpenPOU, "OpenPOU", () => _controller.OpenPOU(SelectedPOU, SelectedPOUName));
			AddButton(EEditorPosition.MovePOUCallUp, "MoveUp", () => _controller.MovePOUUp(SelectedPOU));
			AddButton(EEditorPosition.MovePOUCallDown, "MoveDown", () => _controller.MovePOUDown(SelectedPOU));
			_fields[EEditorPosition.POUs] = _lvPOUs;
			var pouGroup = new GroupBox { Text = Strings.Get("POUs"), Dock = DockStyle.Fill };
			pouGroup.Controls.Add(_lvPOUs);
			pouGroup.Controls.Add(_buttons);
			// Docking is laid out from the last added control backwards, so _layout takes the top
			// first and the POU group fills the remaining space.
			Controls.Add(pouGroup);
			Controls.Add(_layout);

			// SelectionChangeCommitted fires only for a selection made by the user, not when
			// SelectedItem is set in code, so the combo box handlers need no _bShowing check.
			_cbType.SelectionChangeCommitted += (s, e) => Apply(c => c.TaskTypeChanged(((CBTypeItem)_cbType.SelectedItem).KindOfTask));
			Commit(_tbPriority, () => _controller.PriorityChanged(_tbPriority.Text));
			Commit(_tbInterval, () => _controller.IntervalTimeChanged(_tbInterval.Text, (string)_cbIntervalUnit.SelectedItem));
			_cbIntervalUnit.SelectionChangeCommitted += (s, e) => Apply(c => c.IntervalTimeChanged(_tbInterval.Text, (string)_cbIntervalUnit.SelectedItem));
			Commit(_tbEvent, () => _controller.EventChanged(_tbEvent.Text));
			_btnEvent.Click += (s, e) => Apply(c => c.SelectEventVariable(FindForm()));
			_cbExternalEvent.SelectionChangeCommitted += (s, e) => Apply(c => c.ExternalEventChanged((string)_cbExternalEvent.SelectedItem));
			_cbParentTask.SelectionChangeCommitted += (s, e) => Apply(c => c.ParentApplicationTaskChanged((string)_cbParentTask.SelectedItem));
			_cbTaskGroup.SelectionChangeCommitted += (s, e) => Apply(c => c.TaskGroupChanged((string)_cbTaskGroup.SelectedItem));
			// CheckedChanged also fires when Checked is set in code, hence the _bShowing check
			// here.
			_chkWatchdog.CheckedChanged += (s, e) => { if (!_bShowing) Apply(c => c.EnableWatchdogChanged(_chkWatchdog.Checked)); };
			Commit(_tbWatchdogTime, () => _controller.WatchDogTimeChanged(_tbWatchdogTime.Text, (string)_cbWatchdogUnit.SelectedItem));
			_cbWatchdogUnit.SelectionChangeCommitted += (s, e) => Apply(c => c.WatchDogTimeChanged(_tbWatchdogTime.Text, (string)_cbWatchdogUnit.SelectedItem));
			Commit(_tbSensitivity, () => _controller.WatchdogSensitivityChanged(_tbSensitivity.Text));
			// Selecting rows in code or clearing the list also raises this event; _bShowing keeps
			// those from reaching the controller.
			_lvPOUs.SelectedIndexChanged += (s, e) => { if (!_bShowing) _controller.POUSelectionChanged(SelectedPOU, SelectedPOUName); };
			_lvPOUs.AfterLabelEdit += (s, e) =>
			{
				// The list view never keeps the typed text itself; the new name goes to the
				// controller, and the row text changes only when the model is refilled.
				e.CancelEdit = true;
				// Label is null when the edit was cancelled or left unchanged; then nothing is
				// sent.
				if (e.Label != null)
				{
					int iRow = e.Item;
					// The row is captured now, and BeginInvoke runs the change after this handler
					// returns, so a refill of the list doesn't happen inside its own edit event.
					BeginInvokeIfPossible(() => Apply(c => c.PouNameChanged(e.Label, iRow)));
				}
			};
			_lvPOUs.DoubleClick += (s, e) => Apply(c => c.OpenPOU(SelectedPOU, SelectedPOUName));
			// Programs dragged from the project tree are added as calls.
			_lvPOUs.AllowDrop = true;
			// The controller decides which dragged data is accepted; None refuses the drop.
			_lvPOUs.DragEnter += (s, e) => e.Effect = _controller.GetDragDropEffects(e.Data);
			_lvPOUs.DragOver += (s, e) => e.Effect = _controller.GetDragDropEffects(e.Data);
			// A drop goes through Apply like other user changes, so the task is stored afterwards.
			_lvPOUs.DragDrop += (s, e) => Apply(c => c.DragDrop(e.Data));
		}

		#region What the controller asks of its editor

		internal TaskConfigController Controller { get { return _controller; } }

		public int ProjectHandle { get { return _nProjectHandle; } }

		public Guid ObjectGuid { get { return _objectGuid; } }

		/// <summary>The task as stored, or the copy being changed.</summary>
		internal ITaskObject GetTaskToRead()
		{
			// Returns the modifiable copy when GetTaskToModify has cached one, since
			// GetObjectToRead returns _metaObject whenever it is set.
			IMetaObject mo = GetObjectToRead();
			return mo == null ? null : mo.Object as ITaskObject;
		}

		/// <summary>A copy of the task to change, kept until Save; null when the task cannot be changed.</summary>
		internal ITaskObject GetTaskToModify()
		{
			try
			{
				// A copy is fetched only when nothing is cached or the cached object is the
				// read-only one; later calls before Save reuse the same copy.
				if (_metaObject == null || !APEnvironment.ObjectMgr.IsObjectToModify(_metaObject))
					_metaObject = APEnvironment.ObjectMgr.GetObjectToModify(_nProjectHandle, _objectGuid);
				return _metaObject.Object as ITaskObject;
			}
			catch
			{
				// Any exception from the object manager yields null; _metaObject then keeps its
				// previous value.
				return null;
			}
		}

		/// <summary>The task configuration the task belongs to.</summary>
		internal ITaskConfigObject GetTaskConfigObjectToRead()
		{
			IMetaObject task = GetObjectToRead();
			// A task without a parent object, or no task at all, gives null.
			if (task == null || task.ParentObjectGuid == Guid.Empty)
				return null;
			return APEnvironment.ObjectMgr.GetObjectToRead(_nProjectHandle, task.ParentObjectGuid).Object as ITaskConfigObject;
		}

		internal void SetPriorityTextBoxToolTip(string stText)
		{
			_toolTip.SetToolTip(_tbPriority, stText);
		}

		/// <summary>
		/// True when the device allows no further task of that kind: the other tasks of the kind
		/// reach the target's limit.
		/// </summary>
		internal bool MaxTasksOfTypeReached(KindOfTask kindOfTask, out string stMessage)
		{
			// The message stays empty whenever the result is false.
			stMessage = string.Empty;
			ITaskConfigObject2 tco = GetTaskConfigObjectToRead() as ITaskConfigObject2;
			ITargetTaskInfo tti = tco == null ? null : tco.GetITargetTaskInfo();
			// Without a task configuration or target info, no limit applies.
			if (tti == null)
				return false;
			int nMax;
			switch (kindOfTask)
			{
				case KindOfTask.Cyclic: nMax = tti.MaxIntervalTasks; break;
				case KindOfTask.Freewheeling: nMax = tti.MaxFreeTasks; break;
				case KindOfTask.Event: nMax = tti.MaxEventTasks; break;
				case KindOfTask.External: nMax = tti.MaxExternalEvents; break;
				case KindOfTask.Status: nMax = tti.MaxStatusTasks; break;
				// Kinds not listed here, such as Application, are never limited.
				default: return false;
			}
			// Counts the other tasks of the same kind, leaving out this task by its guid and tasks
			// without a meta object. Example: limit 2 and one other cyclic task gives 1 < 2, so
			// false; two others give 2, so the message is set and the result is true.
			int nCount = tco.Tasks.Count(t => t.KindOf == kindOfTask && t.MetaObject != null && t.MetaObject.ObjectGuid != _objectGuid);
			if (nCount < nMax)
				return false;
			// The format gets the kind as a CBTypeItem and the limit.
			stMessage = string.Format(Strings.Get("MaxTasksOfTypeReached"), new CBTypeItem(kindOfTask), nMax);
			return true;
		}

		/// <summary>True while the application of the task is logged in.</summary>
		internal bool IsLoggedIn()
		{
			IOnlineManager onlineMgr = APEnvironment.OnlineMgr;
			if (onlineMgr == null || _nProjectHandle < 0)
				return false;
			// Walks up from the task through its parents until one is an application object; that
			// application's online state decides. A missing stub or the empty parent guid of the
			// root ends the walk with false.
			for (Guid guid = _objectGuid; guid != Guid.Empty; )
			{
				IMetaObjectStub stub = APEnvironment.ObjectMgr.GetMetaObjectStub(_nProjectHandle, guid);
				if (stub == null)
					break;
				if (typeof(IApplicationObject).IsAssignableFrom(stub.ObjectType))
				{
					IOnlineApplication app = onlineMgr.GetApplication(guid);
					return app != null && app.IsLoggedIn;
				}
				guid = stub.ParentObjectGuid;
			}
			return false;
		}

		#endregion

		#region IEditor

		/// <summary>Shows the task of that project; the limits come from its task configuration's target.</summary>
		public void SetObject(int nProjectHandle, Guid objectGuid)
		{
			_nProjectHandle = nProjectHandle;
			_objectGuid = objectGuid;
			// The cache is dropped so the new object is read, and Initialize runs before Reload's
			// constraint and ShowTask calls.
			_metaObject = null;
			_controller.Initialize(this);
			Reload();
		}

		public void Reload()
		{
			// Drops the cached object, an unsaved modified copy included, so the stored state is
			// read again.
			_metaObject = null;
			ITaskConfigObject7 tco = GetTaskConfigObjectToRead() as ITaskConfigObject7;
			ITargetTaskInfo10 tti = tco == null ? null : tco.GetITargetTaskInfo() as ITargetTaskInfo10;
			// Constraints are applied only when the configuration is an ITaskConfigObject7 with an
			// ITargetTaskInfo10; otherwise ShowTask runs without this call.
			if (tti != null)
				_controller.ApplyTaskConfigurationConstraints(tti, tco);
			_controller.ShowTask();
		}

		public IMetaObject GetObjectToRead()
		{
			// Caches the read-only object; without a project handle it stays null.
			if (_metaObject == null && _nProjectHandle >= 0)
				_metaObject = APEnvironment.ObjectMgr.GetObjectToRead(_nProjectHandle, _objectGuid);
			return _metaObject;
		}

		/// <summary>Stores the task when a copy of it was changed.</summary>
		public void Save(bool bCommit)
		{
			// Only a modifiable copy is stored; a cached read-only object stays cached.
			if (_metaObject != null && APEnvironment.ObjectMgr.IsObjectToModify(_metaObject))
			{
				APEnvironment.ObjectMgr.SetObject(_metaObject, bCommit, this);
				_metaObject = null;
			}
		}

		/// <summary>Runs a change of the user through the controller, then stores the task.</summary>
		internal void Apply(Action<TaskConfigController> change)
		{
			try
			{
				change(_controller);
			}
			finally
			{
				// In finally, so the task is stored even when the change throws; the exception
				// still propagates to the caller.
				Save(true);
			}
		}

		#endregion

		#region IEditorView

		public IEditor Editor { get { return this; } }

		public Control Control { get { return this; } }

		public Control[] Panes { get { return new Control[] { this }; } }

		public string Caption
		{
			get
			{
				IMetaObject mo = GetObjectToRead();
				// Before an object is set, the localized default caption is shown.
				return mo == null ? Strings.Get("TaskEditorCaption") : mo.Name;
			}
		}

		public string Description
		{
			get { return _nProjectHandle < 0 ? string.Empty : APEnvironment.ObjectMgr.GetDottedFullName(_nProjectHandle, _objectGuid); }
		}

		public Icon SmallIcon { get { return null; } }

		public Icon LargeIcon { get { return null; } }

		public DockingPosition DefaultDockingPosition { get { return DockingPosition.Document; } }

		public DockingPosition PossibleDockingPositions { get { return DockingPosition.Document; } }

		public bool CanExecuteStandardCommand(Guid commandGuid)
		{
			return _controller.CanExecuteStandardCommand(commandGuid);
		}

		/// <summary>Undo and redo; the changed task is stored afterwards.</summary>
		public void ExecuteStandardCommand(Guid commandGuid)
		{
			// The controller's undo or redo runs through Apply, so the changed task is stored
			// afterwards.
			Apply(c => c.ExecuteStandardCommand(commandGuid));
		}

		public void GetSelection(out long nPosition, out int nLength)
		{
			// The editor has no text selection: position -1, length 0.
			nPosition = -1;
			nLength = 0;
		}

		public void Select(long nPosition, int nLength)
		{
		}

		public int ComparePositions(long nPosition1, long nPosition2)
		{
			return nPosition1.CompareTo(nPosition2);
		}

		#endregion

		#region ITaskConfigModelListener

		void ITaskConfigModelListener.SetTableModel(POUModel model)
		{
			// Unsubscribes the previous model so only the current one refills the list.
			if (_pouModel != null)
				_pouModel.StructureChanged -= OnPOUsChanged;
			_pouModel = model;
			_pouModel.StructureChanged += OnPOUsChanged;
		}

		void ITaskConfigModelListener.SetTaskTypes(List<CBTypeItem> taskTypes)
		{
			// The list is replaced completely inside Showing, so clearing the items isn't taken as
			// a user choice.
			Showing(() => { _cbType.Items.Clear(); _cbType.Items.AddRange(taskTypes.ToArray()); });
		}

		void ITaskConfigModelListener.SetParentTasks(List<string> parentTasks)
		{
			Showing(() => { _cbParentTask.Items.Clear(); _cbParentTask.Items.AddRange(parentTasks.ToArray()); });
		}

		void ITaskConfigModelListener.SetExternalEvents(List<string> externalEvents)
		{
			Showing(() => { _cbExternalEvent.Items.Clear(); _cbExternalEvent.Items.AddRange(externalEvents.ToArray()); });
		}

		void ITaskConfigModelListener.SetTaskGroups(ITaskGroup[] taskGroups)
		{
			// A null array leaves an empty list; the group names are added as strings, so Select
			// and ForceTaskGroupDisplayable find them by string equality.
			Showing(() => { _cbTaskGroup.Items.Clear(); _cbTaskGroup.Items.AddRange((taskGroups ?? new ITaskGroup[0]).Select(g => (object)g.Groupname).ToArray()); });
		}

		void ITaskConfigModelListener.SetPriorityRange(int nMin, int nMax)
		{
			// The range goes into the priority label's text; the tooltip of the text box is set
			// separately through SetPriorityTextBoxToolTip.
			_lblPriority.Text = string.Format(Strings.Get("PriorityRange"), nMin, nMax);
		}

		void ITaskConfigModelListener.ApplyCycleTimeConstraints(uint uiMin, uint uiMax, uint uiModulo, bool bMicroseconds)
		{
			// The unit box can be changed by the user only when microseconds are allowed.
			Showing(() => _cbIntervalUnit.Enabled = bMicroseconds);
		}

		void ITaskConfigModelListener.ApplyWatchDogConstraints(uint uiMin, uint uiMax, bool bExtendedWatchdog, bool bMicroseconds)
		{
			Showing(() => _cbWatchdogUnit.Enabled = bMicroseconds);
		}

		void ITaskConfigModelListener.SetSystemTickMicroseconds(uint uiSystemTick)
		{
		}

		void ITaskConfigModelListener.ShowPriority(string stPriority)
		{
			Showing(() => _tbPriority.Text = stPriority);
		}

		void ITaskConfigModelListener.ShowTaskType(KindOfTask kindOfTask, bool bExternalEventCycleTime)
		{
			_bExternalEventCycleTime = bExternalEventCycleTime;
			Showing(() =>
			{
				// Contains and SelectedItem compare a new CBTypeItem with the listed ones, so a
				// kind not yet offered is appended first and can still be selected.
				CBTypeItem item = new CBTypeItem(kindOfTask);
				if (!_cbType.Items.Contains(item))
					_cbType.Items.Add(item);
				_cbType.SelectedItem = item;
				// The interval row shows for cyclic tasks and for external-event tasks with a
				// cycle time, the event row for event and status tasks, the external event row
				// only for external tasks and the parent task row only for Application tasks; a
				// freewheeling task shows none of them.
				SetRowVisible(EEditorPosition.Interval, kindOfTask == KindOfTask.Cyclic || (kindOfTask == KindOfTask.External && bExternalEventCycleTime));
				SetRowVisible(EEditorPosition.Event, kindOfTask == KindOfTask.Event || kindOfTask == KindOfTask.Status);
				SetRowVisible(EEditorPosition.ExternalEvent, kindOfTask == KindOfTask.External);
				SetRowVisible(EEditorPosition.ParentSynchronTask, kindOfTask == KindOfTask.Application);
			});
		}

		void ITaskConfigModelListener.ShowEvent(string stEvent)
		{
			Showing(() => _tbEvent.Text = stEvent);
		}

		void ITaskConfigModelListener.ShowExternalEvent(string stExternalEvent)
		{
			Showing(() => Select(_cbExternalEvent, stExternalEvent));
		}

		void ITaskConfigModelListener.ShowCyclicTaskInterval(string stInterval, string stUnit, bool bMicroseconds)
		{
			// An empty or null unit shows as "ms".
			Showing(() => { _tbInterval.Text = stInterval; Select(_cbIntervalUnit, string.IsNullOrEmpty(stUnit) ? "ms" : stUnit); });
		}

		void ITaskConfigModelListener.ShowParentApplicationTask(string stParentTask)
		{
			Showing(() => Select(_cbParentTask, stParentTask));
		}

		void ITaskConfigModelListener.ShowWatchdogConfiguration(string stTime, string stTimeUnit, string stSensitivity, bool bMicroseconds)
		{
			Showing(() =>
			{
				_tbWatchdogTime.Text = stTime;
				// An empty or null unit shows as "ms", as for the interval.
				Select(_cbWatchdogUnit, string.IsNullOrEmpty(stTimeUnit) ? "ms" : stTimeUnit);
				_tbSensitivity.Text = stSensitivity;
			});
		}

		void ITaskConfigModelListener.ShowWatchdogSensitivity(string stSensitivity)
		{
			Showing(() => _tbSensitivity.Text = stSensitivity);
		}

		void ITaskConfigModelListener.ShowWatchdogEnabled(bool bEnabled)
		{
			// Setting Checked fires CheckedChanged; inside Showing its handler skips the call to
			// the controller.
			Showing(() => _chkWatchdog.Checked = bEnabled);
		}

		void ITaskConfigModelListener.ShowTaskGroup(string stTaskGroup)
		{
			Showing(() => Select(_cbTaskGroup, stTaskGroup));
		}

		void ITaskConfigModelListener.ForceTaskGroupDisplayable(string stTaskGroup)
		{
			Showing(() =>
			{
				if (stTaskGroup != null && !_cbTaskGroup.Items.Contains(stTaskGroup))
					_cbTaskGroup.Items.Add(stTaskGroup);
			});
		}

		void ITaskConfigModelListener.ShowErrorMessage(EEditorPosition position, string stMessage)
		{
			// Errors and infos share the field's one label, and the colour records which kind is
			// shown.
			Label label = MessageLabel(position);
			if (label == null)
				return;
			if (stMessage != null)
			{
				// A null error clears only a red text and a null info only a non-red one, so
				// clearing one kind never erases the other; a new text of either kind replaces
				// whatever was shown.
				label.ForeColor = Color.Red;
				label.Text = stMessage;
			}
			else if (label.ForeColor == Color.Red)
			{
				label.Text = string.Empty;
			}
		}

		void ITaskConfigModelListener.ShowInfoMessage(EEditorPosition position, string stMessage)
		{
			Label label = MessageLabel(position);
			if (label == null)
				return;
			if (stMessage != null)
			{
				label.ForeColor = SystemColors.ControlText;
				label.Text = stMessage;
			}
			else if (label.ForeColor != Color.Red)
			{
				label.Text = string.Empty;
			}
		}

		void ITaskConfigModelListener.SetEnabled(EEditorPosition position, bool bEnabled)
		{
			// TaskConfiguration switches all field rows and all POU buttons at once; the list view
			// itself keeps its state.
			if (position == EEditorPosition.TaskConfiguration)
			{
				_layout.Enabled = bEnabled;
				_buttons.Enabled = bEnabled;
				return;
			}
			// Watchdog switches its time, unit and sensitivity fields, not the check box that
			// turns the watchdog on and off.
			if (position == EEditorPosition.Watchdog)
			{
				_tbWatchdogTime.Enabled = _cbWatchdogUnit.Enabled = _tbSensitivity.Enabled = bEnabled;
				return;
			}
			Control field;
			// Positions without a registered control are ignored.
			if (_fields.TryGetValue(position, out field))
				field.Enabled = bEnabled;
		}

		void ITaskConfigModelListener.SetVisible(EEditorPosition position, bool bVisible)
		{
			// Only rows built by AddRow can be hidden; other positions are ignored.
			SetRowVisible(position, bVisible);
		}

		void ITaskConfigModelListener.SetFocus(EEditorPosition position)
		{
			Control field;
			// The row and column bits are masked off, so any POU cell position focuses the list
			// view as a whole.
			if (_fields.TryGetValue(position & EEditorPosition.PositionMask, out field) && field.CanFocus)
				field.Focus();
		}

		void ITaskConfigModelListener.FocusCell(int iRow, int iColumn)
		{
			if (iRow >= 0 && iRow < _lvPOUs.Items.Count)
			{
				// Selecting in code fires SelectedIndexChanged; _bShowing suppresses that, and the
				// controller is told once, explicitly, afterwards.
				_bShowing = true;
				try
				{
					_lvPOUs.Items[iRow].Selected = true;
					_lvPOUs.Items[iRow].Focused = true;
				}
				finally
				{
					_bShowing = false;
				}
				// Rows outside the table change nothing and tell the controller nothing.
				_controller.POUSelectionChanged(iRow, _lvPOUs.Items[iRow].Text);
			}
		}

		void ITaskConfigModelListener.SetCursor(Cursor cursor)
		{
			Cursor = cursor;
		}

		#endregion

		#region Helpers

		/// <summary>The shown rows of the POU table.</summary>
		internal string[] ShownPOUs
		{
			// The list view's texts, in the order shown.
			get { return _lvPOUs.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray(); }
		}

		/// <summary>The text of the message shown at a field (error or info), empty for none.</summary>
		internal string GetMessage(EEditorPosition position)
		{
			Label label = MessageLabel(position);
			return label == null ? string.Empty : label.Text;
		}

		/// <summary>The kinds of task the type box offers.</summary>
		internal KindOfTask[] OfferedTaskTypes
		{
			get { return _cbType.Items.Cast<CBTypeItem>().Select(i => i.KindOfTask).ToArray(); }
		}

		/// <summary>The text shown in a field.</summary>
		internal string GetShownText(EEditorPosition position)
		{
			Control field;
			if (!_fields.TryGetValue(position, out field))
				return null;
			CheckBox box = field as CheckBox;
			// A check box reports its state as "True" or "False" instead of its caption.
			return box != null ? box.Checked.ToString() : field.Text;
		}

		internal bool IsFieldVisible(EEditorPosition position)
		{
			Control[] row;
			// Reads the Tag, not Visible, because Visible also returns false while the control or
			// a parent is not shown; AddRow sets Tag to true and SetRowVisible keeps it in step.
			return _rows.TryGetValue(position, out row) && row.All(c => !c.Tag.Equals(false));
		}

		internal bool IsFieldEnabled(EEditorPosition position)
		{
			Control field;
			return _fields.TryGetValue(position, out field) && field.Enabled;
		}

		internal int SelectedPOU
		{
			// -1 when nothing is selected; MultiSelect is off, so only the first index matters.
			get { return _lvPOUs.SelectedIndices.Count > 0 ? _lvPOUs.SelectedIndices[0] : -1; }
		}

		private string SelectedPOUName
		{
			get { return SelectedPOU >= 0 ? _lvPOUs.Items[SelectedPOU].Text : null; }
		}

		/// <summary>
		/// Rebuilds all items from the model's root nodes; BeginUpdate and EndUpdate avoid a redraw
		/// per item, and Showing keeps selection events caused by the clear away from the
		/// controller.
		/// </summary>
		private void OnPOUsChanged(object sender, EventArgs e)
		{
			Showing(() =>
			{
				_lvPOUs.BeginUpdate();
				_lvPOUs.Items.Clear();
				ITreeTableNode sentinel = _pouModel.Sentinel;
				for (int i = 0; i < sentinel.ChildCount; i++)
				{
					ITreeTableNode node = sentinel.GetChild(i);
					_lvPOUs.Items.Add(new ListViewItem(new[] { (string)node.GetValue(POUModel.COLUMN_POU), (string)node.GetValue(POUModel.COLUMN_COMMENT) }));
				}
				_lvPOUs.EndUpdate();
			});
		}

		private void AddRow(EEditorPosition position, params Control[] controls)
		{
			// RowCount++ yields the old count as the index of the new row, so the first row is 0,
			// the next 1, and so on.
			int iRow = _layout.RowCount++;
			_layout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			var message = new Label { AutoSize = true };
			var cells = new List<Control>(controls);
			// Every row needs a value cell, so a single control gets an empty label as its value.
			if (cells.Count < 2)
				cells.Add(new Label { AutoSize = true });
			var value = new FlowLayoutPanel { AutoSize = true, WrapContents = false, Margin = Padding.Empty };
			// Column 1 holds a flow panel with the remaining controls side by side, such as a text
			// box and its unit box; column 2 holds the message label, and column 3 stays empty.
			value.Controls.AddRange(cells.Skip(1).ToArray());
			_layout.Controls.Add(cells[0], 0, iRow);
			_layout.Controls.Add(value, 1, iRow);
			_layout.Controls.Add(message, 2, iRow);
			// The first input control of the row is registered, not a later one such as a unit box
			// or a browse button.
			_fields[position] = controls.Length > 1 ? controls[1] : controls[0];
			_messages[position] = message;
			Control[] row = { cells[0], value, message };
			foreach (Control c in row)
				c.Tag = true;
			_rows[position] = row;
		}

		private void SetRowVisible(EEditorPosition position, bool bVisible)
		{
			Control[] row;
			if (_rows.TryGetValue(position, out row))
			{
				foreach (Control c in row)
				{
					// The Tag records the wanted visibility alongside Visible, for IsFieldVisible.
					c.Tag = bVisible;
					c.Visible = bVisible;
				}
			}
		}

		private Label MessageLabel(EEditorPosition position)
		{
			Label label;
			// Positions are masked, so a POU cell position finds no row label and gets null, like
			// any position without a row.
			return _messages.TryGetValue(position & EEditorPosition.PositionMask, out label) ? label : null;
		}

		private void AddButton(EEditorPosition position, string stText, Action action)
		{
			var button = new Button { Text = Strings.Get(stText), AutoSize = true };
			// Apply stores the task after the action, also when the action throws.
			button.Click += (s, e) => Apply(c => action());
			_buttons.Controls.Add(button);
			_fields[position] = button;
		}

		/// <summary>A text box hands its text to the controller when it is left or Enter is pressed.</summary>
		private void Commit(TextBox box, Action commit)
		{
			// Leave sends the text only when the user modified it, with Modified reset before the
			// call.
			box.Leave += (s, e) => { if (!_bShowing && box.Modified) { box.Modified = false; Apply(c => commit()); } };
			box.KeyDown += (s, e) =>
			{
				if (e.KeyCode == Keys.Enter && !_bShowing)
				{
					// Enter always sends the text, even unchanged; resetting Modified keeps the
					// following Leave from sending it a second time.
					box.Modified = false;
					Apply(c => commit());
					e.Handled = true;
				}
			};
		}

		/// <summary>Shows a value without taking it for a change of the user.</summary>
		private void Showing(Action show)
		{
			// Restores the previous flag rather than false, so a nested Showing call doesn't end
			// the outer one's protection.
			bool bWasShowing = _bShowing;
			_bShowing = true;
			try
			{
				show();
			}
			finally
			{
				_bShowing = bWasShowing;
			}
		}

		private static void Select(ComboBox box, string stValue)
		{
			// A value not among the items is appended first so SelectedItem can take it; null
			// clears the selection.
			if (stValue != null && !box.Items.Contains(stValue))
				box.Items.Add(stValue);
			box.SelectedItem = stValue;
		}

		private void BeginInvokeIfPossible(Action action)
		{
			// BeginInvoke needs a window handle; without one the action runs at once.
			if (IsHandleCreated)
				BeginInvoke(action);
			else
				action();
		}

		protected override void Dispose(bool disposing)
		{
			// The tooltip is not a child control, so it is disposed here; the child controls are
			// disposed by the base class.
			if (disposing)
				_toolTip.Dispose();
			base.Dispose(disposing);
		}

		#endregion
	}
}
