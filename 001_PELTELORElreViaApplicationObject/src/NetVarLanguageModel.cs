using System;
using System.Text;

namespace PELTELOR.ElreVia.ApplicationObject
{
	/// <summary>Pragmas and literals of the generated network-variable code.</summary>
	internal static class NetVarLanguageModel
	{
		public static string GetMessageGuidPragma(Guid guid)
		{
			return "{messageguid '" + guid.ToString() + "'}\r\n";
		}

		public static string GetErrorPragma(string stError)
		{
			return "{error '" + (stError ?? string.Empty).Replace("'", "$'") + "'}\r\n";
		}

		/// <summary>An init value in IEC syntax for an input of the given IEC type, e.g. a quoted STRING.</summary>
		public static string FormatInitValue(string stValue, string stType)
		{
			stValue = (stValue ?? string.Empty).Trim();
			string stUpperType = (stType ?? string.Empty).Trim().ToUpperInvariant();
			if (stUpperType.StartsWith("STRING") && !stValue.StartsWith("'"))
				return "'" + stValue.Replace("'", "$'") + "'";
			if (stUpperType.StartsWith("WSTRING") && !stValue.StartsWith("\""))
				return "\"" + stValue.Replace("\"", "$\"") + "\"";
			if (stUpperType == "BOOL")
				return stValue.ToUpperInvariant();
			if (stValue.Length == 0)
				return "0";
			return stValue;
		}
	}
}
