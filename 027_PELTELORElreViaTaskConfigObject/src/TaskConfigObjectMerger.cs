using System;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.TaskConfigObject
{
	/// <summary>
	/// Merges a pasted task configuration into an existing one: its external events are added;
	/// the tasks come as sub-objects of their own.
	/// </summary>
	internal class TaskConfigObjectMerger : IObjectMerger
	{
		public void Merge(IObject sourceObject, int nTargetProjectHandle, Guid targetObjectGuid)
		{
			ITaskConfigObject2 source = sourceObject as ITaskConfigObject2;
			if (source == null || source.ExternalEvents == null || source.ExternalEvents.Count == 0)
				return;
			IMetaObject mo = APEnvironment.ObjectMgr.GetObjectToModify(nTargetProjectHandle, targetObjectGuid);
			ITaskConfigObject2 target = mo.Object as ITaskConfigObject2;
			foreach (string stEvent in source.ExternalEvents)
				target.AddExternalEvent(stEvent);
			APEnvironment.ObjectMgr.SetObject(mo, true, null);
		}
	}
}
