using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;

namespace PELTELOR.ElreVia.ObjectManager.V3ProjectFormat
{
	/// <summary>
	/// Converts between the stored profile information and the component manager's one.
	/// </summary>
	internal static class ProfileInformationExtensions
	{
		/// <summary>
		/// The profile of that name: the current one when the names match, else a profile that
		/// knows only its name.
		/// </summary>
		public static IProfileInformation ToCompMgr(ProfileInformation info)
		{
			if (info == null)
				return null;
			Profile profile = info.ProfileName == APEnvironment.ProfileName ? APEnvironment.Profile : new Profile(info.ProfileName);
			return new CmpMgrProfileInformation(info.ProfileName, profile);
		}

		public static ProfileInformation ToObjMgr(IProfileInformation info)
			=> new ProfileInformation(info?.ProfileName ?? APEnvironment.ProfileName);
	}
}
