using System;
using System.Drawing;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.SecurityManager.UI
{
	/// <summary>
	/// Provides information about the security screen view.
	/// </summary>
	[TypeGuid("{EFAFC78B-53E0-4528-9B19-3838D7D427CC}")]
	public class SecurityViewFactory : IViewFactory
	{
		/// <summary>
		/// This must match the TypeGuid attribute on the class, so change both together.
		/// </summary>
		internal static readonly Guid SECURITY_SCREEN_FACTORY = new Guid("{EFAFC78B-53E0-4528-9B19-3838D7D427CC}");
		internal static readonly Guid SECURITY_SCREEN_CMD = new Guid("{F3812737-3D28-455F-81E0-F85FCD212ABA}");

		#region IViewFactory members

		/// <summary>
		/// Returns the description of the security screen.
		/// </summary>
		/// <value>The description.</value>
		public string Description
		{
			get
			{
				return Resources.SecurityScreenDescription;
			}
		}

		/// <summary>
		/// Gets the large security screen icon.
		/// </summary>
		/// <value>An <see cref="T:System.Drawing.Icon" /> object.</value>
		public Icon LargeIcon
		{
			get
			{
				// The large and small icons are the same icon.
				return UIHelper.ICON_SECURITY_SCREEN;
			}
		}

		/// <summary>
		/// Returns the name of the security screen.
		/// </summary>
		/// <value>name</value>
		public string Name
		{
			get
			{
				return Resources.SecurityScreenName;
			}
		}

		/// <summary>
		/// Gets the small security screen icon.
		/// </summary>
		/// <value>An <see cref="T:System.Drawing.Icon" /> object.</value>
		public Icon SmallIcon
		{
			get
			{
				return UIHelper.ICON_SECURITY_SCREEN;
			}
		}

		/// <summary>
		/// Creates a security screen view object.
		/// </summary>
		/// <returns>An <see cref="T:PELTELOR.ElreVia.Core.Views.IView" /> object.</returns>
		public IView Create()
		{
			// A new view instance is returned on every call, with nothing cached.
			return (new SecurityScreen());
		}

        #endregion
    }
}
