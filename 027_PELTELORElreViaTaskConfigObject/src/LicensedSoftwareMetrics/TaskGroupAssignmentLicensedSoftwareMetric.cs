using System.Drawing;
using PELTELOR.ElreVia.LicenseManagement;

namespace PELTELOR.ElreVia.TaskConfigObject.LicensedSoftwareMetrics
{
	/// <summary>
	/// The task group assignment metric of one application: in use when its task groups run on
	/// more than one core.
	/// </summary>
	public class TaskGroupAssignmentLicensedSoftwareMetric : ILicensedSoftwareMetric, ILicensedFeature
	{
		public string Description { get; set; }

		public bool? FeatureInUse { get; set; }

		public ulong Size
		{
			get { return (ulong)TaskGroupAssignmentLicenseCheckableDuringDownloadProvider.MapFeatureInUseToSize(FeatureInUse); }
		}

		public Icon Icon
		{
			get { return null; }
		}

		public string Unit
		{
			get { return string.Empty; }
		}

		public int SortOrder
		{
			get { return 0; }
		}
	}
}
