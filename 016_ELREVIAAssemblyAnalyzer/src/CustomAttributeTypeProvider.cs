/*
 * Names types as plain reflection text while System.Reflection.Metadata decodes custom attribute
 * values. Names carry no assembly qualification, definitions are named through Helper, and a
 * nested reference walks up to its declaring type.
 */
using System.Reflection.Metadata;

namespace ELREVIA.AssemblyAnalyzer
{
	/// <summary>
	/// Type names for decoding attribute values: reflection names, arrays as "System.String[]".
	/// Enum arguments are read as Int32, the underlying type of nearly every enum.
	/// </summary>
	internal sealed class CustomAttributeTypeProvider : ICustomAttributeTypeProvider<string>
	{
		public string GetPrimitiveType(PrimitiveTypeCode typeCode) => Helper.GetPrimitiveTypeName(typeCode);

		public string GetSystemType() => "System.Type";

		public string GetSZArrayType(string elementType) => elementType + "[]";

		public string GetTypeFromDefinition(MetadataReader reader, TypeDefinitionHandle handle, byte rawTypeKind)
		{
			return Helper.GetTypeDefinitionName(reader, handle);
		}

		public string GetTypeFromReference(MetadataReader reader, TypeReferenceHandle handle, byte rawTypeKind)
		{
			var typeRef = reader.GetTypeReference(handle);
			var name = reader.GetString(typeRef.Name);
			// A reference scoped by another type reference is nested, so Inner in Ns.Outer gives
			// "Ns.Outer+Inner".
			if (typeRef.ResolutionScope.Kind == HandleKind.TypeReference)
				return GetTypeFromReference(reader, (TypeReferenceHandle)typeRef.ResolutionScope, rawTypeKind) + "+" + name;
			// A reference with no namespace keeps its bare name.
			return typeRef.Namespace.IsNil ? name : reader.GetString(typeRef.Namespace) + "." + name;
		}

		public string GetTypeFromSerializedName(string name)
		{
			if (name == null)
				return null;
			var comma = name.IndexOf(',');
			return comma < 0 ? name : name.Substring(0, comma);
		}

		public PrimitiveTypeCode GetUnderlyingEnumType(string type) => PrimitiveTypeCode.Int32;

		/// <summary>
		/// This matches the exact string returned by GetSystemType.
		/// </summary>
		public bool IsSystemType(string type) => type == "System.Type";
	}
}
