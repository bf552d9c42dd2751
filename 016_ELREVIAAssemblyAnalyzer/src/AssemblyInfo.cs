using System;
using System.Collections.Generic;

namespace ELREVIA.AssemblyAnalyzer
{
	/// <summary>
	/// What the analyzer collected about one assembly. An assembly with a PlugInGuid is a
	/// plug-in; any other one is an interface component when it is weak-named and a GAC
	/// component when it is strong-named.
	/// </summary>
	public class AssemblyInfo
	{
		private readonly List<TypeInfo> _types = new List<TypeInfo>();
		private readonly List<string> _exportedTypes = new List<string>();
		private readonly List<string> _assemblyReferences = new List<string>();
		private readonly List<string> _typeReferences = new List<string>();
		private readonly List<string> _moduleFiles = new List<string>();

		public AssemblyInfo(string location, string name, Version version, string culture, string publicKeyToken, string processorArchitecture, string runtimeVersion)
		{
			Location = location;
			Name = name;
			Version = version;
			Culture = culture;
			PublicKeyToken = publicKeyToken;
			ProcessorArchitecture = processorArchitecture;
			RuntimeVersion = runtimeVersion;
			FullName = GetAssemblyFullName(name, version, culture, publicKeyToken);
		}

		public static string GetAssemblyFullName(string name, Version version, string culture, string publicKeyToken)
		{
			return string.Format("{0}, Version={1}, Culture={2}, PublicKeyToken={3}", name, version, culture, publicKeyToken);
		}

		public string FullName { get; }
		public string Name { get; }
		public string Location { get; }
		public Version Version { get; }
		public string Culture { get; }
		public string PublicKeyToken { get; }
		public string RuntimeVersion { get; }
		public string ProcessorArchitecture { get; }

		public string Title { get; set; }
		public string Description { get; set; }
		public string Company { get; set; }
		public string Product { get; set; }
		public string Copyright { get; set; }
		public string Trademark { get; set; }
		public string LicenseAgreementResourceName { get; set; }

		/// <summary>Set only for an assembly with a PlugInGuid.</summary>
		public PluginInfo PluginInfo { get; set; }

		public bool IsPlugin => PluginInfo != null;

		public bool IsInterface => !IsPlugin && IsWeakNamed;

		public bool IsGAC => !IsPlugin && !IsWeakNamed;

		private bool IsWeakNamed => string.IsNullOrEmpty(PublicKeyToken) || PublicKeyToken.Equals("null", StringComparison.OrdinalIgnoreCase);

		public AdditionalFileReferences AdditionalFileReferences { get; } = new AdditionalFileReferences();

		public IEnumerable<TypeInfo> Types => _types;
		public IEnumerable<string> ExportedTypes => _exportedTypes;
		public IEnumerable<string> AssemblyReferences => _assemblyReferences;
		public IEnumerable<string> TypeReferences => _typeReferences;
		public IEnumerable<string> ModuleFiles => _moduleFiles;

		public void AddAssemblyReferences(string assemblyFullName) => _assemblyReferences.Add(assemblyFullName);
		public void AddTypeReference(string typeFullName) => _typeReferences.Add(typeFullName);
		public void AddExportedType(string typeFullName) => _exportedTypes.Add(typeFullName);
		public void AddModule(string moduleName) => _moduleFiles.Add(moduleName);
		public void AddType(TypeInfo typeInfo) => _types.Add(typeInfo);
	}
}
