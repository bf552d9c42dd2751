using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.ObjectManager.V3ProjectFormat
{
	/// <summary>
	/// What a reader reports about one loaded object; the plain reader reports nothing.
	/// </summary>
	internal class LoadArchiveReporter : IArchiveReporter
	{
		public IIncompleteDeserializationInfo IncompleteDeserializationInfo { get; set; }
	}
}
