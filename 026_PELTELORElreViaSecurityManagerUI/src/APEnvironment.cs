using System;
using ELREVIA.SecurityWin;
using PELTELOR.ElreVia.Core;

namespace PELTELOR.ElreVia.SecurityManager.UI
{
	/// <summary>
	/// The host services of the security manager UI, injected once on first use.
	/// </summary>
	internal static class APEnvironment
	{
		private static readonly Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());

		public static IMessageServiceWithKeys MessageService => s_bag.Value.MessageServiceProvider.Value;

		/// <summary>
		/// Makes the password-strength control of the password boxes, or null when the IDE has none.
		/// </summary>
		public static IPasswordPolicyUIControlFactory PasswordPolicyUIControlFactory => s_bag.Value.PasswordPolicyUIControlFactoryProvider.Value;
	}
}
