using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.TaskConfigEditor.SystemEvents
{
	/// <summary>
	/// What RemoveEventAction removes: the event, whether its handler goes too (kept in
	/// _deletedObject for undo) and the row it had.
	/// </summary>
	internal sealed class RemoveEventParams
	{
		internal ISysEvent _syseventAlreadyExisting;
		internal bool _bDeleteEventHandlerFunction;
		internal IObject _deletedObject;
		internal bool _bBelongsToApplication;
		internal int _iPosition = -1;

		internal RemoveEventParams(ISysEvent syseventAlreadyExisting, bool bDeleteEventHandlerFunction, IObject deletedObject, bool bBelongsToApplication)
		{
			_syseventAlreadyExisting = syseventAlreadyExisting;
			_bDeleteEventHandlerFunction = bDeleteEventHandlerFunction;
			_deletedObject = deletedObject;
			_bBelongsToApplication = bBelongsToApplication;
		}
	}
}
