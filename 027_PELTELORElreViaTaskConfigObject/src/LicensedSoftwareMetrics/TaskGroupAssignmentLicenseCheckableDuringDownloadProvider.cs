using System;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Online.OnlineManager;

namespace PELTELOR.ElreVia.TaskConfigObject.LicensedSoftwareMetrics
{
	/// <summary>The task group assignment metric of an application for the download, as stored after determining it again.</summary>
	[TypeGuid("{5e2a7c90-3b14-4d68-9f07-c1a8e6d24b53}")]
	public class TaskGroupAssignmentLicenseCheckableDuringDownloadProvider : ILicensedSoftwareMetricCheckableDuringDownloadProvider
	{
		internal const uint PRODUCT_CODE = 8785u;

		public ILicensedSoftwareMetricCheckableDuringDownload GetMetricForApplication(int nProjectHandle, Guid guidApplication)
		{
			TaskGroupAssignmentMetricStorage.Instance.DetermineTaskGroupAssignmentUsageOfApplication(nProjectHandle, guidApplication);
			return TaskGroupAssignmentMetricStorage.Instance.AllApplicationMetrics.First(kvp => kvp.Key == guidApplication).Value;
		}

		/// <summary>1 when the feature is in use, else 0 (also when unknown).</summary>
		internal static long MapFeatureInUseToSize(bool? featureInUse)
		{
			return featureInUse == true ? 1 : 0;
		}
	}
}
