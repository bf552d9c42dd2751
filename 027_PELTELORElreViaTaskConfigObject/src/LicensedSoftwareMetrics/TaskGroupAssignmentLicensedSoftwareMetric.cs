using System.Drawing;
using PELTELOR.ElreVia.Core.Online.OnlineManager;
using PELTELOR.ElreVia.LicenseManagement;

namespace PELTELOR.ElreVia.TaskConfigObject.LicensedSoftwareMetrics
{
	/// <summary>
	/// The task group assignment metric of one application: in use when its task groups run on
	/// more than one core. The download reports it as its value.
	/// </summary>
	public class TaskGroupAssignmentLicensedSoftwareMetric : ILicensedSoftwareMetric, ILicensedFeature, ILicensedSoftwareMetricCheckableDuringDownload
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

		public uint ProductCode
		{
			get { return TaskGroupAssignmentLicenseCheckableDuringDownloadProvider.PRODUCT_CODE; }
		}

		public long Value
		{
			get { return TaskGroupAssignmentLicenseCheckableDuringDownloadProvider.MapFeatureInUseToSize(FeatureInUse); }
		}

		public uint ConversionFactor
		{
			get { return 1; }
		}
	}
}
