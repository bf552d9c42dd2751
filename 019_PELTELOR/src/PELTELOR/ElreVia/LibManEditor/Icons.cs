/*
 * Loads the editor's icons from the assembly's Icons resources, creating the resource manager on
 * first use.
 */
namespace PELTELOR.ElreVia.LibManEditor
{
	/// <summary>
	/// The icons of the library manager editor (Icons.resx).
	/// </summary>
	internal class Icons
	{
		private static System.Resources.ResourceManager s_resourceManager;

		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				// The resource manager is created on the first read and reused after that.
				if (s_resourceManager == null)
					s_resourceManager = new System.Resources.ResourceManager("PELTELOR.ElreVia.LibManEditor.Icons", typeof(Icons).Assembly);
				return s_resourceManager;
			}
		}

		/// <summary>
		/// Each read fetches the resource again and casts it to Icon.
		/// </summary>
		internal static System.Drawing.Icon VarParameter => (System.Drawing.Icon)ResourceManager.GetObject("VarParameter");
	}
}
