namespace PELTELOR.ElreVia.LibManObject
{
	using System.Collections.Generic;
	using Newtonsoft.Json;

	/// <summary>
	/// The manifest.json of a generated library documentation.
	/// </summary>
	internal class LibDocManifest
	{
		[JsonProperty("header")]
		public Dictionary<string, string> Header { get; set; } = new Dictionary<string, string>();

		[JsonProperty("library")]
		public Dictionary<string, string> Library { get; set; } = new Dictionary<string, string>();

		[JsonProperty("inventory")]
		public LibDocInventory Inventory { get; set; } = new LibDocInventory();

		[JsonProperty("mapping")]
		public Dictionary<string, string> Mapping { get; set; } = new Dictionary<string, string>();

		[JsonProperty("extensions")]
		public Dictionary<string, LibDocExtension> Extensions { get; set; }
	}

	/// <summary>
	/// The inventory of a library documentation: a page per label (object path).
	/// </summary>
	internal class LibDocInventory
	{
		[JsonProperty("label")]
		public Dictionary<string, Dictionary<string, string>> Label { get; set; } = new Dictionary<string, Dictionary<string, string>>();
	}

	/// <summary>
	/// An extension of a library documentation.
	/// </summary>
	internal class LibDocExtension : ILibDocExtension
	{
		[JsonProperty("location")]
		public string Location { get; set; }
	}
}
