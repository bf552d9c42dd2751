using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ImplementationObject;
using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.TaskConfigEditor.SystemEvents
{
	/// <summary>
	/// What AddEventAction adds: the event (with its handler name), the language of a new handler
	/// and where it goes; after an undo, the removed handler to put back on redo.
	/// </summary>
	internal sealed class AddEventParams
	{
		internal ISysEvent _syseventNew;
		internal IImplementationObjectFactory _factory;
		internal bool _bAddToApplication;
		internal IObject _deletedObject;

		internal AddEventParams(ISysEvent syseventNew, IImplementationObjectFactory factory, bool bAddToApplication)
		{
			_syseventNew = syseventNew;
			_factory = factory;
			_bAddToApplication = bAddToApplication;
		}
	}
}
