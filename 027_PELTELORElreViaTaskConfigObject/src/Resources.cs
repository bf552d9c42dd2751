namespace PELTELOR.ElreVia.TaskConfigObject
{
	/// <summary>Marker of the localized strings (Resources.resx) of the task configuration object.</summary>
	internal class Resources
	{
	}
}
