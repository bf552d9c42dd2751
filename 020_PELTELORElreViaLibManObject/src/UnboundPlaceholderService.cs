namespace PELTELOR.ElreVia.LibManObject
{
	using PELTELOR.ElreVia.Core.Components;

	/// <summary>
	/// Decides on placeholders of applications that are not below a device: they resolve to their
	/// default resolution unless the profile resolves them.
	/// </summary>
	[TypeGuid("{7D6F0C25-3C1B-4F0E-8A8B-5E2F9D0B7C41}")]
	public class UnboundPlaceholderService
	{
		/// <summary>
		/// The resolution of an unbound placeholder, or null.
		/// </summary>
		public string ResolveUnboundPlaceholder(string stPlaceholderName, string stDefaultResolution)
		{
			ILibraryProfileEntry entry = APEnvironment.ManagedLibraryMgr.LibraryProfileMgr.Resolve(stPlaceholderName);
			return entry?.Resolution ?? stDefaultResolution;
		}
	}
}
