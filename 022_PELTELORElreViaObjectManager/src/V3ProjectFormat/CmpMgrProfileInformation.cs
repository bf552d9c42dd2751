using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;

namespace PELTELOR.ElreVia.ObjectManager.V3ProjectFormat
{
	/// <summary>
	/// A profile and its name as the component manager knows them.
	/// </summary>
	internal class CmpMgrProfileInformation : IProfileInformation
	{
		public CmpMgrProfileInformation(string stProfileName, Profile profile)
		{
			ProfileName = stProfileName;
			Profile = profile;
		}

		public CmpMgrProfileInformation(Profile profile, string stProfileName)
			: this(stProfileName, profile)
		{
		}

		public string ProfileName { get; }

		public Profile Profile { get; }
	}
}
