using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ImplementationObject;

namespace PELTELOR.ElreVia.TaskConfigEditor.SystemEvents
{
	/// <summary>
	/// A change of the handler name of an event: old and new name, whether the handler is renamed
	/// or a new one created (language, place), and a removed handler to put back.
	/// </summary>
	internal sealed class ChangeEventFunctionParams
	{
		internal string _stOldName;
		internal string _stNewName;
		internal int _iPosition;
		internal bool _bRenameFunctions;
		internal bool _bCreateNewFunction;
		internal IImplementationObjectFactory _factory;
		internal bool _bAddToApplication;
		internal IObject _deletedObject;

		internal ChangeEventFunctionParams(string stOldName, string stNewName, int iPosition, bool bRenameFunctions, bool bCreateNewFunction, IImplementationObjectFactory factory, bool bAddToApplication)
		{
			_stOldName = stOldName;
			_stNewName = stNewName;
			_iPosition = iPosition;
			_bRenameFunctions = bRenameFunctions;
			_bCreateNewFunction = bCreateNewFunction;
			_factory = factory;
			_bAddToApplication = bAddToApplication;
		}

		internal string OldName { get { return _stOldName; } }

		internal string NewName { get { return _stNewName; } }

		/// <summary>The same change backwards: the new name becomes the old one.</summary>
		internal ChangeEventFunctionParams Reversed()
		{
			ChangeEventFunctionParams reversed = new ChangeEventFunctionParams(_stNewName, _stOldName, _iPosition, _bRenameFunctions, _bCreateNewFunction, _factory, _bAddToApplication);
			reversed._deletedObject = _deletedObject;
			return reversed;
		}
	}
}
