using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.TransitionObject
{
	/// <summary>
	/// Property of a transition's meta object: whether the transition is monitored, and then by a
	/// call of its method or through its variable. Meta objects find properties by their TypeGuid,
	/// which <see cref="Guid"/> repeats.
	/// </summary>
	[TypeGuid("{75BDE079-94D0-420A-9708-B55B972877B0}")]
	[StorageVersion("3.5.11.10")]
	public class TransitionMonitoringProperty : GenericObject2, IObjectProperty
	{
		public static readonly System.Guid Guid = new System.Guid("{75BDE079-94D0-420A-9708-B55B972877B0}");

		public TransitionMonitoringProperty()
		{
		}

		[DefaultSerialization("EnableMonitoring")]
		[StorageVersion("3.5.11.10")]
		public bool EnableMonitoring { get; set; }

		[DefaultSerialization("MonitoringByCall")]
		[StorageVersion("3.5.11.10")]
		public bool MonitoringByCall { get; set; }
	}
}
