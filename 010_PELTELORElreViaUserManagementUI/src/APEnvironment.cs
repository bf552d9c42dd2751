using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.UserManagement;

namespace PELTELOR.ElreVia.UserManagementUI
{
	/// <summary>
	/// The host services of the user management UI, injected once on first use.
	/// </summary>
	internal static class APEnvironment
	{
		private static readonly Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());

		public static IEngine Engine => s_bag.Value.EngineProvider.Value;

		public static IMessageServiceWithKeys MessageService => s_bag.Value.MessageServiceProvider.Value;

		/// <summary>
		/// The password manager, or null when the IDE has none.
		/// </summary>
		public static IPasswordManager PasswordMgrOrNull => s_bag.Value.PasswordManagerProvider.Value;
	}
}
