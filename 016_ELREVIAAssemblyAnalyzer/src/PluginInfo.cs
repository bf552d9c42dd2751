/*
 * Holds a plug-in's settings. Each property starts unset, meaning null or an empty Guid, until it
 * is assigned.
 */
using System;

namespace ELREVIA.AssemblyAnalyzer
{
	/// <summary>
	/// Plug-in data read from the assembly attributes of a plug-in.
	/// </summary>
	public class PluginInfo
	{
		public Guid Guid { get; set; }

		public string Key { get; set; }

		public string[] KeyFlags { get; set; }

		public string[] LicenseProtection { get; set; }

		public string[] AlternateLicenseProtection { get; set; }

		/// <summary>
		/// Null means no value was assigned.
		/// </summary>
		public int? APLayer { get; set; }

		public string AlternativeLicenseInformationTextName { get; set; }

		public string AlternativeLicenseInformationTextIdenifier { get; set; }

		/// <summary>
		/// An empty or null name gives false, whatever the identifier holds.
		/// </summary>
		public bool HasAlternativeLicenseInformationText => !string.IsNullOrEmpty(AlternativeLicenseInformationTextName);
	}
}
