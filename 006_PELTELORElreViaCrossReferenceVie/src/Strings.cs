/*
 * Lazy access to the assembly's Strings resources. CrossReferences looks up its key in Culture,
 * and a null Culture means the current UI culture.
 */
using System.Globalization;
using System.Resources;

namespace PELTELOR.ElreVia.CrossReferenceView
{
	/// <summary>
	/// The localized strings (Strings.resx) of the cross reference view.
	/// </summary>
	internal class Strings
	{
		private static ResourceManager s_resourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				// Created on the first read, then reused.
				if (s_resourceManager == null)
					s_resourceManager = new ResourceManager("PELTELOR.ElreVia.CrossReferenceView.Strings", typeof(Strings).Assembly);
				return s_resourceManager;
			}
		}

		internal static CultureInfo Culture { get; set; }

		internal static string CrossReferences
		{
			get { return ResourceManager.GetString("CrossReferences", Culture); }
		}
	}
}
