namespace PELTELOR.ElreVia.TaskConfigObject.LicensedSoftwareMetrics
{
	/// <summary>The value of the task group assignment metric for the download.</summary>
	internal class TaskGroupAssignmentLicenseCheckableDuringDownloadProvider
	{
		/// <summary>1 when the feature is in use, else 0 (also when unknown).</summary>
		internal static long MapFeatureInUseToSize(bool? featureInUse)
		{
			return featureInUse == true ? 1 : 0;
		}
	}
}
