using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.POUObject;
using PELTELOR.ElreVia.ImplementationObject;
using PELTELOR.ElreVia.ObjectsWin;
using PELTELOR.ElreVia.VarDeclObject;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.Core.Device;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.TaskConfig;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.TaskConfigEditor.Common;

namespace PELTELOR.ElreVia.TaskConfigEditor.SystemEvents
{
	#region Controller

	/// <summary>
	/// Class to handle user input and pass it to the appropriate actions resp. to react on changing model
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Major Code Smell", "S1200:Classes should not be coupled to too many other classes (Single Responsibility Principle)", Justification = "Class cannot be divided into subclasses because of released interfaces")]
	internal sealed class SysEventsConfigController : TaskConfigController, ISysEventsConfigViewListener
	{
		private ISysEventsConfigModelListener _sysEventsConfigModelListener = null;
		private EventModel _eventModel = null;
		private EventNode _selectedEvent = null;
		private ICollection<ISysEvent> _colTargetSysEvents = null;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="sysEventsConfigModelListener"></param>
		internal SysEventsConfigController(ISysEventsConfigModelListener sysEventsConfigModelListener)
		{
			_sysEventsConfigModelListener = sysEventsConfigModelListener;
		}

		#region Overrides

		/// <summary>
		/// Eventhandler for the event Changed of the undomanger.
		/// An undo or redo was performed. Check for special position information and set focus to this cell. 
		/// </summary>
		/// <param name="sender">The undomanager</param>
		/// <param name="e">The undoeventargs containing the special information</param>
		protected override void OnActionUndoneOrRedone(object sender, UndoEventArgs e)
		{
			// The undo result packs an editor position into one 32-bit value: the row in the upper
			// 16 bits, the cell kind in the lower bits. Only values with a bit set in 0xFF00 carry
			// a focus request; all others are ignored.
			EEditorPosition eSpecialPosition = (EEditorPosition)(e.Result);

			if ((0xFF00 & (UInt32)eSpecialPosition) != 0)
			{
				// The row is the upper 16 bits shifted down, e.g. 0x00030000 | position gives row
				// 3. The cast to int before the shift keeps rows below 0x8000 positive.
				int iLine = (((int)((UInt32)eSpecialPosition & 0xFFFF0000)) >> 16);
				// Strip the row bits so the switch compares only the position kind.
				eSpecialPosition &= EEditorPosition.PositionMask;
				int iColumn = 0;

				switch (eSpecialPosition)
				{
					// Column numbers are the table columns of the active flag and the function
					// name; a position kind not listed here focuses column 0.
					case EEditorPosition.Active: iColumn = 5; break;
					case EEditorPosition.Function: iColumn = 4; break;
				}

				_sysEventsConfigModelListener.FocusCell(iLine, iColumn);
			}
		}

		#endregion

		#region ISysEventsConfigViewListener

		/// <summary>
		/// Returns EventModel of this controller.
		/// Part of the ISysEventsConfigViewListener implementation.
		/// </summary>
		public EventModel EventModel { get { return _eventModel; } }

		/// <summary>
		/// (Re)Initialize the model. Part of the ISysEventsConfigViewListener implementation.
		/// </summary>
		public void Initialize()
		{
			_sysEventsConfigModelListener.SetVisible(EEditorPosition.OnlineReset, false);
			_eventModel = new EventModel();
			_sysEventsConfigModelListener.SetTableModel(_eventModel);
		}

		/// <summary>
		/// Set owning editor, called by editor.
		/// Part of the ISysEventsConfigViewListener implementation.
		/// </summary>
		/// <param name="editor">The editor calling this method.</param>
		public override void SetOwningEditor(TaskConfigEditor editor)
		{
			base.SetOwningEditor(editor);

			// The cast result is dereferenced without a null check, so the task configuration
			// object must implement ITaskConfigObject2 here. The TargetTaskInfo property uses ?.
			// for the same call.
			ITargetTaskInfo6 tt6 = (editor.GetTaskConfigObject(false) as ITaskConfigObject2).GetITargetTaskInfo() as ITargetTaskInfo6;
			if (tt6 != null)
			{
				// If the target gives no ITargetTaskInfo6, the list stays null and AddEvent and
				// IsSupportedEvent treat the target as having no events.
				_colTargetSysEvents = tt6.SystemEventList;
			}
			// Refill reads _eventModel, so Initialize must have run before the editor is set.
			Refill();
		}

		/// <summary>
		/// Sets the local EventNode object at every (de-)selection of an item in the view.
		/// Part of the ISysEventsConfigViewListener implementation.
		/// </summary>
		/// <param name="selectedNode">Selected item.</param>
		public void EventNodeSelected(EventNode selectedNode)
		{
			_selectedEvent = selectedNode;
			SetEnabled();
		}

		/// <summary>
		/// Start process to add an event in the list.
		/// Part of the ISysEventsConfigViewListener implementation.
		/// </summary>
		public void AddEvent()
		{
			// Without target events there is nothing to offer, so no dialog is shown.
			if (_colTargetSysEvents == null || _colTargetSysEvents.Count == 0)
			{
				return;
			}

			if (TaskConfigToModify == null)
			{
				return;
			}

			List<ISysEvent> evAvail = new List<ISysEvent>();
			List<ISysEvent> colInEvents = _eventModel.GetEventList();

			// Offer only target events that are not already configured; IsEqualEvent decides
			// identity, not the reference. This is quadratic, which is fine for short event lists.
			foreach (ISysEvent ev in _colTargetSysEvents)
			{
				bool bAdd = true;
				foreach (ISysEvent evIn in colInEvents)
				{
					if (ev.IsEqualEvent(evIn))
					{
						bAdd = false;
						break;
					}
				}
				if (bAdd)
				{
					evAvail.Add(ev);
				}
			}

			AddEventDialog dlg = new AddEventDialog(evAvail);

			if (System.Windows.Forms.DialogResult.OK == _sysEventsConfigModelListener.ShowDialog(dlg))
			{
				// The dialog's event comes from the target list, so a clone is changed and stored;
				// the target's template keeps its values.
				ISysEvent sysevent = (dlg.SelectedEvent.Clone() as ISysEvent);
				sysevent.FunctionToCallName = dlg.FunctionName;
				sysevent.Active = true;
				IUndoableAction uAction = AddEventAction.CreateAction(new AddEventParams(sysevent, dlg.Factory, dlg.AddToApplication), this);
				this.ExecuteUndoableAction(uAction);
			}
		}

		/// <summary>
		/// Adds a new event by the parameter passed (which is a copy of the event to add).
		/// Part of the ISysEventsConfigViewListener implementation.
		/// </summary>
		/// <param name="parameter">Event to add.</param>
		/// <returns>Added index, -1 if an error occured.</returns>
		public int AddEvent(AddEventParams parameter)
		{
			//1. Add to the configuration object
			ITaskConfigObject4 tco4 = TaskConfigToModify;
			if (tco4 == null)
			{
				return -1;
			}

			// The libraries every system event needs are inserted first, then the event's own
			// library. InsertLibrary skips a library that is already referenced, so repeated adds
			// do not load it twice.
			ITargetTaskInfo6 tt6 = TargetTaskInfo;
			if (tt6 != null)
			{
				ICollection<string> sysEventLibraries = tt6.SystemEventLibraries;
				if (sysEventLibraries != null)
				{
					foreach (string stLib in sysEventLibraries)
					{
						InsertLibrary(stLib);
					}
				}
			}

			if (!String.IsNullOrEmpty(parameter._syseventNew.Library))
			{
				InsertLibrary(parameter._syseventNew.Library);
			}

			//2. Create a new event handler in structured text containing the parameter type + 
			//   given name
			if (!EventFunctionExits(parameter._syseventNew))
			{
				// When this runs as a redo after a remove, _deletedObject holds the removed
				// handler, which replaces the freshly created function so its body is restored.
				CreateEventFunction(parameter._syseventNew, parameter._factory, parameter._bAddToApplication, parameter._deletedObject, parameter._syseventNew.FunctionToCallName);
			}

			// The list is read, changed and written back through the property setter, because
			// changes to the returned list alone are not taken as a change of the object.
			System.Collections.Generic.List<ISysEvent> colSysEvents = tco4.SystemEventList;
			colSysEvents.Add(parameter._syseventNew);
			tco4.SystemEventList = colSysEvents;

			//3. Fill the model, update informations, update the view
			EventNode evNode = new EventNode(parameter._syseventNew, _eventModel, this);
			_eventModel.AddNode (evNode);
			_sysEventsConfigModelListener.SelectNode(evNode);
			_eventModel.SetNewPositions();
			_eventModel.RaiseChanged();
			// Save(true) commits the change so it becomes part of the undo step.
			Save(true);

			// The node index is returned so the undo action can find the row again.
			return evNode.GetIndex();
		}

		/// <summary>
		/// Removes the selected event from the specified list.
		/// Part of the ISysEventsConfigViewListener implementation.
		/// </summary>
		public void RemoveEvent()
		{
			// Removal is blocked while the controller is monitored, which matches the disabled
			// remove button in SetEnabled.
			if (_selectedEvent != null && !_editor.Monitoring)
			{
				if (TaskConfigToModify == null)
				{
					return;
				}

				// With no handler function there is nothing to ask about, so the result stays No
				// and only the event is removed.
				PromptResult promptResult = PromptResult.No;

				Guid guidFunction = FindEventFunction(_selectedEvent.SystemEvent.FunctionToCallName);
				if (Guid.Empty != guidFunction)
				{
					promptResult = APEnvironment.MessageService.Prompt(Helper.I18N("DeleteEventHandlerFunction"), PromptChoice.YesNoCancel, PromptResult.No, "DeleteEventHandlerFunction");
				}

				// Cancel aborts the whole removal, not just the deletion of the function.
				if (PromptResult.Cancel == promptResult)
				{
					return;
				}

				_selectedEvent.GetIndex();

				bool bDeleteEventHandlerFunction = false;
				IObject deletedObject = null;
				bool bBelongsToApplication = false;
				// Delete the event handler function?
				if (PromptResult.Yes == promptResult)
				{
					bDeleteEventHandlerFunction = true;

					if (Guid.Empty != guidFunction)
					{
						// The function object is read before deletion so undo can put it back. A
						// function with a parent object is taken to belong to the application, so
						// it is recreated there.
						int iProjectHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;
						IMetaObject moFunction = APEnvironment.ObjectMgr.GetObjectToRead(iProjectHandle, guidFunction);
						deletedObject = moFunction.Object;
						bBelongsToApplication = Guid.Empty != moFunction.ParentObjectGuid;
					}
				}

				IUndoableAction uAction = RemoveEventAction.CreateAction(new RemoveEventParams(_selectedEvent.SystemEvent, bDeleteEventHandlerFunction, deletedObject, bBelongsToApplication), this);
				this.ExecuteUndoableAction(uAction);
			}
		}

		/// <summary>
		/// Removes the event specified in the parameter by searching in the model.
		/// Part of the ISysEventsConfigViewListener implementation.
		/// </summary>
		/// <param name="parameter">Parameter containing event to remove.</param>
		/// <returns>Index removed from, -1 if an error occured.</returns>
		public int RemoveEvent(RemoveEventParams parameter)
		{
			ITaskConfigObject4 tco4 = TaskConfigToModify;
			if (tco4 == null)
			{
				return -1;
			}

			//1. Delete the Event Function
			if (parameter._bDeleteEventHandlerFunction)
			{
				// If the function is no longer found, GetObjectToRead fails and the catch only
				// reports the error; the event is removed anyway.
				Guid guidEventFunction = FindEventFunction(parameter._syseventAlreadyExisting.FunctionToCallName);
				int iProjectHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;
				try
				{
					IMetaObject moEventFunction = APEnvironment.ObjectMgr.GetObjectToRead(iProjectHandle, guidEventFunction);
					parameter._deletedObject = moEventFunction.Object;
					APEnvironment.ObjectMgr.RemoveObject(iProjectHandle, guidEventFunction);
				}
				catch (Exception)
				{
					APEnvironment.MessageService.Error(Helper.I18N("UnableToDeleteEventHandlerFunction"), "UnableToDeleteEventHandlerFunction");
				}
			}

			//2. Remove from Configuration Object
			int iDelIdx = GetIndex(parameter._syseventAlreadyExisting, tco4); // already existing
			if (0 <= iDelIdx)
			{
				System.Collections.Generic.List<ISysEvent> colSysEvents = tco4.SystemEventList;
				colSysEvents.RemoveAt(iDelIdx);
				tco4.SystemEventList = colSysEvents;
			}

			//3. Remove from the model, update informations
			int tableIndex = _eventModel.FindEventNode(parameter._syseventAlreadyExisting).GetIndex();
			parameter._iPosition = tableIndex;
			_eventModel.RemoveNode(tableIndex);
			_eventModel.SetNewPositions();
			Save(true);

			EventNode eventToSelect = null;
			// After removal the row above is selected; removing row 0 leaves the selection to the
			// view.
			if (0 < tableIndex) eventToSelect = _eventModel.GetNode(tableIndex - 1);

			if (eventToSelect != null)
			{
				_sysEventsConfigModelListener.SelectNode(eventToSelect);
			}

			return tableIndex;
		}

		/// <summary>
		/// Inserts the event specified by the parameter at the position list contained in the parameter.
		/// Part of the ISysEventsConfigViewListener implementation.
		/// </summary>
		/// <param name="parameter">Parameter containing event to insert at position list.</param>
		/// <returns>Index where inserted, -1 if an error occured.</returns>
		public int InsertEvent(RemoveEventParams parameter)
		{
			ITaskConfigObject4 tco4 = TaskConfigToModify;
			if (tco4 == null)
			{
				return -1;
			}

			//1. Create new Event Function
			if (parameter._bDeleteEventHandlerFunction && !EventFunctionExits(parameter._syseventAlreadyExisting))
			{
				IEnumerable<IImplementationObjectFactory> factories = APEnvironment.CreateImplementationObjectFactories();
				if (factories != null)
				{
					IEnumerator<IImplementationObjectFactory> enumerator = factories.GetEnumerator();
					// The first factory is always used; the language chosen when the function was
					// first created is not stored. The deleted object then replaces the new
					// function anyway. An empty factory list gives a null Current.
					enumerator.MoveNext(); // Use only the first factory
					CreateEventFunction(parameter._syseventAlreadyExisting, enumerator.Current, parameter._bBelongsToApplication, parameter._deletedObject, parameter._syseventAlreadyExisting.FunctionToCallName);
				}
			}

			//2. Insert in Configuration Object at the right position
			System.Collections.Generic.List<ISysEvent> colSysEvents = tco4.SystemEventList;
			// _iPosition was set by RemoveEvent from the table row; Insert requires it to be
			// within the current list count.
			colSysEvents.Insert(parameter._iPosition, parameter._syseventAlreadyExisting);
			tco4.SystemEventList = colSysEvents;

			//3. Insert in the model, update informations
			EventNode evNode = new EventNode(parameter._syseventAlreadyExisting, _eventModel, this);
			_eventModel.InsertNode(parameter._iPosition, evNode);
			_sysEventsConfigModelListener.SelectNode(evNode);
			_eventModel.SetNewPositions();
			_eventModel.RaiseChanged();
			Save(true);

			return parameter._iPosition;
		}

		/// <summary>
		/// Open the selected event function in a new editor.
		/// Part of the ISysEventsConfigViewListener implementation.
		/// </summary>
		public void OpenEventFunction()
		{
			if (_selectedEvent != null)
			{
				//1. Obtain Guid for opening
				int iProjectHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;
				Guid guidFunction = FindEventFunction(_selectedEvent.SystemEvent.FunctionToCallName);
				// FindEventFunction already checks existence, but the check is repeated just
				// before the stub is fetched.
				if (Guid.Empty != guidFunction && APEnvironment.ObjectMgr.ExistsObject (iProjectHandle, guidFunction))
				{
					//2. Open the object
					IMetaObjectStub mo = APEnvironment.ObjectMgr.GetMetaObjectStub(iProjectHandle, guidFunction);
					if (mo != null)
					{
						APEnvironment.Engine.Frame.OpenEditorView(mo, Guid.Empty, null);
					}
				}
			}
		}

		/// <summary>
		/// Show information of currently selected event.
		/// Part of the ISysEventsConfigViewListener implementation.
		/// </summary>
		public void ShowEventInformation()
		{
			if (_selectedEvent != null)
			{
				EventInfoDialog dlg = new EventInfoDialog(_selectedEvent.SystemEvent);
				_sysEventsConfigModelListener.ShowDialog(dlg);
			}
		}

		/// <summary>
		/// Resets the monitoring rows.
		/// Part of the ISysEventsConfigViewListener implementation.
		/// </summary>
		public void OnlineReset()
		{
			_eventModel.OnlineReset();
		}

		/// <summary>
		/// Start monitoring.
		/// Part of the ISysEventsConfigViewListener implementation.
		/// </summary>
		/// <param name="guidApplication">Guid of the monitored application.</param>
		public void StartMonitoring(Guid guidApplication)
		{
			// An empty application Guid means there is nothing to monitor, so the view stays
			// offline.
			if (Guid.Empty != guidApplication)
			{
				_eventModel.StartMonitoring(guidApplication);
				_sysEventsConfigModelListener.SetVisible(EEditorPosition.OnlineReset, true);
				_eventModel.RaiseChanged();
				// The first row is selected again so the button states match the switched mode.
				SelectEvent(0);
				SetEnabled();
			}
		}

		/// <summary>
		/// Stop monitoring.
		/// Part of the ISysEventsConfigViewListener implementation.
		/// </summary>
		public void StopMonitoring()
		{
			_eventModel.StopMonitoring();
		}

		/// <summary>
		/// Monitoring has been successfully stopped.
		/// Part of the ISysEventsConfigViewListener implementation.
		/// </summary>
		public void MonitoringStopped()
		{
			_sysEventsConfigModelListener.SetVisible(EEditorPosition.OnlineReset, false);
			_eventModel.RaiseChanged();
			SelectEvent(0);
			SetEnabled();
		}

		/// <summary>
		/// Returns if the passed sysevent is a supported event on the selected target.
		/// Part of the ISysEventsConfigViewListener implementation.
		/// </summary>
		public bool IsSupportedEvent (ISysEvent sysevent)
		{
			if (_colTargetSysEvents != null && 0 < _colTargetSysEvents.Count)
			{
				foreach (ISysEvent eventAvail in _colTargetSysEvents)
				{
					if (eventAvail.IsEqualEvent(sysevent))
					{
						return true;
					}
				}
			}

			return false;
		}

		#endregion

		#region helper

		/// <summary>
		/// Saves the configuration object.
		/// </summary>
		/// <param name="bCommit">Indicator if undo() information should added to object.</param>
		private void Save(bool bCommit)
		{
			_editor.Save(bCommit);
		}

		/// <summary>
		/// Selects a row in the view by passing the index.
		/// </summary>
		/// <param name="sWhichEvent">Row to select.</param>
		public void SelectEvent(short sWhichEvent)
		{
			EventNode evNode = _eventModel.GetNodeByPosition(sWhichEvent);

			if (evNode != null)
			{
				_sysEventsConfigModelListener.SelectNode(evNode);
			}
		}

		/// <summary>
		/// Sort by specified column.
		/// </summary>
		/// <param name="iWhichColumn">Column to sort by.</param>
		public void Sort(int iWhichColumn)
		{
			_eventModel.SortByColumn(iWhichColumn);
			// Sorting changes the stored order only when the object may be modified; Save(false)
			// makes the new order part of no undo step.
			if (_editor.IsObjectToModify())
			{
				Save(false);
			}
			if (_selectedEvent != null)
			{
				_sysEventsConfigModelListener.SelectNode(_selectedEvent);
			}
		}

		public void PresentationLayerCreated()
		{
			_eventModel.UpdateColumnWidths(true);

			// Signature changes can make a handler function appear or vanish, so both the model
			// and the open-function button need a refresh. The handlers are removed in
			// PresentationLayerDestroyed; every attach needs a matching detach so the controller
			// is not held by the language model manager.
			APEnvironment.LanguageModelMgr.SignatureChanged += OnSignatureChanged;
			APEnvironment.LanguageModelMgr.SignatureInserted += OnSignatureChanged;
			APEnvironment.LanguageModelMgr.SignatureDeleted += OnSignatureChanged;
		}

		public void PresentationLayerDestroyed()
		{
			_eventModel.DeleteColumnWidths();

			APEnvironment.LanguageModelMgr.SignatureChanged -= OnSignatureChanged;
			APEnvironment.LanguageModelMgr.SignatureInserted -= OnSignatureChanged;
			APEnvironment.LanguageModelMgr.SignatureDeleted -= OnSignatureChanged;
		}

		#endregion

		#region Event Functions

		/// <summary>
		/// Returns if function exists in project.
		/// </summary>
		/// <param name="sysevent">ISysEvent to use.</param>
		/// <returns>Function exists (true) or not (false).</returns>
		public bool EventFunctionExits(ISysEvent sysevent)
		{
			return (Guid.Empty != FindEventFunction(sysevent.FunctionToCallName));
		}

		/// <summary>
		/// Returns the Guid of the function with the specified name.
		/// </summary>
		/// <param name="stFunctionName">Function name to search for.</param>
		/// <returns>Function guid, Guid.Empty if not found.</returns>
		private Guid FindEventFunction(string stFunctionName)
		{
			// A name that is null or empty never matches, so new events without a handler name are
			// treated as having no function.
			if (string.IsNullOrEmpty(stFunctionName))
			{
				return Guid.Empty;
			}

			IMetaObject moTC = _editor.GetObjectToRead();
			IApplicationObject appobj = Helper.FindApplicationObject(moTC);
			if (appobj == null)
			{
				return Guid.Empty;
			}

			// The lookup goes through the application's precompile context, so a function is found
			// only after the language model knows it, and only in the scope of the task
			// configuration.
			IPreCompileContext context = APEnvironment.LanguageModelMgr.GetPrecompileContext(appobj.MetaObject.ObjectGuid);
			if (context != null)
			{
				IIdentifierInfo[] infos = null;
				infos = context.GetIdentifierInfo(moTC.ObjectGuid, stFunctionName);
				if (infos == null || infos.Length == 0)
				{
					return Guid.Empty;
				}

				int iProjectHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;
				// Only the first match is used; a signature whose object no longer exists counts
				// as not found.
				if (null != infos[0].Signature && APEnvironment.ObjectMgr.ExistsObject(iProjectHandle, infos[0].Signature.ObjectGuid))
				{
					return infos[0].Signature.ObjectGuid;
				}
			}

			return Guid.Empty;
		}

		/// <summary>
		/// Create a new event function.
		/// </summary>
		/// <param name="sysevent">ISysEvent describing the function.</param>
		/// <param name="factory">Implementation factory to take.</param>
		/// <param name="bToApplication">Specifies whether function should be added to application or project.</param>
		private void CreateEventFunction(ISysEvent sysevent, IImplementationObjectFactory factory, bool bToApplication)
		{
			// The generated handler returns DWORD and takes the event parameter structure as
			// VAR_IN_OUT named EventPrm. For ParameterStruct "X" the declaration line is
			// "EventPrm: X;".
			string stStructName = string.Format("EventPrm: {0};", sysevent.ParameterStruct);
			string stFuncDecl = string.Format("FUNCTION {0} : DWORD\nVAR_IN_OUT\n\t{1}\nEND_VAR\nVAR\nEND_VAR\n", sysevent.FunctionToCallName,
																				stStructName);
			IPOUObject func = APEnvironment.CreatePOUObject();
			((ITextVarDeclObject)func.Interface).TextDocument.Text = stFuncDecl;
			func.Implementation = factory.Create();
			int iProjectHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;

			Guid guidParent = Guid.Empty;
			// Guid.Empty as parent adds the function at project level instead of under the
			// application.
			if (bToApplication)
			{
				guidParent = Helper.GetApplicationGuid(_editor.GetObjectToRead());
			}
			// A new Guid is made for each creation, so a restored function gets a different object
			// Guid than the one deleted.
			if (Guid.Empty == APEnvironment.ObjectMgr.AddObject(iProjectHandle, guidParent, Guid.NewGuid(), func, sysevent.FunctionToCallName, -1))
			{
				string stError = Helper.I18N("UnableToAddFunction");
				APEnvironment.MessageService.Error(stError, "UnableToAddFunction");
				return;
			}
		}

		/// <summary>
		/// Create a new event function.
		/// </summary>
		/// <param name="sysevent">ISysEvent describing the function.</param>
		/// <param name="factory">Implementation factory to take.</param>
		/// <param name="bToApplication">Specifies whether function should be added to application or project.</param>
		/// <param name="objectForReplacement">Object to replace existing function with.</param>
		/// <param name="stEventFunctionName">The name of the event function to replace.</param>
		private void CreateEventFunction(ISysEvent sysevent, IImplementationObjectFactory factory, bool bToApplication, IObject objectForReplacement, string stEventFunctionName)
		{
			//1. Create a new event function
			CreateEventFunction(sysevent, factory, bToApplication);

			//2. Replace the just created function with the deleted (old) one
			if (null != objectForReplacement)
			{
				// The freshly created function is located by name and its content is swapped for
				// the stored object. A failed creation means nothing is found, so nothing is
				// replaced.
				Guid guidEventFunction = FindEventFunction(stEventFunctionName);
				if (Guid.Empty != guidEventFunction)
				{
					int iProjectHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;
					IMetaObject2 moEventFunction = APEnvironment.ObjectMgr.GetObjectToModify(iProjectHandle, guidEventFunction) as IMetaObject2;
					if (null != moEventFunction)
					{
						moEventFunction.ReplaceObject(objectForReplacement);
						APEnvironment.ObjectMgr.SetObject(moEventFunction, true, null);
					}
				}
			}
		}

		#endregion

		#region Action Call Handler

		/// <summary>
		/// Function to call when the function name of an event was changed.
		/// </summary>
		/// <param name="eventNode">The changed event node.</param>
		/// <param name="stNewFunctionName">The new function name.</param>
		public void EventFunctionChanged(EventNode eventNode, string stNewFunctionName)
		{
			string stOldFunctionName = null;
			bool bRenameFunctions = false;
			bool bCreateNewFunction = false;
			IImplementationObjectFactory factory = null;
			bool bAddToApplication = false;

			if (TaskConfigToModify == null)
			{
				return;
			}

			ISysEvent sysEvent = eventNode.SystemEvent;

			stOldFunctionName = sysEvent.FunctionToCallName;

			// Check the new name
			if (!Helper.CheckIdentifier(stNewFunctionName))
			{
				APEnvironment.MessageService.Error(Helper.I18N("InvalidFunctionName"), "SysEventErrors");
				return;
			}

			// A name that already exists as a function is simply bound; the prompts below run only
			// for a name with no function yet.
			if (Guid.Empty == FindEventFunction(stNewFunctionName))
			{
				// Ask what to do with the existing function
				if (Guid.Empty != FindEventFunction(sysEvent.FunctionToCallName))
				{
					// Renaming to the same name is a no-op, so no undo step is created.
					if (stNewFunctionName == sysEvent.FunctionToCallName)
					{
						return;
					}

					// No keeps the old function and only binds the new name, which leaves the
					// event without a function.
					PromptResult renameChoice = APEnvironment.MessageService.Prompt(Helper.I18N("RenameEventHandlerFunction"), PromptChoice.YesNoCancel, PromptResult.Yes, "SysEventErrors");
					if (PromptResult.Yes == renameChoice)
					{
						bRenameFunctions = true;
					}
					else if (PromptResult.Cancel == renameChoice)
					{
						return;
					}
				}
				else
				{
					// The dialog asks only for factory and target; if it is closed without OK, the
					// name is still changed but no function is created.
					PromptResult createChoice = APEnvironment.MessageService.Prompt(Helper.I18N("CreateNewEventFunction"), PromptChoice.YesNoCancel, PromptResult.Yes, "SysEventErrors");
					if (PromptResult.Yes == createChoice)
					{
						AddEventDialog dlg = new AddEventDialog(sysEvent, stNewFunctionName, false);
						if (System.Windows.Forms.DialogResult.OK == _sysEventsConfigModelListener.ShowDialog(dlg))
						{
							bCreateNewFunction = true;
							factory = dlg.Factory;
							bAddToApplication = dlg.AddToApplication;
						}
					}
					else if (PromptResult.Cancel == createChoice)
					{
						return;
					}
				}
			}

			// -1 leaves the position unset.
			ChangeEventFunctionParams param = new ChangeEventFunctionParams(stOldFunctionName, stNewFunctionName, -1, bRenameFunctions, bCreateNewFunction, factory, bAddToApplication);

			IUndoableAction uAction = ChangeEventFunctionTreeTableNodeAction.CreateAction(sysEvent, param, this);
			ExecuteUndoableAction(uAction);
		}

		/// <summary>
		/// Called by the ChangeEventFunctionTreeTableNodeAction. Will change the function.
		/// </summary>
		/// <param name="systemEventTemplate">The system event template in which to change the function.</param>
		/// <param name="parameter">Parameters for change.</param>
        /// <param name="eEventFunctionProcessing">Processing flag how function name is changed.</param>
		/// <returns>The current index in the model.</returns>
		/// <remarks>This method is called to do (while DoAction) and to undo (while UndoAction) the change of the function name of an event.</remarks>
		public int EventFunctionChanged(ISysEvent systemEventTemplate, ChangeEventFunctionParams parameter, EEventFunctionProcessing eEventFunctionProcessing)
		{
			ITaskConfigObject4 tco4 = TaskConfigToModify;
			if (tco4 == null)
			{
				return -1;
			}

			int iIndex = GetIndex(systemEventTemplate, tco4);
			// This indexes without checking for -1, so the event must still be in the
			// configuration; undo and redo guarantee that by adding and removing in matching
			// order.
			ISysEvent sysEvent = tco4.SystemEventList[iIndex];

			int iProjectHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;

			switch (eEventFunctionProcessing)
			{
				case EEventFunctionProcessing.Rename:
					// Rename moves the existing object, so its body and Guid stay; renaming fails
					// when the new name is taken, and then nothing else changes.
					Guid guidFunction = FindEventFunction(parameter.OldName);
					if (Guid.Empty != guidFunction)
					{
						try
						{
							APEnvironment.ObjectMgr.RenameObject(iProjectHandle, guidFunction, parameter.NewName);
						}
						catch (Exception)
						{
							APEnvironment.MessageService.Error(Helper.I18N("UnableToRenameEventHandlerFunction"), "SysEventErrors");
							return -1;
						}
					}
					break;
				case EEventFunctionProcessing.CreateNew:
					// The name is set before creation because CreateEventFunction builds the
					// declaration from FunctionToCallName.
					sysEvent.FunctionToCallName = parameter._stNewName;
					CreateEventFunction(sysEvent, parameter._factory, parameter._bAddToApplication, parameter._deletedObject, parameter._stNewName);
					break;
				case EEventFunctionProcessing.DeleteOld:
					Guid guidOldFunction = FindEventFunction(parameter.OldName);
					if (Guid.Empty != guidOldFunction)
					{
						try
						{
							IMetaObject moFunction = APEnvironment.ObjectMgr.GetObjectToRead(iProjectHandle, guidOldFunction);
							// The deleted function is kept in the parameter so a later CreateNew
							// can restore its content.
							parameter._deletedObject = moFunction.Object;
							APEnvironment.ObjectMgr.RemoveObject(iProjectHandle, guidOldFunction);
						}
						catch (Exception)
						{
							APEnvironment.MessageService.Error(Helper.I18N("UnableToDeleteEventHandlerFunction"), "SysEventErrors");
							return -1;
						}
					}
					break;
			}
			// The configuration and the model node hold separate event objects, so the name is set
			// in both.
			sysEvent.FunctionToCallName = parameter.NewName;

			EventNode eventNode = _eventModel.FindEventNode(systemEventTemplate);
			int iChangeIndex = eventNode.GetIndex();
			sysEvent = eventNode.SystemEvent;
			sysEvent.FunctionToCallName = parameter.NewName;
			// The args name only this node, so just its row is redrawn instead of the whole table.
			TreeTableModelEventArgs args = new TreeTableModelEventArgs(null, -1, eventNode);
			_eventModel.RaiseChanged(args);

			Save(true);

			return iChangeIndex;
		}

		/// <summary>
		/// Function to call when the activity of an event was changed.
		/// </summary>
		/// <param name="eventNode">The changed event node.</param>
		/// <param name="bActive">The new status of the event.</param>
		public void EventActiveChanged(EventNode eventNode, bool bActive)
		{
			IUndoableAction uAction = ChangeActiveTreeTableNodeAction.CreateAction(eventNode.SystemEvent, bActive, this);
			ExecuteUndoableAction(uAction);
		}

		/// <summary>
		/// Called by the ChangeActiveTreeTableNodeAction. Will change the active status.
		/// </summary>
		/// <param name="systemEventTemplate">The system event template in which to change the active state.</param>
		/// <param name="bActive">The new status of the event.</param>
		/// <returns>The current index in the model.</returns>
		/// <remarks>This method is called to do (while DoAction) and to undo (while UndoAction) the change of the active state of an event.</remarks>
		public int EventActiveChanged(ISysEvent systemEventTemplate, bool bActive)
		{
			ITaskConfigObject4 tco4 = TaskConfigToModify;
			if (tco4 == null)
			{
				return -1;
			}

			int iIndex = GetIndex(systemEventTemplate, tco4);
			// Like the name change, the flag is set in the configuration and in the model node
			// because they are separate objects. A missing event gives index -1 and an exception.
			tco4.SystemEventList[iIndex].Active = bActive;

			// fill the model, update informations, update the view
			EventNode eventNode = _eventModel.FindEventNode(systemEventTemplate);
			int iChangeIndex = eventNode.GetIndex();
			eventNode.SystemEvent.Active = bActive;
			TreeTableModelEventArgs args = new TreeTableModelEventArgs(null, -1, eventNode);
			_eventModel.RaiseChanged(args);

			Save(true);

			return iChangeIndex;
		}

		/// <summary>
		/// Gets the index of a system event template.
		/// </summary>
		/// <param name="systemEventTemplate">The system event template which index to obtain.</param>
		/// <param name="tco4">The TaskConfigObject into which to look.</param>
		/// <returns>The index of the given system event, -1 for not found or any error.</returns>
		private int GetIndex(ISysEvent systemEventTemplate, ITaskConfigObject4 tco4)
		{
			// The first matching event wins; -1 is returned for a null template or an empty or
			// null list.
			int iIndex = -1;
			System.Collections.Generic.List<ISysEvent> colSysEvents = tco4.SystemEventList;
			if (systemEventTemplate != null && colSysEvents != null && 0 < colSysEvents.Count)
			{
				// search for the item index
				bool bFound = false;
				for (int iCount = 0; !bFound && iCount < colSysEvents.Count; iCount++)
				{
					bFound = colSysEvents[iCount].IsEqualEvent(systemEventTemplate);
					if (bFound)
						iIndex = iCount;
				}
			}
			return iIndex;
		}

		#endregion

		#region helpers

		/// <summary>
		/// Set the enabled/disabled state of buttons
		/// </summary>
		private void SetEnabled()
		{
			bool bMonitoring = false;
			if (_editor != null)
			{
				bMonitoring = _editor.Monitoring;
			}

			bool bNotMonitoringAddButtonEnabled = false;
			bool bNotMonitoringRemoveButtonEnabled = false;
			bool bShowEventInfoButtonEnabled = false;
			bool bEditFunctionButtonEnabled = false;

			if (_selectedEvent != null)
			{
				// when an event is selected
				bNotMonitoringAddButtonEnabled = !bMonitoring;
				bNotMonitoringRemoveButtonEnabled = !bMonitoring;
				bShowEventInfoButtonEnabled = true;
				// The open button follows whether the function exists now, which is why signature
				// changes call SetEnabled.
				bEditFunctionButtonEnabled = (Guid.Empty != FindEventFunction(_selectedEvent.SystemEvent.FunctionToCallName));
			}
			else
			{
				// all other cases
				bNotMonitoringAddButtonEnabled = !bMonitoring;
				bNotMonitoringRemoveButtonEnabled = false;
				bShowEventInfoButtonEnabled = false;
				bEditFunctionButtonEnabled = false;
			}

			_sysEventsConfigModelListener.SetEnabled(EEditorPosition.AddEvent, bNotMonitoringAddButtonEnabled);
			_sysEventsConfigModelListener.SetEnabled(EEditorPosition.RemoveEvent, bNotMonitoringRemoveButtonEnabled);
			_sysEventsConfigModelListener.SetEnabled(EEditorPosition.ShowEventInfo, bShowEventInfoButtonEnabled);
			_sysEventsConfigModelListener.SetEnabled(EEditorPosition.OpenEventFunction, bEditFunctionButtonEnabled);
		}

		/// <summary>
		/// Refills the model from the tco.sysevent list.
		/// </summary>
		private void Refill()
		{
			// clear the model
			_eventModel.Clear();

			// The model is rebuilt from the read-only object, so no undo data is produced.
			ITaskConfigObject7 tco = TaskConfigToRead;
			EventNode firstNode = null;
			System.Collections.Generic.List<ISysEvent> colSysEvents = tco.SystemEventList;
			for (Int32 iCount = 0; iCount < colSysEvents.Count; iCount++)
			{
				EventNode eventNode = new EventNode(colSysEvents[iCount], _eventModel, this);
				if (0 == iCount)
				{
					firstNode = eventNode;
				}
				_eventModel.AddNode(eventNode);
			}

			if (firstNode != null)
			{
				_sysEventsConfigModelListener.SelectNode(firstNode);
			}

			SetEnabled();
		}

		/// <summary>
		/// Returns the ITargetTaskInfo6 object of the open editor object.
		/// </summary>
		private ITargetTaskInfo6 TargetTaskInfo
		{
			get
			{
				return (_editor.GetTaskConfigObject(false) as ITaskConfigObject2)?.GetITargetTaskInfo() as ITargetTaskInfo6;
			}
		}

		/// <summary>
		/// Loads the library specified into the TC application.
		/// </summary>
		/// <param name="stLib">The library name with version and company.</param>
		private void InsertLibrary(string stLib)
		{
			try
			{
				if (string.IsNullOrEmpty(stLib))
				{
					return;
				}

				IMetaObject moTc = _editor.GetObjectToRead();
				IApplicationObject appObj = Helper.FindApplicationObject(moTc);
				if (appObj == null)
				{
					return;
				}
				Guid guidApplication = appObj.MetaObject.ObjectGuid;

				IDeviceIdentification deviceId = GetDeviceIdentification(moTc);
				if (deviceId == null)
				{
					return;
				}

				ITargetSettings targetSettings = APEnvironment.TargetSettingsMgr.Settings.GetTargetSettingsById(deviceId);
				if (targetSettings == null)
				{
					return;
				}
				string stSimpleName, stVersion, stVendor;
				// A display name that cannot be parsed into name, version and vendor is skipped
				// silently.
				if (!APEnvironment.LibraryLoader.ParseDisplayName(stLib, out stSimpleName, out stVersion, out stVendor))
				{
					return;
				}

				ILibraryPlaceholderResolution placeholderResolution = APEnvironment.TryCreatePlaceholderResolution();

				bool bPlaceholder = false;
				string stResolvedDefaultLib = null;
				if (placeholderResolution != null)
				{
					// A placeholder resolution overwrites the parsed version; a non-empty result
					// means the library is loaded as a placeholder.
					stResolvedDefaultLib = placeholderResolution.ResolvePlaceholder(targetSettings, stSimpleName, stLib, out stVersion);
					bPlaceholder = !string.IsNullOrEmpty(stResolvedDefaultLib);
				}

				if (string.IsNullOrEmpty(stResolvedDefaultLib))
				{
					stResolvedDefaultLib = stLib;
				}

				// Any reference with the same name and vendor, in any version, counts as present,
				// so an existing reference is never replaced.
				string[] stDefaultLibs = APEnvironment.LibraryLoader.GetReferencedLibraries(moTc.ProjectHandle, guidApplication, stSimpleName, stVendor);
				if (null != stDefaultLibs && stDefaultLibs.Length > 0)
				{
					return;
				}

				if (bPlaceholder)
				{
					// If the placeholder cannot be loaded, the resolved library is loaded directly
					// as a fallback.
					if (string.IsNullOrEmpty(APEnvironment.LibraryLoader.LoadPlaceholderLibrary(stSimpleName, stResolvedDefaultLib, moTc.ProjectHandle, guidApplication, APEnvironment.PlaceholderResolutionTypeGuid, false)))
					{
						APEnvironment.LibraryLoader.LoadLibrary(stResolvedDefaultLib, moTc.ProjectHandle, guidApplication, true);
					}
				}
				else
				{
					APEnvironment.LibraryLoader.LoadLibrary(stResolvedDefaultLib, moTc.ProjectHandle, guidApplication, true);
				}
			}
			catch
			{
				// Nothing to do here because LibraryLoader interface throws expections
			}
		}

		/// <summary>
		/// Gets the device identification.
		/// </summary>
		/// <returns>The device identification.</returns>
		private static IDeviceIdentification GetDeviceIdentification(IMetaObject moTco)
		{
			IDeviceObject deviceObject = Helper.FindDeviceObject(moTco);

			if (deviceObject == null)
			{
				return null;
			}

			IDeviceIdentification deviceId = deviceObject.DeviceIdentification;

			IDeviceObject5 deviceObject5 = deviceObject as IDeviceObject5;
			if (deviceObject5 != null)
			{
				// The identification without simulation is preferred so target settings come from
				// the real device when simulation is on.
				deviceId = deviceObject5.DeviceIdentificationNoSimulation;
			}

			return deviceId;
		}

		private void OnSignatureChanged(object sender, SignatureChangedEventArgs e)
		{
			if (_editor.ExistsObject())
			{
				IMetaObject moTc = _editor.GetObjectToRead();
				// An empty application Guid in the args means the change applies to every
				// application.
				if (e.ApplicationGuid == Guid.Empty || e.ApplicationGuid == Helper.GetApplicationGuid(moTc))
				{
					_eventModel.OnSignatureChanged(e);
				}
				SetEnabled();
			}
		}

		#endregion
	}

	#endregion
}
