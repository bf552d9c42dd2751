using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.ObjectManager.V3ProjectFormat
{
	/// <summary>
	/// The profile a project was saved with, as stored in the PROFILE7 auxiliary.
	/// </summary>
	[TypeGuid("{C4D2E6F8-1A3B-4C5D-9E7F-0A1B2C3D4E05}")]
	[StorageVersion("3.3.0.0")]
	public class ProfileInformation : GenericObject2
	{
		[DefaultSerialization("ProfileName")]
		[StorageVersion("3.3.0.0")]
		private string _stProfileName = string.Empty;

		public ProfileInformation()
		{
		}

		public ProfileInformation(string stProfileName)
		{
			_stProfileName = stProfileName ?? string.Empty;
		}

		public string ProfileName => _stProfileName;
	}
}
