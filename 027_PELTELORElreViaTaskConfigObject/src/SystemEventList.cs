using System.Collections;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.TaskConfigObject
{
	/// <summary>
	/// The system event list of old archives (before ISysEvent); stored for compatibility only.
	/// </summary>
	[TypeGuid("{92534505-F64F-481D-94B3-BF69B7CF465C}")]
	[StorageVersion("3.3.0.0")]
	public class SystemEventList : GenericObject2, ISystemEventList
	{
		[DefaultSerialization("Events")]
		[StorageVersion("3.3.0.0")]
		private ArrayList _alEvents = new ArrayList();
	}
}
