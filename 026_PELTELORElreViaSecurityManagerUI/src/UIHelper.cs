using System.Drawing;

namespace PELTELOR.ElreVia.SecurityManager.UI
{
	internal static class UIHelper
	{
		/// <summary>
		/// The icon of the security screen (view and menu).
		/// </summary>
		internal static readonly Icon ICON_SECURITY_SCREEN = Resources.SecurityScreen;
	}
}
