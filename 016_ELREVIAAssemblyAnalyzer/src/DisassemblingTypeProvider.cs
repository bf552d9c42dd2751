/*
 * Turns decoded signatures into type names in one of two forms, chosen by
 * BuildAssemblyQualifiedName. Leaf types come from GetPrimitiveType, GetTypeFromDefinition and
 * GetTypeFromReference. Arrays, pointers, by-refs and generic instantiations wrap those results.
 * In qualified mode each wrapper puts its suffix or argument list before the ", Assembly" part, so
 * the assembly suffix stays last. Both flags should be set before decoding starts, because every
 * method reads them.
 */
using System.Collections.Immutable;
using System.Linq;
using System.Reflection.Metadata;

namespace ELREVIA.AssemblyAnalyzer
{
	/// <summary>
	/// Turns signatures into type names. By default a type of another assembly is written with
	/// its scope, "[.assembly Name] Ns.Type", and generic arguments in reflection form,
	/// "Ns.List`1[[Arg]]". With BuildAssemblyQualifiedName the names are assembly-qualified
	/// reflection names, "Ns.List`1[[Arg, ArgAssembly]], ListAssembly"; generic arguments that
	/// are template parameters (HasGenericTemplateParameters) stay unqualified.
	/// </summary>
	internal sealed class DisassemblingTypeProvider : ISignatureTypeProvider<string, DisassemblingGenericContext>
	{
		/// <summary>
		/// Appended to each primitive name in qualified mode, so "System.Int32" gets an assembly
		/// part like any other type.
		/// </summary>
		private const string MscorlibFullName = "mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";

		public bool BuildAssemblyQualifiedName { get; set; }

		public bool HasGenericTemplateParameters { get; set; }

		public string GetPrimitiveType(PrimitiveTypeCode typeCode)
		{
			var name = Helper.GetPrimitiveTypeName(typeCode);
			return BuildAssemblyQualifiedName ? name + ", " + MscorlibFullName : name;
		}

		public string GetTypeFromDefinition(MetadataReader reader, TypeDefinitionHandle handle, byte rawTypeKind)
		{
			var name = Helper.GetTypeDefinitionName(reader, handle);
			// In unqualified mode, or when the reader has no assembly manifest, the definition
			// name is returned as it stands.
			if (!BuildAssemblyQualifiedName || !reader.IsAssembly)
				return name;
			var asmDef = reader.GetAssemblyDefinition();
			var culture = asmDef.Culture.IsNil ? null : reader.GetString(asmDef.Culture);
			// The stored public key is hashed to its token, and an empty key becomes "null".
			var token = Helper.ToHexToken(Helper.GetKeyTokenFromFullKey(reader.GetBlobBytes(asmDef.PublicKey))).ToLowerInvariant();
			// A nil or empty culture is written as "neutral", in display-name form.
			return name + ", " + AssemblyInfo.GetAssemblyFullName(reader.GetString(asmDef.Name), asmDef.Version, string.IsNullOrEmpty(culture) ? "neutral" : culture, token);
		}

		public string GetTypeFromReference(MetadataReader reader, TypeReferenceHandle handle, byte rawTypeKind)
		{
			var typeRef = reader.GetTypeReference(handle);
			var name = reader.GetString(typeRef.Name);
			if (!typeRef.Namespace.IsNil)
				name = reader.GetString(typeRef.Namespace) + "." + name;
			var scope = typeRef.ResolutionScope;
			if (scope.IsNil)
				return name;
			switch (scope.Kind)
			{
				case HandleKind.TypeReference:
					// Nested type: the declaring type carries the scope.
					var outer = GetTypeFromReference(reader, (TypeReferenceHandle)scope, rawTypeKind);
					if (BuildAssemblyQualifiedName)
					{
						var comma = outer.IndexOf(',');
						// The nested name goes in before the outer type's assembly part:
						// "Ns.Outer, Lib, …" gives "Ns.Outer+Inner, Lib, …".
						return comma < 0 ? outer + "+" + name : outer.Substring(0, comma) + "+" + name + outer.Substring(comma);
					}
					return outer + "+" + name;
				case HandleKind.AssemblyReference:
					var asmRef = reader.GetAssemblyReference((AssemblyReferenceHandle)scope);
					if (BuildAssemblyQualifiedName)
						return name + ", " + Helper.GetAssemblyFullName(reader, asmRef);
					// In unqualified mode the assembly is a scope prefix, for example "[.assembly
					// Lib] Ns.Type".
					return "[.assembly " + reader.GetString(asmRef.Name) + "] " + name;
				case HandleKind.ModuleReference:
					var modRef = reader.GetModuleReference((ModuleReferenceHandle)scope);
					return "[.module  " + reader.GetString(modRef.Name) + "] " + name;
				default:
					return name;
			}
		}

		public string GetTypeFromSpecification(MetadataReader reader, DisassemblingGenericContext genericContext, TypeSpecificationHandle handle, byte rawTypeKind)
		{
			return reader.GetTypeSpecification(handle).DecodeSignature(this, genericContext);
		}

		public string GetGenericInstantiation(string genericType, ImmutableArray<string> typeArguments)
		{
			// When template parameters are in play, their arguments are left unqualified.
			var qualifyArguments = BuildAssemblyQualifiedName && !HasGenericTemplateParameters;
			// Each argument goes in its own brackets. Unqualified, "System.Int32, mscorlib, …"
			// becomes "[[System.Int32]]".
			var arguments = "[" + string.Join(",", typeArguments.Select(a => "[" + (qualifyArguments ? a : StripAssembly(a)) + "]")) + "]";
			if (!BuildAssemblyQualifiedName)
				return genericType + arguments;
			var comma = genericType.IndexOf(',');
			// The argument list goes before the assembly part: "Ns.List`1, Lib" gives
			// "Ns.List`1[[System.Int32]], Lib".
			return comma < 0 ? genericType + arguments : genericType.Substring(0, comma) + arguments + genericType.Substring(comma);
		}

		public string GetGenericTypeParameter(DisassemblingGenericContext genericContext, int index)
		{
			// With no context, or an index past the known names, the result is IL-style positional
			// text, such as "!0".
			return genericContext != null && index < genericContext.TypeParameters.Length ? genericContext.TypeParameters[index] : "!" + index;
		}

		public string GetGenericMethodParameter(DisassemblingGenericContext genericContext, int index)
		{
			return genericContext != null && index < genericContext.MethodParameters.Length ? genericContext.MethodParameters[index] : "!!" + index;
		}

		public string GetSZArrayType(string elementType) => Decorate(elementType, "[]");

		/// <summary>
		/// A rank-2 array gets "[,]", which is Rank minus 1 commas.
		/// </summary>
		public string GetArrayType(string elementType, ArrayShape shape) => Decorate(elementType, "[" + new string(',', shape.Rank - 1) + "]");

		public string GetByReferenceType(string elementType) => Decorate(elementType, "&");

		public string GetPointerType(string elementType) => Decorate(elementType, "*");

		public string GetPinnedType(string elementType) => elementType;

		/// <summary>
		/// Pinning and custom modifiers are dropped, and only the underlying type is named.
		/// </summary>
		public string GetModifiedType(string modifier, string unmodifiedType, bool isRequired) => unmodifiedType;

		public string GetFunctionPointerType(MethodSignature<string> signature)
		{
			return "method " + signature.ReturnType + " *(" + string.Join(", ", signature.ParameterTypes) + ")";
		}

		/// <summary>Appends a suffix to the type name, before the assembly part of a qualified name.</summary>
		private string Decorate(string type, string suffix)
		{
			if (!BuildAssemblyQualifiedName)
				return type + suffix;
			var comma = IndexOfAssemblySeparator(type);
			// "System.Int32, mscorlib, …" with "[]" gives "System.Int32[], mscorlib, …".
			return comma < 0 ? type + suffix : type.Substring(0, comma) + suffix + type.Substring(comma);
		}

		private static string StripAssembly(string type)
		{
			var comma = IndexOfAssemblySeparator(type);
			return comma < 0 ? type : type.Substring(0, comma);
		}

		/// <summary>Index of the ", Assembly" part of a qualified name, outside generic brackets.</summary>
		private static int IndexOfAssemblySeparator(string type)
		{
			// Bracket depth is tracked so that commas inside generic arguments are skipped. In
			// "Ns.List`1[[A, X]], L" the comma found is the one before " L".
			int depth = 0;
			for (int i = 0; i < type.Length; i++)
			{
				switch (type[i])
				{
					case '[': depth++; break;
					case ']': depth--; break;
					case ',': if (depth == 0) return i; break;
				}
			}
			return -1;
		}
	}
}
