/*
 * Connects the task configuration view with the task object being edited. Edits from the view
 * arrive through the ITaskConfigViewListener members, which compare the new value with the
 * read-only task and, when it differs, wrap old and new values in an undoable action. That action
 * calls back into the ITaskConfigUndoRedoPerformer members, which write the modifiable task and
 * refresh the view through _taskConfigModelListener. Initialize must run first, to set the editor,
 * the undo manager and the POU model. ApplyTaskConfigurationConstraints must run before ShowTask,
 * because the display and validation code reads the target info and task configuration object
 * stored there. POU calls can also be added by drag and drop or through the input assistant; undo
 * and redo events restore the focus.
 */
namespace PELTELOR.ElreVia.TaskEditor.Configuration
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using System.Diagnostics;
	using PELTELOR.ElreVia.Core;
	using PELTELOR.ElreVia.Core.Attributes;
	using PELTELOR.ElreVia.Core.Objects;
	using PELTELOR.ElreVia.Core.Parameters;
	using PELTELOR.ElreVia.Core.Resources;
	using PELTELOR.ElreVia.Core.LanguageModel;
	using PELTELOR.ElreVia.TaskEditor.Configuration.Actions;
	using PELTELOR.ElreVia.Core.Commands;
	using PELTELOR.ElreVia.Core.Components;
	using PELTELOR.ElreVia.ApplicationObject;
	using PELTELOR.ElreVia.InputAssistant;
	using PELTELOR.ElreVia.POUObject;
	using PELTELOR.ElreVia.NavigatorControl;
	using PELTELOR.ElreVia.TaskConfig;
	using PELTELOR.ElreVia.PInvoke;
	using PELTELOR.ElreVia.Controls;

	/// <summary>
	/// Controller for the task configuration editor.
	/// </summary>
	internal sealed class TaskConfigController : ITaskConfigViewListener, ITaskConfigUndoRedoPerformer
	{
		/// <summary>
		/// Constructor of TaskConfigController.
		/// </summary>
		internal TaskConfigController(ITaskConfigModelListener taskConfigModelListener)
		{
			// Every view update made by this controller goes through this listener, so it must be
			// set before any other member is used.
			_taskConfigModelListener = taskConfigModelListener;
		}

		/// <summary>
		/// Destructor of TaskConfigController.
		/// </summary>
		~TaskConfigController()
		{
			// Handlers are only attached in Initialize when an undo manager was created, so the
			// flag keeps the finalizer from touching a null _undoMgr.
			if (_bEventHandlerRegistered)
			{
				_undoMgr.ActionRedone -= new UndoEventHandler(OnActionUndoneOrRedone);
				_undoMgr.ActionUndone -= new UndoEventHandler(OnActionUndoneOrRedone);
			}
		}
		#region Private Attributes
		/// <summary>
		/// Backend part of editor.
		/// </summary>
		private ITaskConfigModelListener _taskConfigModelListener;

		/// <summary>
		/// POU model.
		/// </summary>
		private POUModel _pouModel;

		/// <summary>
		/// Owner of edit window.
		/// </summary>
		private TaskEditor _editor;

		/// <summary>
		/// Task constraints of target.
		/// </summary>
		private ITargetTaskInfo10 _targetTaskInfo; 
		

		/// <summary>
		/// TaskConfigObject.
		/// </summary>
		private ITaskConfigObject7 _tco;

		/// <summary>
		/// The undo management service.
		/// </summary>
		private IUndoManager _undoMgr;

		/// <summary>
		/// Activated when Event handler are correctly registered.
		/// </summary>
		private bool _bEventHandlerRegistered;

		/// <summary>
		/// Index of last column being selected explicitly by user.
		/// </summary>
		private int _iLastPreferredColumnToSelect;

		/// <summary>
		/// Index of last row being selected explicitly by user.
		/// </summary>
		private int _iLastPreferredRowToSelect;

		/// <summary>
		/// Index of the selected POU.
		/// </summary>
		private int _iSelectedPOU;

		#endregion

		/// <summary>
		/// Restricts the POU input assistant category to program POUs only.
		/// </summary>
		private static readonly Operator[] s_InputAssistantOperators = { Operator.Program };
		/// <summary>
		/// Type classes offered when the user picks an event variable: only BOOL and BIT variables
		/// are listed.
		/// </summary>
		private static readonly PELTELOR.ElreVia.Core.LanguageModel.TypeClass[] s_tcInputAssistantEventTypeClasses = { TypeClass.Bool, TypeClass.Bit };

		#region InputAssistent
		/// <summary>
		/// Callback that is called to check if a variable or signature can be accepted in the input assistent. This checks the hide-attribute.
		/// </summary>
		/// <param name="pcc">The precompile context that the tested variable belongs to (you never know...).</param>
		/// <param name="signature">The signature that is currently checked for its availability.</param>
		/// <param name="variable">The variable that is currently checked for its availability, if this is a variable check.</param>
		/// <param name="signTopLevel">The top level signature of the running precompile scope.</param>
		/// <param name="signCurrent">The current temporary signature.</param>
		/// <returns>True, if the signature is valid to be used in this context, else false.</returns>
		private static bool OnEventVariableAccept(IPreCompileContext pcc, ISignature signature, IVariable variable, ISignature signTopLevel, ISignature signCurrent)
		{
			// Only variables that carry VarFlag.Jump are rejected; a null variable (a pure
			// signature check) and every other variable are accepted. The remaining parameters are
			// not consulted.
			if (variable != null && variable.HasFlag(VarFlag.Jump))
				return false;

			return true;
		}
		#endregion // InputAssistent

		#region Model functions

		/// <summary>
		/// Builds the task type combo items in a fixed order (Cyclic, Event, External,
		/// Freewheeling, Status, Application) from the target's support flags and hands the whole
		/// list to the view at once.
		/// </summary>
		void DetermineAvailableTaskTypes()
		{
			List<String> lstExternalEventsInProject = _tco.ExternalEvents;

			List<CBTypeItem> lstTypeItems = new List<CBTypeItem>();

			if (_targetTaskInfo.SupportInterval == true)
			{
				lstTypeItems.Add(new CBTypeItem(KindOfTask.Cyclic));
			}
			if (_targetTaskInfo.SupportEvent == true)
			{
				lstTypeItems.Add(new CBTypeItem(KindOfTask.Event));
			}
			// External is offered even when the target does not support it, as long as the project
			// already defines external events; for example SupportExternal false with one project
			// event still adds External.
			if (_targetTaskInfo.SupportExternal == true || (lstExternalEventsInProject != null && 0 < lstExternalEventsInProject.Count))
			{
				lstTypeItems.Add(new CBTypeItem(KindOfTask.External));
			}
			if (_targetTaskInfo.SupportFreewheeling == true)
			{
				lstTypeItems.Add(new CBTypeItem(KindOfTask.Freewheeling));
			}
			if (_targetTaskInfo.SupportStatus == true)
			{
				lstTypeItems.Add(new CBTypeItem(KindOfTask.Status));
			}
			// Application tasks are offered only when the configuration object lists at least one
			// parent task.
			if (_tco != null && 0 < _tco.ParentTasks.Count)
			{
				lstTypeItems.Add(new CBTypeItem(KindOfTask.Application));
			}

			_taskConfigModelListener.SetTaskTypes(lstTypeItems);
		}

		/// <summary>
		/// Resolves each parent task guid to its stub and keeps the names of those whose object
		/// type implements ITaskObject4. Unresolved guids are skipped. When there are no parent
		/// tasks, SetParentTasks is not called at all.
		/// </summary>
		void DetermineAvailableParentTasks()
		{
			if (_tco != null && _tco.ParentTasks.Count > 0)
			{
				List<string> lstParentTaskNames = new List<string>();
				foreach (Guid parentTaskGuid in _tco.ParentTasks)
				{
					IMetaObjectStub parentTaskMO = APEnvironment.ObjectMgr.GetMetaObjectStub(_tco.MetaObject.ProjectHandle, parentTaskGuid);
					if (parentTaskMO != null && typeof(ITaskObject4).IsAssignableFrom(parentTaskMO.ObjectType))
						lstParentTaskNames.Add(parentTaskMO.Name);
				}
				_taskConfigModelListener.SetParentTasks(lstParentTaskNames);
			}
		}

		/// <summary>
		/// Concatenates the target's external event names first and the project's external events
		/// second; duplicates are kept, so target A,B and project B give A,B,B. Also used by
		/// SelectExternalEvent to validate a task's current event.
		/// </summary>
		List<String> DetermineAvailableExternalEvents()
		{
			List<string> lstExternalEvents = new List<string>();
			foreach (IExternalEventInfo eventInfo in _targetTaskInfo.ExternalEvents)
			{
				lstExternalEvents.Add(eventInfo.Name);
			}
			List<String> lstExternalEventsInProject = _tco.ExternalEvents;
			if (lstExternalEventsInProject != null)
			{
				foreach (String externalEvent in lstExternalEventsInProject)
				{
					lstExternalEvents.Add(externalEvent);
				}
			}
			return lstExternalEvents;
		}


		/// <summary>
		/// Reads the cycle time limits from the target and passes them on together with the modulo
		/// and microsecond support.
		/// </summary>
		void DetermineCycleTimeConstaints()
		{
			uint cycleTimeMin = _targetTaskInfo.CycleTimeMin;
			uint cycleTimeMax = _targetTaskInfo.CycleTimeMax;
			// When a modulo greater than 1 is set and microseconds are not supported, both limits
			// are scaled down by 1000 with integer division, so min 1500 and max 5000000 become 1
			// and 5000.
			if (1 < _targetTaskInfo.CycleTimeModulo && !_targetTaskInfo.SupportMicroseconds)
			{
				cycleTimeMin /= 1000;
				cycleTimeMax /= 1000;
			}
			_taskConfigModelListener.ApplyCycleTimeConstraints(cycleTimeMin, cycleTimeMax, _targetTaskInfo.CycleTimeModulo, _targetTaskInfo.SupportMicroseconds);
		}

		ITaskObject GetTaskToRead()
		{
			return _editor.GetTaskToRead();
		}

		ITaskObject GetTaskToModify()
		{
			return _editor.GetTaskToModify();
		}

		/// <summary>
		/// Returns the modifiable task when requested and available; otherwise falls back to the
		/// read-only task. The result is null only if neither can be obtained.
		/// </summary>
		ITaskObject GetTaskObject(bool bPreferEditableObject)
		{
			ITaskObject task = null;
			if (bPreferEditableObject)
			{
				task = GetTaskToModify();
			}
			if (task == null)
			{
				task = GetTaskToRead();
			}
			return task;
		}

		/// <summary>
		/// Validates the trimmed event string with the configuration object's checker.
		/// ShowErrorMessage is always called, so a null message clears an earlier error when the
		/// event is valid.
		/// </summary>
		void CheckEvent(bool bPreferEditableObject)
		{
			ITaskConfigObject tco = _editor.GetTaskConfigObjectToRead();
			String stMessageText = null;
			ITaskObject task = this.GetTaskObject(bPreferEditableObject);
			if (task == null)
				return;
			if (task != null && !tco.Checker.CheckEvent(task.Event.Trim()))
			{
				stMessageText = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ErrorEventNotIdentifier");
			}
			_taskConfigModelListener.ShowErrorMessage(EEditorPosition.Event, stMessageText);

		}

		/// <summary>
		/// bChanged both selects the editable object and decides whether the priority description
		/// is shown as info. Leaves the view untouched when no task is available.
		/// </summary>
		void CheckPriority(bool bChanged)
		{
			ITaskObject2 task = GetTaskToRead() as ITaskObject2;
			ITaskConfigObject tco = _editor.GetTaskConfigObjectToRead();
			ITaskObject taskToChange = this.GetTaskObject(bChanged);
			if (taskToChange == null)
			{
				// No we cannot determine if the object must be readonly.
				return;
			}
			String stPriority = taskToChange.Priority.Trim();

			bool bInRange = true;
			// Implicit tasks are validated against the fixed range -31 to 62 instead of the
			// target's own priority range.
			if (task != null && task.Implicit)
			{
				bInRange = tco.Checker.CheckPriority(stPriority, -31, 62);
			}
			else
			{
				bInRange = tco.Checker.CheckPriority(stPriority, _targetTaskInfo.MinTaskPriority, _targetTaskInfo.MaxTaskPriority);
			}
			String stMessageInfo = null;
			String stMessageError = null;
			if (bInRange)
			{
				if (bChanged)
				{
					stMessageInfo = GetPriorityDescription(stPriority);
				}
			}
			else
			{
				stMessageError = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ErrPriorityOutOfRange");
			}
			// Both messages are always sent, so passing null clears whatever was shown before for
			// the priority field.
			_taskConfigModelListener.ShowInfoMessage(EEditorPosition.Priority, stMessageInfo);
			_taskConfigModelListener.ShowErrorMessage(EEditorPosition.Priority, stMessageError);
			// The tooltip shows the error first, then the info text, and is cleared otherwise; for
			// example a valid priority "5" with a matching description entry shows that
			// description.
			if (stMessageError != null)
			{
				_editor.SetPriorityTextBoxToolTip(stMessageError);
			}
			else if (stMessageInfo != null)
			{
				_editor.SetPriorityTextBoxToolTip(stMessageInfo);
			}
			else
			{
				_editor.SetPriorityTextBoxToolTip(String.Empty);
			}
		}

		/// <summary>
		/// Looks up the description under the key "priority-" plus the given text, so "3" looks up
		/// "priority-3". Returns null when there is no target info, no PriorityInfo dictionary, or
		/// no entry for the key. The text is not trimmed here; CheckPriority passes a trimmed
		/// value.
		/// </summary>
		public String GetPriorityDescription(String stPriority)
		{
			if (_targetTaskInfo != null && _targetTaskInfo.PriorityInfo != null)
			{
				string stKey = "priority-" + stPriority;
				if (_targetTaskInfo.PriorityInfo.ContainsKey(stKey))
				{
					return _targetTaskInfo.PriorityInfo[stKey];
				}
			}
			return null;
		}

		/// <summary>
		/// The sensitivity is validated only while the watchdog is enabled; a disabled watchdog
		/// always clears the error. Any exception thrown by the checker is swallowed and leaves no
		/// error message.
		/// </summary>
		void CheckWatchdogSensitivity(bool bPreferEditableObject)
		{
			ITaskObject task = this.GetTaskObject(bPreferEditableObject);
			if (task == null)
				return;
			String stMessage = null;
			if (task.Watchdog.Enabled)
			{
				try
				{
					if (!_editor.GetTaskConfigObjectToRead().Checker.CheckSensitivity(task.Watchdog.Sensitivity.Trim()))
					{
						stMessage = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ErrWatchdogSensitivityInvalid");
					}
				}
				catch
				{
				}
			}
			_taskConfigModelListener.ShowErrorMessage(EEditorPosition.WatchdogSensitivity, stMessage);
		}

		void CheckTaskGroup()
		{
			// Task groups are validated only when the compiler version check passes; otherwise the
			// task group field is hidden.
			if (APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3,5,12,0))
			{
				String stMessage = null;
				ITaskObject5 task = this.GetTaskToRead() as ITaskObject5;
				// A group name that the configuration object does not know produces an error, and
				// the field is forced visible with that name displayable so the user can see and
				// correct the stored value.
				if (_tco.GetTaskGroup(task.TaskGroup) == null)
				{
					stMessage = Strings.ErrTaskGroupNotDefined;
				}
				_taskConfigModelListener.ShowErrorMessage(EEditorPosition.TaskGroup, stMessage);
				if (!string.IsNullOrEmpty(stMessage))
				{
					_taskConfigModelListener.SetVisible(EEditorPosition.TaskGroup, true);
					_taskConfigModelListener.ForceTaskGroupDisplayable(task.TaskGroup);
				}
			}
			else
			{
				_taskConfigModelListener.SetVisible(EEditorPosition.TaskGroup, false);
			}
		}

		/// <summary>
		/// Deligate to call from any thread.
		/// </summary>
		private delegate void SetFocusInPrimaryDelegate();

		/// <summary>
		/// Determines the cell that has been selected explicitly by user before.
		/// </summary>
		private void SetFocusInPrimary()
		{
			// Focuses the row and column recorded by the last undo/redo performer; ShowPOUs
			// schedules this after the table has been refilled.
			_taskConfigModelListener.FocusCell(_iLastPreferredRowToSelect, _iLastPreferredColumnToSelect);
		}

		/// <summary>
		/// Refills the POU model and displays it in the view.
		/// </summary>
		/// <param name="task">The task object.</param>
		void ShowPOUs(ITaskObject task)
		{
			// Refill returns the number of rows; when rows exist, the focus is restored on the
			// primary thread through the delegate.
			if (_pouModel.Refill(task) > 0)
			{
				APEnvironment.Engine.InvokeInPrimaryThread(new SetFocusInPrimaryDelegate(SetFocusInPrimary), new object[0], true);
			}
			else
			{
				// With an empty table no row can be selected, so every per-row button is disabled;
				// the state of AddPOUCall is left unchanged.
				_taskConfigModelListener.SetEnabled(EEditorPosition.RemovePOUCall, false);
				_taskConfigModelListener.SetEnabled(EEditorPosition.ChangePOUCall, false);
				_taskConfigModelListener.SetEnabled(EEditorPosition.OpenPOU, false);
				_taskConfigModelListener.SetEnabled(EEditorPosition.MovePOUCallUp, false);
				_taskConfigModelListener.SetEnabled(EEditorPosition.MovePOUCallDown, false);
			}
		}


		/// <summary>
		/// Resolves a POU name to its object stub for the read-only task. Goes from the task to its
		/// parent and from there to that object's parent, which must be an IApplicationObject, and
		/// then searches its precompile context globally. Returns null at every step that fails,
		/// including when the stub lookup throws.
		/// </summary>
		IMetaObjectStub FindMetaObjectStub(String stName)
		{
			ITaskObject task = _editor.GetTaskToRead();
			if (task == null)
				return null;
			IMetaObject applicationMetaObject = APEnvironment.ObjectMgr.GetObjectToRead(task.MetaObject.ProjectHandle, task.MetaObject.ParentObjectGuid);
			Debug.Assert(applicationMetaObject != null);
			IMetaObject pouContainerMetaObject = APEnvironment.ObjectMgr.GetObjectToRead(applicationMetaObject.ProjectHandle, applicationMetaObject.ParentObjectGuid);
			Debug.Assert(pouContainerMetaObject != null);
			if (!(pouContainerMetaObject.Object is IApplicationObject))
				return null;

			IPreCompileContext pcc = APEnvironment.LanguageModelMgr.GetPrecompileContext(pouContainerMetaObject.ObjectGuid);
			if (pcc == null)
				return null;

			IPrecompileScope pcs = pcc.CreatePrecompileScope(Guid.Empty);
			if (pcs == null)
				return null;
			// The name is upper-cased with the invariant culture before the global signature
			// search.
			ISignature sign = pcs.FindSignatureGlobal(stName.ToUpperInvariant());
			if (sign == null)
				return null;
			IMetaObjectStub metaObject = null;
			try
			{
				metaObject = APEnvironment.ObjectMgr.GetMetaObjectStub(task.MetaObject.ProjectHandle, sign.ObjectGuid);
			}
			catch
			{
				return null;
			}
			return metaObject;
		}

		private static bool InputHelpCallback(IPreCompileContext pcc, ISignature signature, ISignature signParent, ISignature signCurrent)
		{
			// Hides every signature that carries the hide-from-task-configuration attribute from
			// the POU input assistant.
			return !signature.HasAttribute(CompileAttributes.ATTRIBUTE_HIDE_FROM_TASK_CONFIGURATION);
		}

		/// <summary>
		/// Creates a new single-entry category array on every access: one POU category limited to
		/// programs, with the instances-only flag cleared and InputHelpCallback as its filter.
		/// </summary>
		private static IInputAssistantCategory[] InputAssistantCategories
		{
			get
			{
				IInputAssistantCategory[] categories = new IInputAssistantCategory[1];

				IPOUsInputAssistantCategory categoryPOUs = APEnvironment.CreatePOUsInputAssistantCategory();
				categoryPOUs.Name = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ProgramInputAssistantCategory");
				categoryPOUs.POUTypes = s_InputAssistantOperators;
				categoryPOUs.SetFlag(CategoryFlags.CategoryFlagInstancesOnly, false);
				categoryPOUs.CallbackSignature = new AcceptSignatureEventHandler(InputHelpCallback);
				categories[0] = categoryPOUs;
				return categories;
			}
		}

		#endregion

		#region DragAndDrop
		/// <summary>
		/// Reads the "NavigatorDragData" format as a byte array and deserializes it with a binary
		/// archive reader. Returns null when that format is absent or the loaded object is not an
		/// INavigatorDragData.
		/// </summary>
		private static INavigatorDragData LoadNavigatorDragData(IDataObject dataObject)
		{
			INavigatorDragData data = null;
			if (dataObject.GetDataPresent("NavigatorDragData"))
			{
				using (System.IO.MemoryStream ms = new System.IO.MemoryStream((byte[])dataObject.GetData("NavigatorDragData")))
				{
					IArchiveReader reader = APEnvironment.CreateBinaryArchiveReader();
					Debug.Assert(reader != null);
					reader.Initialize(ms);
					data = reader.Load() as INavigatorDragData;
				}
			}
			return data;
		}

		/// <summary>
		/// Starts at the object itself and walks up the parent chain, returning the first object
		/// whose type implements IApplicationObject. The loop stops at the first stub without a
		/// parent, so that topmost object is never tested; for A under B under a root C, only A and
		/// B are checked. Returns Guid.Empty when no application is found.
		/// </summary>
		private static Guid GetApplicationGuid(int nProjectHandle, Guid objGuid)
		{
			for (IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, objGuid); mos.ParentObjectGuid != Guid.Empty; mos = APEnvironment.ObjectMgr.GetMetaObjectStub(mos.ProjectHandle, mos.ParentObjectGuid))
			{
				if (typeof(IApplicationObject).IsAssignableFrom(mos.ObjectType))
					return mos.ObjectGuid;
			}
			return Guid.Empty;
		}

		/// <summary>
		/// Decides whether a dragged object may be called by this task: it must be in the editor's
		/// project, be a POU object, declare a PROGRAM, and belong to a compatible application.
		/// </summary>
		private bool IsValidPOUForTask(int nProjectHandle, Guid objGuid)
		{
			//check if the pou is in the project
			if (_editor.ProjectHandle != nProjectHandle)
			{
				return false;
			}

			IMetaObject metaObject = APEnvironment.ObjectMgr.GetObjectToRead(nProjectHandle, objGuid);
			if (metaObject == null || !(metaObject.Object is IPOUObject))
			{
				return false;
			}

			IPOUObject pou = metaObject.Object as IPOUObject;
			if (pou == null)
			{
				return false;
			}

			//check if it is a program pou
			string stDeclaration = pou.Interface.GetDeclarationSnippet();

			if (stDeclaration != null)
			{
				// Scans the declaration only up to its first operator token; for a declaration
				// beginning with PROGRAM that token gives Operator.Program. Without any operator
				// token, op stays NoOperator and the POU is rejected.
				IScanner scanner = APEnvironment.LanguageModelMgr.CreateScanner(stDeclaration, false, false, false, false);
				Debug.Assert(scanner != null);
				IToken token;
				Operator op = Operator.NoOperator;
				while (scanner.GetNext(out token) != TokenType.EOT)
				{
					if (token.Type == TokenType.Operator)
					{
						op = scanner.GetOperator(token);
						break;
					}
				}
				if (op != Operator.Program)
					return false;
			}
			else
			{
				return false;
			}

			//check if the application of the pou and the task are the same
			Guid appGuidOfMe = GetApplicationGuid(_editor.ProjectHandle, _editor.ObjectGuid);
			Guid appGuidOfTheOther = GetApplicationGuid(nProjectHandle, objGuid);
			// A POU that lies under no application is accepted, as is one from the same
			// application.
			if (appGuidOfTheOther == Guid.Empty)
			{
				return true;
			}
			if (appGuidOfTheOther == appGuidOfMe)
			{
				return true;
			}
			string stMyPath = APEnvironment.ObjectMgr.GetDottedFullName(_editor.ProjectHandle, appGuidOfMe);
			string stOtherPath = APEnvironment.ObjectMgr.GetDottedFullName(nProjectHandle, appGuidOfTheOther);
			// Otherwise the dotted full name of the editor's application must begin with that of
			// the POU's application; for example "Dev.App.Sub" begins with "Dev.App".
			return stMyPath.StartsWith(stOtherPath); // the other is a parent of me
		}
		#endregion

		/// <summary>
		/// Applies a change and records it for undo. A null action is ignored. Without an undo
		/// manager the change is applied but cannot be undone.
		/// </summary>
		private void ExecuteUndoableAction(IUndoableAction undoableAction)
		{
			if (undoableAction != null)
			{
				if (_undoMgr == null)
				{
					// since we do not have an undo manager, we must call redo directly
					undoableAction.Redo();
				}
				else
				{
					try
					{
						// Redo is called before AddAction, so the undo manager records a change
						// that has already been applied. If Redo throws, AddAction is skipped, and
						// the finally block still closes the compound action.
						_undoMgr.BeginCompoundAction(String.Empty);
						undoableAction.Redo(); // apply the change to the model
						_undoMgr.AddAction(undoableAction); // create undo data in undo manager
					}
					finally
					{
						_undoMgr.EndCompoundAction();
					}
				}
			}
		}

		/// <summary>
		/// Shows a cyclic interval with its unit. When conversion is requested, an IEC time literal
		/// is turned into a plain number in the selected unit; for example "T#1s" with unit "ms"
		/// becomes "1000". Otherwise the stored text is shown as it is.
		/// </summary>
		private void ShowCyclicTaskIntervalAndUnit(ITaskObject task, bool bTryToConvertICETimeLiteral)
		{
			string stInterval = task.Interval;
			string stUnit = task.IntervalUnit;
			#region try convert ICE TimeLiteral to Integer
			if (bTryToConvertICETimeLiteral)
			{
				try
				{
					IConverterFromIEC conv = APEnvironment.LanguageModelMgr.GetConverterFromIEC();
					long lInterval = conv.GetDuration(stInterval);
					// An empty unit is treated as "ms".
					if (string.IsNullOrEmpty(stUnit))
						stUnit = "ms";
					// The interval's duration is divided by the duration of one unit, so the
					// result does not depend on the converter's internal time base. The integer
					// division truncates any remainder.
					long lTimeBase = conv.GetDuration(string.Format("T#1{0}", stUnit));
					lInterval = lInterval / lTimeBase;
					stInterval = lInterval.ToString();
				}
				catch
				{
					// If any conversion step throws, the raw stored interval is shown instead.
					stInterval = task.Interval;
				}
			}
			#endregion try convert ICE TimeLiteral to Integer
			// The third argument is true only when the unit is exactly "µs".
			_taskConfigModelListener.ShowCyclicTaskInterval(stInterval, stUnit, stUnit == "µs");
		}

		#region ITaskConfigViewListener Members

		/// <summary>
		/// Must be called before any other member. Stores the editor, creates the undo manager and
		/// POU model, and starts with only AddPOUCall enabled because no row is selected yet.
		/// </summary>
		public void Initialize(TaskEditor editor)
		{
			this._editor = editor;

			_undoMgr = APEnvironment.CreateUndoMgr();
			if (_undoMgr != null)
			{
				_undoMgr.ActionRedone += new UndoEventHandler(OnActionUndoneOrRedone);
				_undoMgr.ActionUndone += new UndoEventHandler(OnActionUndoneOrRedone);
				// Records that the handlers were attached, so the finalizer can detach them later.
				_bEventHandlerRegistered = true;
			}

			// The POU model receives this controller and is installed as the table model for the
			// view.
			_pouModel = new POUModel(this);
			_taskConfigModelListener.SetTableModel(_pouModel);
			_taskConfigModelListener.SetEnabled(EEditorPosition.AddPOUCall, true);
			_taskConfigModelListener.SetEnabled(EEditorPosition.RemovePOUCall, false);
			_taskConfigModelListener.SetEnabled(EEditorPosition.ChangePOUCall, false);
			_taskConfigModelListener.SetEnabled(EEditorPosition.OpenPOU, false);
			_taskConfigModelListener.SetEnabled(EEditorPosition.MovePOUCallUp, false);
			_taskConfigModelListener.SetEnabled(EEditorPosition.MovePOUCallDown, false);
		}

		/// <summary>
		/// Restores the focus after an undo or redo. e.Result holds the EEditorPosition returned by
		/// the action; any other result is ignored.
		/// </summary>
		void OnActionUndoneOrRedone(Object sender, UndoEventArgs e)
		{ // 'sender' is the UndoManager.
			if (e.Result is EEditorPosition)
			{
				EEditorPosition eUndoPosition = (EEditorPosition)e.Result;
				// In case the editor position refers to a POU cell, we need to set the focus in the POU grid.
				if ((eUndoPosition & EEditorPosition.PositionMask) == EEditorPosition.POUs)
				{
					// For POU cells, the row and column indexes are packed into the position
					// value; they are masked out and shifted by the offsets in
					// EditorPositionBitshiftConstants.
					int rowIndex = (int)(((long)eUndoPosition & 0xFFFF000000L) >> EditorPositionBitshiftConstants.iRowIndexMaskOffset);
					int colIndex = (int)(((long)eUndoPosition & 0xFF000000000000L) >> EditorPositionBitshiftConstants.iColIndexMaskOffset);
					_taskConfigModelListener.FocusCell(rowIndex, colIndex);
				}
				else
				{
					_taskConfigModelListener.SetFocus(eUndoPosition);
				}
			}
		}

		/// <summary>
		/// Stores the target info and configuration object that ShowTask, the checks and the type
		/// lists depend on, then pushes every constraint to the view.
		/// </summary>
		public void ApplyTaskConfigurationConstraints(ITargetTaskInfo10 targetTaskInfo, ITaskConfigObject7 tco)
		{
			_targetTaskInfo = targetTaskInfo;
			_tco = tco;

			_taskConfigModelListener.SetPriorityRange(targetTaskInfo.MinTaskPriority, targetTaskInfo.MaxTaskPriority);

			DetermineAvailableTaskTypes();

			DetermineAvailableParentTasks();

			_taskConfigModelListener.SetExternalEvents(DetermineAvailableExternalEvents());
			_taskConfigModelListener.SetTaskGroups(tco.GetTaskGroups());
			_taskConfigModelListener.SetVisible(EEditorPosition.TaskGroup, tco.UseTaskGroups);

			DetermineCycleTimeConstaints();
			uint nTime = 0;
			// The system tick is parsed into microseconds only when the target supplies one;
			// otherwise 0 is passed to the view.
			ITaskChecker3 checker = tco.Checker as ITaskChecker3;
			string sTime = targetTaskInfo.SystemTick;
			if (!string.IsNullOrEmpty(sTime))
				checker.ScanDurationUs(sTime, out nTime);
			_taskConfigModelListener.SetSystemTickMicroseconds(nTime);

			// The watchdog time range always starts at 0; the upper limit and the extended and
			// microsecond options come from the target.
			_taskConfigModelListener.ApplyWatchDogConstraints(
				0,
				_targetTaskInfo.WatchDogTimeMax,
				targetTaskInfo.SupportExtendedWatchdog,
				targetTaskInfo.SupportMicroseconds);
		}

		/// <summary>
		/// Displays the read-only task; nothing is shown when it is not an ITaskObject5.
		/// </summary>
		public void ShowTask()
		{
			ITaskObject5 task = this.GetTaskToRead() as ITaskObject5;
			ShowTask(task);
		}

		/// <summary>
		/// Fills every view field from the task, including the fields that belong to its kind. It
		/// then runs all checks against the read-only object, so no priority description is shown,
		/// and finally refills the POU table.
		/// </summary>
		private void ShowTask(ITaskObject5 task)
		{
			if (task == null)
				return;
			_taskConfigModelListener.ShowPriority(task.Priority);
			_taskConfigModelListener.ShowTaskType(task.KindOf, this._targetTaskInfo.bExternalEventCycleTime);
			switch (task.KindOf)
			{
				case KindOfTask.Cyclic:
					// Only cyclic tasks convert an IEC time literal into a plain number for
					// display.
					ShowCyclicTaskIntervalAndUnit(task, true);
					break;
				case KindOfTask.Event:
				case KindOfTask.Status:
					_taskConfigModelListener.ShowEvent(task.Event);
					break;
				case KindOfTask.External:
					_taskConfigModelListener.ShowExternalEvent(task.ExternalEvent);
					// External tasks show their interval unconverted, and only when the target
					// supports a cycle time for external events.
					if (this._targetTaskInfo != null && this._targetTaskInfo.bExternalEventCycleTime)
					{
						_taskConfigModelListener.ShowCyclicTaskInterval(task.Interval, task.IntervalUnit, task.IntervalUnit == "µs");
					}
					break;
				case KindOfTask.Application:
					_taskConfigModelListener.ShowParentApplicationTask((task as ITaskObject4).ParentSynchronTask);
					break;
			}

			_taskConfigModelListener.SetEnabled(EEditorPosition.Watchdog, task.Watchdog.Enabled);
			_taskConfigModelListener.ShowWatchdogConfiguration(task.Watchdog.Time, task.Watchdog.TimeUnit, task.Watchdog.Sensitivity, task.Watchdog.TimeUnit == "µs");

			CheckEvent(false);
			CheckPriority(false);
			CheckWatchdogSensitivity(false);
			CheckTaskGroup();
			_taskConfigModelListener.ShowTaskGroup(task.TaskGroup);

			ITaskObject2 task2 = task as ITaskObject2;
			// Implicit tasks cannot be edited, so the whole task configuration area is disabled.
			if (task2 != null && task2.Implicit)
				_taskConfigModelListener.SetEnabled(EEditorPosition.TaskConfiguration, false);

			ShowPOUs(task);
		}

		/// <summary>
		/// Captures the POU object before removing it, so that undo can insert the same object
		/// again at the same index through InsertPOU. Negative indexes are ignored.
		/// </summary>
		public void RemovePOU(int iWhichPOU)
		{
			ITaskObject task = _editor.GetTaskToRead();
			if (task != null && 0 <= iWhichPOU)
			{
				IPouObject removedPou = task.POUs[iWhichPOU];
				IUndoableAction undoableAction = new RemovePOUAction(iWhichPOU, removedPou, this);
				ExecuteUndoableAction(undoableAction);
			}
		}

		/// <summary>
		/// The target index is one further down; the bounds are not checked here, and
		/// POUSelectionChanged only enables this button when a next row exists.
		/// </summary>
		public void MovePOUDown(int iWhichPOU)
		{
			IUndoableAction undoableAction = new MovePOUAction(iWhichPOU, iWhichPOU + 1, this);
			ExecuteUndoableAction(undoableAction);
		}

		/// <summary>
		/// The target index is one further up; POUSelectionChanged only enables this button when
		/// the selection is not the first row.
		/// </summary>
		public void MovePOUUp(int iWhichPOU)
		{
			IUndoableAction undoableAction = new MovePOUAction(iWhichPOU, iWhichPOU - 1, this);
			ExecuteUndoableAction(undoableAction);
		}

		/// <summary>
		/// Remembers the selection for InputAssistantCompleted and updates the buttons. With 3
		/// POUs, index 0 enables Down but not Up, and index 2 enables Up but not Down. A negative
		/// index disables everything except Add.
		/// </summary>
		public void POUSelectionChanged(int iWhichPOU, String stPOUName)
		{
			bool bRemovePOU = false;
			bool bChangePOU = false;
			bool bOpenPOU = false;
			bool bMoveUp = false;
			bool bMoveDown = false;
			this._iSelectedPOU = iWhichPOU;
			if (0 <= iWhichPOU)
			{
				bRemovePOU = true;
				bChangePOU = true;
				bOpenPOU = true;
				ITaskObject task = _editor.GetTaskToRead();
				if (task != null)
				{
					int iCount = task.POUs.Count;
					bMoveUp = (0 < iWhichPOU);
					bMoveDown = (iWhichPOU < iCount - 1);
					// Open stays enabled only when the name resolves to an object stub; if the
					// task cannot be read, Remove, Change and Open stay enabled without that
					// lookup.
					IMetaObjectStub metaObject = FindMetaObjectStub(stPOUName);
					bOpenPOU = (metaObject != null);
				}
			}
			_taskConfigModelListener.SetEnabled(EEditorPosition.RemovePOUCall, bRemovePOU);
			_taskConfigModelListener.SetEnabled(EEditorPosition.ChangePOUCall, bChangePOU);
			_taskConfigModelListener.SetEnabled(EEditorPosition.OpenPOU, bOpenPOU);
			_taskConfigModelListener.SetEnabled(EEditorPosition.MovePOUCallUp, bMoveUp);
			_taskConfigModelListener.SetEnabled(EEditorPosition.MovePOUCallDown, bMoveDown);
			_taskConfigModelListener.SetEnabled(EEditorPosition.AddPOUCall, true);
		}

		/// <summary>
		/// Opens the default editor view for the POU found by name. The index is only checked to be
		/// non-negative, and a name that cannot be resolved does nothing.
		/// </summary>
		public void OpenPOU(int iWhichPOU, String stPOUName)
		{
			ITaskObject task = _editor.GetTaskToRead();
			if (task != null && 0 <= iWhichPOU)
			{
				IMetaObjectStub metaObject = this.FindMetaObjectStub(stPOUName);
				if (metaObject != null)
				{
					var pouType = metaObject.ObjectType;
					var pouEmbedded = metaObject.EmbeddedObjectTypes;
					var defaultEditor = APEnvironment.Engine.Frame.ViewFactoryManager.GetDefaultEditorViewFactory(pouType, pouEmbedded);
					APEnvironment.Engine.Frame.OpenEditorView(metaObject, defaultEditor, null);
				}
			}
		}

		/// <summary>
		/// Lets the user pick a replacement program in the input assistant. A null result means
		/// cancel; unlike AddPOUCall, an empty string is still passed on as the new name.
		/// </summary>
		public void ChangePOUCall(IWin32Window owner, int iWhichPOU)
		{
			ITaskObject task = _editor.GetTaskToRead();
			if (task != null && 0 <= iWhichPOU)
			{
				IInputAssistantService serv = APEnvironment.CreateInputAssistantService();
				Debug.Assert(serv != null);
				String stSelectedValue = serv.Invoke(
					InputAssistantCategories,
					null, // formatRaw
					null, // formatHex
					null, // formatIEC
					null, // formatUserDefined
					null, // formatter
					task.MetaObject.ProjectHandle,
					task.MetaObject.ObjectGuid,
					owner);

				if (stSelectedValue != null)
				{
					string stChangedPou = task.POUs[iWhichPOU].Name;
					IUndoableAction undoableAction = new ChangePOUAction(iWhichPOU, stChangedPou, stSelectedValue, this);
					ExecuteUndoableAction(undoableAction);
				}
			}
		}

		/// <summary>
		/// Appends the chosen program at the end (index equals the current count). Null or empty
		/// results are ignored.
		/// </summary>
		public void AddPOUCall(IWin32Window owner)
		{
			ITaskObject task = _editor.GetTaskToRead();
			if (task != null)
			{
				IInputAssistantService serv = APEnvironment.CreateInputAssistantService();
				Debug.Assert(serv != null);
				String stResult = serv.Invoke(
					InputAssistantCategories,
					null, // formatRaw
					null, // formatHex
					null, // formatIEC
					null, // formatUserDefined
					null, // formatter
					task.MetaObject.ProjectHandle,
					task.MetaObject.ObjectGuid,
					owner);

				if (!string.IsNullOrEmpty(stResult))
				{
					IUndoableAction undoableAction = new AddPOUAction(task.POUs.Count, stResult, this);
					ExecuteUndoableAction(undoableAction);
				}
			}
		}

		/// <summary>
		/// Reports Copy when the drag comes from the primary project in this process and at least
		/// one dragged object passes IsValidPOUForTask; otherwise None. Missing drag data also
		/// gives None.
		/// </summary>
		public DragDropEffects GetDragDropEffects(IDataObject dataObject)
		{
			DragDropEffects dde = DragDropEffects.None;

			INavigatorDragData data = LoadNavigatorDragData(dataObject);
			if (data != null)
			{
				// drag&drop is only allowed from the primary project within the same Windows process
				if (data.SourceProjectHandle == APEnvironment.Engine.Projects.PrimaryProject.Handle
					&& data.SourceProcessHandle == Process.GetCurrentProcess().Id)
				{
					// check all objects
					bool bValidObjects = false;
					// The loop stops at the first valid object; one valid object is enough to
					// allow the drop.
					foreach (Guid objGuid in data.ObjectGuids)
					{
						IMetaObjectStub meta = APEnvironment.ObjectMgr.GetMetaObjectStub(data.SourceProjectHandle, objGuid);
						//only pou containers containing only pous can be dropped in the task editor
						if (IsValidPOUForTask(meta.ProjectHandle, meta.ObjectGuid))
						{
							bValidObjects = true;
							break;
						}
					}
					dde = bValidObjects ? DragDropEffects.Copy : DragDropEffects.None;
				}
				else
				{
					dde = DragDropEffects.None;
				}
			}
			return dde;
		}


		/// <summary>
		/// Adds every valid dropped program in a single undoable action. Drops from another project
		/// or process beep and return false; a drop without navigator data returns true without
		/// doing anything.
		/// </summary>
		public bool DragDrop(IDataObject dataObject)
		{
			bool bSucceeded = true;
			INavigatorDragData data = LoadNavigatorDragData(dataObject);
			if (data != null)
			{
				// drag&drop is only allowed from the primary project within the same Windows process
				if (data.SourceProjectHandle == APEnvironment.Engine.Projects.PrimaryProject.Handle
					&& data.SourceProcessHandle == Process.GetCurrentProcess().Id)
				{
					try
					{
						_taskConfigModelListener.SetCursor(Cursors.WaitCursor);
						// # add allowed pous to the POU table
						IMetaObjectStub meta;
						// Valid POUs receive consecutive indexes from the current count: with 2
						// existing calls and three dropped objects of which the second is invalid,
						// they get indexes 2 and 3.
						int iStart = GetTaskToRead().POUs.Count;
						List<PouToAdd> lstPous = new List<PouToAdd>();
						foreach (Guid objGuid in data.ObjectGuids)
						{
							meta = APEnvironment.ObjectMgr.GetMetaObjectStub(data.SourceProjectHandle, objGuid);
							if (IsValidPOUForTask(meta.ProjectHandle, meta.ObjectGuid))
							{
								PouToAdd pouToAdd = new PouToAdd(iStart, meta.Name);
								lstPous.Add(pouToAdd);
								iStart++;
							}
						}
						// The action is created even when no dropped object was valid.
						IUndoableAction undoableAction = new AddPOUsAction(lstPous, this);
						this.ExecuteUndoableAction(undoableAction);
					}
					finally
					{
						// The wait cursor is reset in the finally block so it never stays on after
						// an exception.
						_taskConfigModelListener.SetCursor(Cursors.Default);
					}
				}
				else
				{
					User32.MessageBeep(0);
					bSucceeded = false;
				}
			}

			return bSucceeded;
		}

		/// <summary>
		/// The new priority is compared with the read-only task. If no modifiable task can be
		/// obtained, the view is reset to the stored priority and rechecked. The old value comes
		/// from the modifiable task, and the new value is trimmed.
		/// </summary>
		public void PriorityChanged(String stPriority)
		{
			ITaskObject task = GetTaskToRead();
			if (!task.Priority.Equals(stPriority))
			{
				ITaskObject taskToChange = this.GetTaskToModify();
				if (taskToChange == null)
				{
					_taskConfigModelListener.ShowPriority(task.Priority);
					this.CheckPriority(true);
					return;
				}
				IUndoableAction undoableAction = new ChangePriorityAction(taskToChange.Priority, stPriority.Trim(), this);
				ExecuteUndoableAction(undoableAction);
			}
		}

		/// <summary>
		/// Same pattern as PriorityChanged: unchanged input is ignored, and without a modifiable
		/// task the stored sensitivity is shown again and rechecked.
		/// </summary>
		public void WatchdogSensitivityChanged(String stSensitivity)
		{
			ITaskObject task = GetTaskToRead();
			if (!task.Watchdog.Sensitivity.Equals(stSensitivity))
			{
				ITaskObject taskToChange = this.GetTaskToModify();
				if (taskToChange == null)
				{
					_taskConfigModelListener.ShowWatchdogSensitivity(task.Watchdog.Sensitivity);
					this.CheckWatchdogSensitivity(true);
					return;
				}
				IUndoableAction undoableAction = new ChangeWatchdogSensitivityAction(taskToChange.Watchdog.Sensitivity, stSensitivity, this);
				ExecuteUndoableAction(undoableAction);
			}
		}

		/// <summary>
		/// Without a modifiable task, the checkbox and the enabled state of the watchdog fields are
		/// reset to the stored value.
		/// </summary>
		public void EnableWatchdogChanged(bool bEnabled)
		{
			ITaskObject task = GetTaskToRead();
			bool bCurrentEnable = task.Watchdog.Enabled;
			if (bCurrentEnable != bEnabled)
			{
				ITaskObject taskToChange = this.GetTaskToModify();
				if (taskToChange == null)
				{
					bEnabled = bCurrentEnable;
					_taskConfigModelListener.ShowWatchdogEnabled(bEnabled);
					this.CheckWatchdogSensitivity(false);
					_taskConfigModelListener.SetEnabled(EEditorPosition.Watchdog, bEnabled);
					return;
				}
				IUndoableAction undoableAction = new ChangeEnableWatchdogAction(taskToChange.Watchdog.Enabled, bEnabled, this);
				ExecuteUndoableAction(undoableAction);
			}
		}

		/// <summary>
		/// Compares with ordinal string inequality; without a modifiable task the whole task is
		/// redisplayed to undo the combo change in the view.
		/// </summary>
		public void TaskGroupChanged(String stTaskGroup)
		{
			ITaskObject5 taskToRead = GetTaskToRead() as ITaskObject5;
			if (taskToRead.TaskGroup != stTaskGroup)
			{
				ITaskObject5 taskToModify = this.GetTaskToModify() as ITaskObject5;
				if (taskToModify == null)
				{
					this.ShowTask();
					return;
				}
				IUndoableAction undoableAction = new ChangeTaskGroupAction(taskToModify.TaskGroup, stTaskGroup, this);
				ExecuteUndoableAction(undoableAction);
			}
		}



		/// <summary>
		/// The unit is compared first, so when both unit and value differ the focus position is
		/// IntervalUnit, and the action still carries both new values. Returns false only when a
		/// change was made but no modifiable task could be obtained; unchanged input returns true.
		/// </summary>
		public bool IntervalTimeChanged(String stInterval, String stUnit)
		{
			bool bChanged = true;
			ITaskObject task = GetTaskToRead();
			EEditorPosition eActiveItem = EEditorPosition.Undefined;
			if (!task.IntervalUnit.Equals(stUnit))
			{
				eActiveItem = EEditorPosition.IntervalUnit;
			}
			else if (!task.Interval.Equals(stInterval))
			{
				eActiveItem = EEditorPosition.Interval;
			}
			if (eActiveItem != EEditorPosition.Undefined)
			{
				ITaskObject taskToChange = this.GetTaskToModify();
				if (taskToChange == null)
				{
					bChanged = false;
				}
				else
				{
					string stIntervalOld = taskToChange.Interval;
					string stUnitOld = taskToChange.IntervalUnit;
					IUndoableAction undoableAction = new ChangeIntervalAction(stIntervalOld, stUnitOld, stInterval, stUnit, eActiveItem, this);
					ExecuteUndoableAction(undoableAction);
				}
			}
			return bChanged;
		}

		/// <summary>
		/// Same logic as IntervalTimeChanged for the watchdog time: a unit change takes precedence
		/// for the focus position, and the method returns false only when the modifiable task is
		/// missing.
		/// </summary>
		public bool WatchDogTimeChanged(String stInterval, String stUnit)
		{
			bool bChanged = true;
			ITaskObject task = GetTaskToRead();
			EEditorPosition eActiveItem = EEditorPosition.Undefined;
			if (!task.Watchdog.TimeUnit.Equals(stUnit))
			{
				eActiveItem = EEditorPosition.WatchdogTimeUnit;
			}
			else if (!task.Watchdog.Time.Equals(stInterval))
			{
				eActiveItem = EEditorPosition.WatchdogTime;
			}
			if (eActiveItem != EEditorPosition.Undefined)
			{
				ITaskObject taskToChange = this.GetTaskToModify();
				if (taskToChange == null)
				{
					bChanged = false;
				}
				else
				{
					string stIntervalOld = taskToChange.Watchdog.Time;
					string stUnitOld = taskToChange.Watchdog.TimeUnit;
					IUndoableAction undoableAction = new ChangeWatchDogTimeAction(stIntervalOld, stUnitOld, stInterval, stUnit, eActiveItem, this);
					ExecuteUndoableAction(undoableAction);
				}
				
			}
			return bChanged;
		}

		/// <summary>
		/// Without a modifiable task, the stored external event is shown again in the view.
		/// </summary>
		public void ExternalEventChanged(String stExternalEvent)
		{
			ITaskObject task = GetTaskToRead();
			if (!task.ExternalEvent.Equals(stExternalEvent))
			{
				ITaskObject taskToChange = this.GetTaskToModify();
				if (taskToChange == null)
				{
					_taskConfigModelListener.ShowExternalEvent(task.ExternalEvent);
					return;
				}
				IUndoableAction undoableAction = new ChangeExternalEventAction(taskToChange.ExternalEvent, stExternalEvent, this);
				ExecuteUndoableAction(undoableAction);
			}
		}

		/// <summary>
		/// Without a modifiable task, the stored event is shown again and revalidated.
		/// </summary>
		public void EventChanged(String stEvent)
		{
			ITaskObject task = GetTaskToRead();
			if (!task.Event.Equals(stEvent))
			{
				ITaskObject taskToChange = this.GetTaskToModify();
				if (taskToChange == null)
				{
					_taskConfigModelListener.ShowEvent(task.Event);
					CheckEvent(false);
					return;
				}
				IUndoableAction undoableAction = new ChangeEventAction(taskToChange.Event, stEvent, this);
				ExecuteUndoableAction(undoableAction);
			}
		}

		/// <summary>
		/// The editor's per-type task limit is checked before anything else. When the limit is
		/// reached, an error is shown and the task is redisplayed, which reverts the combo.
		/// </summary>
		public void TaskTypeChanged(KindOfTask eKindOfTask)
		{
			ITaskObject task = GetTaskToRead();
			if (eKindOfTask != task.KindOf)
			{
				string msg = string.Empty;
				if (_editor.MaxTasksOfTypeReached(eKindOfTask, out msg))
				{
					APEnvironment.MessageService.Error(msg, "TaskTypeChanged");
					this.ShowTask();
					return;
				}

				ITaskObject taskToChange = this.GetTaskToModify();
				if (taskToChange == null)
				{
					// Without a modifiable task, the stored kind is shown again.
					_taskConfigModelListener.ShowTaskType(task.KindOf, this._targetTaskInfo.bExternalEventCycleTime);
					return;
				}
				IUndoableAction undoableAction = new ChangeTaskTypeAction(taskToChange.KindOf, eKindOfTask, this);
				ExecuteUndoableAction(undoableAction);
			}
		}

		/// <summary>
		/// Only tasks that implement ITaskObject4 have a parent synchron task; for all other tasks
		/// this method does nothing.
		/// </summary>
		public void ParentApplicationTaskChanged(String stParentSynchronTask)
		{
			ITaskObject4 task = GetTaskToRead() as ITaskObject4;
			if (task != null && !task.ParentSynchronTask.Equals(stParentSynchronTask))
			{
				ITaskObject4 taskToChange = this.GetTaskToModify() as ITaskObject4;
				if (taskToChange == null)
				{
					_taskConfigModelListener.ShowParentApplicationTask(task.ParentSynchronTask);
					return;
				}
				IUndoableAction undoableAction = new ChangeParentSynchronTaskAction(taskToChange.ParentSynchronTask, stParentSynchronTask, this);
				ExecuteUndoableAction(undoableAction);
			}
		}

		/// <summary>
		/// Opens the input assistant limited to BOOL and BIT variables, with jump variables
		/// filtered out, and applies the chosen name as the new event.
		/// </summary>
		public void SelectEventVariable(IWin32Window owner)
		{
			ITaskObject task = _editor.GetTaskToRead();
			if (task == null)
			{
				return;
			}
			IInputAssistantService serv = APEnvironment.CreateInputAssistantService();
			Debug.Assert(serv != null);
			IInputAssistantCategory[] cats = new IInputAssistantCategory[1];
			IVariablesInputAssistantCategory catVariables = APEnvironment.CreateVariablesInputAssistantCategory();
			catVariables.Name = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "EventVariableCategory");
			catVariables.typeClasses = s_tcInputAssistantEventTypeClasses;
			catVariables.SetFlag(CategoryFlags.CategoryFlagInsertWithArguments, false);
			catVariables.CallbackVariable = new AcceptVariableEventHandler(OnEventVariableAccept);
			cats[0] = catVariables;

			String stSelectedValue = serv.Invoke(
				cats,
				null, // formatRaw
				null, // formatHex
				null, // formatIEC
				null, // formatUserDefined
				null, // formatter
				task.MetaObject.ProjectHandle,
				task.MetaObject.ObjectGuid,
				owner);
			if (stSelectedValue != null)
			{
				// ShowEvent runs after EventChanged, so the field shows the selected text in every
				// case.
				this.EventChanged(stSelectedValue);
				this._taskConfigModelListener.ShowEvent(stSelectedValue);
			}
		}

		/// <summary>
		/// Renames the POU call at the given index through the same undoable ChangePOUAction used
		/// by the input assistant path.
		/// </summary>
		public void PouNameChanged(String stPouName, int iWhichPou)
		{
			ITaskObject task = GetTaskToRead();
			if (task != null && !task.POUs[iWhichPou].Name.Equals(stPouName))
			{
				String stOldName = task.POUs[iWhichPou].Name;
				IUndoableAction undoableAction = new ChangePOUAction(iWhichPou, stOldName, stPouName, this);
				ExecuteUndoableAction(undoableAction);
			}
		}

		/// <summary>
		/// Changes the comment of a POU call through an undoable action when it differs from the
		/// stored comment.
		/// </summary>
		public void CommentChanged(String stComment, int iWhichPou)
		{
			ITaskObject task = GetTaskToRead();
			if (task != null && !task.POUs[iWhichPou].Comment.Equals(stComment))
			{
				String stOldComment = task.POUs[iWhichPou].Comment;
				IUndoableAction undoableAction = new ChangeCommentAction(iWhichPou, stOldComment, stComment, this);
				ExecuteUndoableAction(undoableAction);
			}
		}

		/// <summary>
		/// Undo and Redo are offered only with an undo manager and while the editor is not logged
		/// in, and then follow CanUndo and CanRedo. Every other command returns false.
		/// </summary>
		public bool CanExecuteStandardCommand(Guid commandGuid)
		{
			if (_undoMgr != null)
			{
				if (_editor != null && !_editor.IsLoggedIn())
				{
					if (Guids.EDIT_UNDO == commandGuid)
					{
						return _undoMgr.CanUndo;
					}
					else if (Guids.EDIT_REDO == commandGuid)
					{
						return _undoMgr.CanRedo;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Runs undo or redo only when a modifiable task can be obtained; other command guids are
		/// ignored.
		/// </summary>
		public void ExecuteStandardCommand(Guid commandGuid)
		{
			if (_undoMgr != null)
			{
				if (Guids.EDIT_UNDO == commandGuid)
				{
					if (GetTaskToModify() != null)
					{
						_undoMgr.Undo();
					}
				}
				else if (Guids.EDIT_REDO == commandGuid)
				{
					if (GetTaskToModify() != null)
					{
						_undoMgr.Redo();
					}
				}
			}
		}

		public IInputAssistantCategory[] GetInputAssistantCategories()
		{
			return TaskConfigController.InputAssistantCategories;
		}

		/// <summary>
		/// Applies the input assistant text to the POU row last reported by POUSelectionChanged,
		/// and only while that index is within the current POU count. A null text is ignored.
		/// </summary>
		public void InputAssistantCompleted(string stText)
		{
			if (stText != null)
			{
				ITaskObject task = _editor.GetTaskToRead();
				if (task != null && 0 <= _iSelectedPOU && _iSelectedPOU < task.POUs.Count)
				{
					String stChangedPou = task.POUs[_iSelectedPOU].Name;
					IUndoableAction undoableAction = new ChangePOUAction(_iSelectedPOU, stChangedPou, stText, this);
					ExecuteUndoableAction(undoableAction);
				}
			}
		}

		#endregion

		#region ITaskConfigUndoRedoPerformer Members

		/// <summary>
		/// Writes the priority to the modifiable task, shows it and checks it with the description
		/// enabled. The returned position lets OnActionUndoneOrRedone restore the focus.
		/// </summary>
		public EEditorPosition PriorityChangedUndoRedo(String stPriority)
		{
			GetTaskToModify().Priority = stPriority;
			_taskConfigModelListener.ShowPriority(stPriority);
			CheckPriority(true);
			return EEditorPosition.Priority;
		}

		public EEditorPosition TaskGroupChangedUndoRedo(String stTaskGroup)
		{
			// Besides the group name, the task takes over the core of that group when the group
			// exists; an unknown group leaves the core unchanged. The whole task is then
			// redisplayed.
			ITaskObject5 task = GetTaskToModify() as ITaskObject5;
			if (task != null)
			{
				task.TaskGroup = stTaskGroup;
				ITaskConfigObject7 tco = _editor.GetTaskConfigObjectToRead() as ITaskConfigObject7;
				ITaskGroup taskGroup = tco.GetTaskGroup(stTaskGroup);
				if (taskGroup != null)
					task.Core = taskGroup.Core;
				ShowTask();
			}
			return EEditorPosition.TaskGroup;
		}

		/// <summary>
		/// Switching to External also makes sure the task refers to an existing external event.
		/// ShowTask runs even without a modifiable task, which shows the stored kind again.
		/// </summary>
		public EEditorPosition TaskTypeChangedUndoRedo(KindOfTask eKindOfTask)
		{
			ITaskObject task = GetTaskToModify();
			if (task != null)
			{
				task.KindOf = eKindOfTask;
				if (KindOfTask.External == eKindOfTask)
				{
					this.SelectExternalEvent(task);
				}
			}
			ShowTask();
			return EEditorPosition.TaskType;
		}

		/// <summary>
		/// Keeps the task's external event when it appears in the combined list; otherwise picks
		/// the first entry. For ["A","B"] with current "C" the result is "A". An empty list leaves
		/// the event unchanged.
		/// </summary>
		private void SelectExternalEvent(ITaskObject task)
		{
			bool externalEventExists = false;
			List<String> extEvs = this.DetermineAvailableExternalEvents();
			if (extEvs != null)
			{
				for (int i = 0; i < extEvs.Count; i++)
				{
					if (extEvs[i].Equals(task.ExternalEvent))
					{
						externalEventExists = true;
						break;
					}
				}
				if (externalEventExists == false && extEvs.Count > 0)
				{
					task.ExternalEvent = extEvs[0];
				}
			}
		}

		/// <summary>
		/// Stores the new interval and unit and shows them without literal conversion.
		/// </summary>
		public void IntervalTimeChangedUndoRedo(String stInterval, String stUnit)
		{
			ITaskObject task = GetTaskToModify();
			if (task != null)
			{
				task.Interval = stInterval;
				task.IntervalUnit = stUnit;
				ShowCyclicTaskIntervalAndUnit(task, false);
			}
		}

		/// <summary>
		/// The event is revalidated even when no modifiable task was available.
		/// </summary>
		public EEditorPosition EventChangedUndoRedo(String stEvent)
		{
			ITaskObject task = GetTaskToModify();
			if (task != null)
			{
				task.Event = stEvent;
				_taskConfigModelListener.ShowEvent(stEvent);
			}
			CheckEvent(true);
			return EEditorPosition.Event;
		}

		public EEditorPosition ExternalEventChangedUndoRedo(String stExternalEvent)
		{
			ITaskObject task = GetTaskToModify();
			if (task != null)
			{
				task.ExternalEvent = stExternalEvent;
				_taskConfigModelListener.ShowExternalEvent(task.ExternalEvent);
			}
			return EEditorPosition.ExternalEvent;
		}

		public EEditorPosition ParentApplicationTaskChangedUndoRedo(String stParentSynchronTask)
		{
			ITaskObject4 task = GetTaskToModify() as ITaskObject4;
			if (task != null)
			{
				task.ParentSynchronTask = stParentSynchronTask;
				_taskConfigModelListener.ShowParentApplicationTask(stParentSynchronTask);
			}
			return EEditorPosition.ParentSynchronTask;
		}

		/// <summary>
		/// Updates the flag, the checkbox and the enabled state of the watchdog fields together,
		/// and revalidates the sensitivity, which is checked only while the watchdog is enabled.
		/// </summary>
		public EEditorPosition EnableWatchdogChangedUndoRedo(bool bEnabled)
		{
			ITaskObject task = GetTaskToModify();
			if (task != null)
			{
				task.Watchdog.Enabled = bEnabled;
				_taskConfigModelListener.ShowWatchdogEnabled(bEnabled);
				this.CheckWatchdogSensitivity(true);
				_taskConfigModelListener.SetEnabled(EEditorPosition.Watchdog, bEnabled);
			}
			return EEditorPosition.Watchdog;
		}

		/// <summary>
		/// Redisplays the complete watchdog configuration so that time, unit and the microsecond
		/// option stay consistent.
		/// </summary>
		public void WatchDogTimeChangedUndoRedo(String stInterval, String stUnit)
		{
			ITaskObject task = GetTaskToModify();
			if (task != null)
			{
				task.Watchdog.Time = stInterval;
				task.Watchdog.TimeUnit = stUnit;
				_taskConfigModelListener.ShowWatchdogConfiguration(task.Watchdog.Time, task.Watchdog.TimeUnit, task.Watchdog.Sensitivity, task.Watchdog.TimeUnit == "µs");
			}
		}

		public EEditorPosition WatchdogSensitivityChangedUndoRedo(String stSensitivity)
		{
			ITaskObject task = GetTaskToModify();
			if (task != null)
			{
				task.Watchdog.Sensitivity = stSensitivity;
				_taskConfigModelListener.ShowWatchdogSensitivity(stSensitivity);
				this.CheckWatchdogSensitivity(true);
			}
			return EEditorPosition.WatchdogSensitivity;
		}

		/// <summary>
		/// Removes the POU at the old index and inserts it at the new one; the new index applies to
		/// the shortened list. [A,B,C] moved from 0 to 1 becomes [B,C] and then [B,A,C]. The moved
		/// row becomes the preferred focus row.
		/// </summary>
		public void MovePOUUndoRedo(int iPositionOld, int iPositionNew)
		{
			ITaskObject task = _editor.GetTaskToModify();
			try
			{
				if (task != null && 0 <= iPositionOld)
				{
					IPouObject removedPou = task.POUs[iPositionOld];
					task.POUs.Remove(removedPou);
					task.POUs.Insert(iPositionNew, removedPou);
					_iLastPreferredRowToSelect = iPositionNew;
					this.ShowPOUs(task);
				}
			}
			finally
			{
				// The object is handed back to the object manager in the finally block, so it is
				// stored even if the list operation throws.
				if (task != null)
				{
					APEnvironment.ObjectMgr.SetObject(task.MetaObject, true, this);
				}
			}
		}

		/// <summary>
		/// Removes the POU call at the index and keeps that index as the preferred focus row for
		/// the refreshed table.
		/// </summary>
		public void RemovePOURedo(int iWhichPOU)
		{
			ITaskObject task = _editor.GetTaskToModify();
			try
			{
				if (task != null && 0 <= iWhichPOU)
				{
					IPouObject removedPou = task.POUs[iWhichPOU];
					task.POUs.Remove(removedPou);
					_iLastPreferredRowToSelect = iWhichPOU;
					this.ShowPOUs(task);
				}
			}
			finally
			{
				if (task != null)
				{
					APEnvironment.ObjectMgr.SetObject(task.MetaObject, true, this);
				}
			}
		}

		/// <summary>
		/// Inserts the given POU object at the index, which is used to restore a removed call; the
		/// row becomes the preferred focus row.
		/// </summary>
		public void InsertPOU(int iWhichPOU, IPouObject removedPou)
		{
			ITaskObject task = _editor.GetTaskToModify();
			try
			{
				if (task != null && 0 <= iWhichPOU)
				{
					task.POUs.Insert(iWhichPOU, removedPou);
					_iLastPreferredRowToSelect = iWhichPOU;
					ShowPOUs(task);
				}
			}
			finally
			{
				if (task != null)
				{
					APEnvironment.ObjectMgr.SetObject(task.MetaObject, true, this);
				}
			}
		}

		/// <summary>
		/// Creates the POU through the task, appends it and prefers the new last row. Returns null
		/// when no modifiable task exists.
		/// </summary>
		public IPouObject AddPOUCallRedo(String stPOUName)
		{
			IPouObject newPou = null;
			ITaskObject task = _editor.GetTaskToModify();
			try
			{
				if (task != null)
				{
					newPou = task.CreatePOU(stPOUName);
					task.POUs.Add(newPou);
					_iLastPreferredRowToSelect = task.POUs.Count - 1;
					ShowPOUs(task);
				}
			}
			finally
			{
				if (task != null)
				{
					APEnvironment.ObjectMgr.SetObject(task.MetaObject, true, this);
				}
			}
			return newPou;
		}

		/// <summary>
		/// Without a modifiable task, the table is refilled from the read-only task, which reverts
		/// the edited cell; in both branches the name column (0) of that row gets the focus.
		/// </summary>
		public void ChangePOUCallUndoRedo(int iWhichPOU, String stPOUName)
		{
			if (0 <= iWhichPOU)
			{
				ITaskObject task = _editor.GetTaskToModify();
				if (task == null)
				{
					task = _editor.GetTaskToRead();
					_iLastPreferredColumnToSelect = 0;
					_iLastPreferredRowToSelect = iWhichPOU;
					this.ShowPOUs(task);
				}
				else
				{
					try
					{
						task.POUs[iWhichPOU].Name = stPOUName;
						_iLastPreferredColumnToSelect = 0;
						_iLastPreferredRowToSelect = iWhichPOU;
						ShowPOUs(task);
					}
					finally
					{
						if (task != null)
						{
							APEnvironment.ObjectMgr.SetObject(task.MetaObject, true, this);
						}
					}
				}
			}
		}

		/// <summary>
		/// Same as ChangePOUCallUndoRedo, but for the comment column (1).
		/// </summary>
		public void CommentChangedUndoRedo(int iWhichPOU, String stComment)
		{
			if (0 <= iWhichPOU)
			{
				ITaskObject task = _editor.GetTaskToModify();
				if (task == null)
				{
					task = _editor.GetTaskToRead();
					_iLastPreferredColumnToSelect = 1;
					_iLastPreferredRowToSelect = iWhichPOU;
					this.ShowPOUs(task);
				}
				else
				{
					try
					{
						task.POUs[iWhichPOU].Comment = stComment;
						_iLastPreferredColumnToSelect = 1;
						_iLastPreferredRowToSelect = iWhichPOU;
						ShowPOUs(task);
					}
					finally
					{
						if (task != null)
						{
							APEnvironment.ObjectMgr.SetObject(task.MetaObject, true, this);
						}
					}
				}
			}
		}

		#endregion
	}
}
