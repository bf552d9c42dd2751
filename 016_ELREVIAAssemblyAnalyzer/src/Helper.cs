using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace ELREVIA.AssemblyAnalyzer
{
	/// <summary>
	/// Name and file helpers of the analyzer. Type names inside the analyzer carry their
	/// assembly as a scope prefix, "[.assembly Name] Ns.Type" (or "[.module  Name] Ns.Type");
	/// the old-style name is the reflection form without these prefixes.
	/// </summary>
	internal static class Helper
	{
		private static readonly Regex s_scopePrefix = new Regex(@"\[\.(assembly|module)\s+[^\]]*\]\s*", RegexOptions.Compiled);

		/// <summary>Public key tokens of the framework's own assemblies.</summary>
		private static readonly HashSet<string> s_frameworkKeyTokens = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
		{
			"b77a5c561934e089", "b03f5f7f11d50a3a", "31bf3856ad364e35", "cc7b13ffcd2ddd51", "7cec85d7bea7798e"
		};

		public static string ConvertTypeToOldStyle(string typeName)
		{
			return typeName == null ? null : s_scopePrefix.Replace(typeName, string.Empty);
		}

		public static string ConvertMemberToOldStyle(string member)
		{
			return member == null ? string.Empty : s_scopePrefix.Replace(member, string.Empty);
		}

		/// <summary>True for a name that carries an assembly or module scope, i.e. a type of another assembly.</summary>
		public static bool IsTypeReference(string typeName)
		{
			return !string.IsNullOrEmpty(typeName) && typeName[0] == '[';
		}

		/// <summary>"Ns.List`1[[X]]" gives "Ns.List`1".</summary>
		public static string RemoveGenericArguments(string typeName)
		{
			if (typeName == null)
				return null;
			var index = typeName.IndexOf("[[", StringComparison.Ordinal);
			return index > 0 ? typeName.Substring(0, index) : typeName;
		}

		public static IEnumerable<string> CreateProbingPaths(string baseDir, AssemblyName assemblyName, string[] searchPaths)
		{
			var dirs = new List<string> { baseDir };
			if (searchPaths != null)
				dirs.AddRange(searchPaths.Where(p => !string.IsNullOrEmpty(p)));
			foreach (var dir in dirs)
			{
				yield return Path.Combine(dir, assemblyName.Name + ".dll");
				yield return Path.Combine(dir, assemblyName.Name + ".exe");
			}
		}

		public static string GetAssemblyFullName(MetadataReader metaReader, AssemblyReference assemblyRef)
		{
			var culture = assemblyRef.Culture.IsNil ? null : metaReader.GetString(assemblyRef.Culture);
			var keyOrToken = metaReader.GetBlobBytes(assemblyRef.PublicKeyOrToken);
			if ((assemblyRef.Flags & AssemblyFlags.PublicKey) != 0)
				keyOrToken = GetKeyTokenFromFullKey(keyOrToken);
			return AssemblyInfo.GetAssemblyFullName(metaReader.GetString(assemblyRef.Name), assemblyRef.Version,
				string.IsNullOrEmpty(culture) ? "neutral" : culture, ToHexToken(keyOrToken).ToLowerInvariant());
		}

		public static string GetExceptionText(Exception e)
		{
			return e.ToString();
		}

		/// <summary>The public key token: the last 8 bytes of the key's SHA-1 hash, reversed.</summary>
		public static byte[] GetKeyTokenFromFullKey(byte[] publicKey)
		{
			if (publicKey == null || publicKey.Length == 0)
				return new byte[0];
			using (var sha1 = SHA1.Create())
			{
				var hash = sha1.ComputeHash(publicKey);
				var token = new byte[8];
				for (int i = 0; i < 8; i++)
					token[i] = hash[hash.Length - 1 - i];
				return token;
			}
		}

		/// <summary>Hex text of a token, "null" for none (as in an assembly display name).</summary>
		public static string ToHexToken(byte[] token)
		{
			if (token == null || token.Length == 0)
				return "null";
			var sb = new StringBuilder(token.Length * 2);
			foreach (var b in token)
				sb.Append(b.ToString("x2"));
			return sb.ToString();
		}

		/// <summary>True when the assembly is one of the files the assembly declares as additional files.</summary>
		public static bool IsAdditionalFileReference(AssemblyInfo assemblyInfo, string assemblyName)
		{
			var entries = assemblyInfo.AdditionalFileReferences.Entries;
			if (entries == null || string.IsNullOrEmpty(assemblyName))
				return false;
			foreach (var entry in entries)
			{
				foreach (var file in entry.FileReferences ?? new string[0])
				{
					var fileName = Path.GetFileName(file);
					if (entry.UsePatternMatching)
					{
						var pattern = "^" + Regex.Escape(fileName).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
						if (Regex.IsMatch(assemblyName + ".dll", pattern, RegexOptions.IgnoreCase))
							return true;
					}
					else if (string.Equals(Path.GetFileNameWithoutExtension(fileName), assemblyName, StringComparison.OrdinalIgnoreCase))
					{
						return true;
					}
				}
			}
			return false;
		}

		public static bool IsFrameworkKeyToken(AssemblyName assemblyName)
		{
			return s_frameworkKeyTokens.Contains(ToHexToken(assemblyName.GetPublicKeyToken()));
		}

		/// <summary>Reflection name of a primitive type, e.g. "System.Int32".</summary>
		public static string GetPrimitiveTypeName(PrimitiveTypeCode typeCode)
		{
			return "System." + typeCode;
		}

		/// <summary>"Ns.Type", or "Ns.Outer+Inner" for a nested type.</summary>
		public static string GetTypeDefinitionName(MetadataReader metaReader, TypeDefinitionHandle handle)
		{
			var typeDef = metaReader.GetTypeDefinition(handle);
			var name = metaReader.GetString(typeDef.Name);
			if (typeDef.IsNested)
				return GetTypeDefinitionName(metaReader, typeDef.GetDeclaringType()) + "+" + name;
			return typeDef.Namespace.IsNil ? name : metaReader.GetString(typeDef.Namespace) + "." + name;
		}
	}
}
