using System;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ObjectManager
{
	/// <summary>
	/// One record of an AddMultipleObjectsAction; it is also the pasted object of its addition.
	/// </summary>
	internal interface IMultipleAdditionData : IPastedObject3
	{
		ParentInfo GetParentInfo();
		Guid ExpectedGuid { get; }
		new string Name { get; }
		IObject GetObject();
		IObjectProperty[] GetProperties();
		int Index { get; }
		IPastedObject PastedObject { get; }
		void WasAdded(Guid actualGuid);
		void WasMerged(Guid mergeTarget);
		void Loaded();
		void ExceptionDuringAddition(Exception ex);
		void ExceptionDuringEvent(Exception ex);
		void EventsCalled();
	}
}
