using System;

namespace PELTELOR.ElreVia.ObjectManager
{
	internal enum ObjectAdditionProgressType
	{
		ObjectWasLoaded,
		ObjectWasAdded,
		ObjectWasMerged,
		AllChildrenWereAdded,
		AllEventsAreProcessed,
	}

	/// <summary>
	/// Tells the caller of a multiple addition how one record goes.
	/// </summary>
	internal delegate void ObjectAdditionProgressHandler<TCallerContext>(TCallerContext callerContext, Guid parentGuid, Guid objectGuid, ObjectAdditionProgressType type);
}
