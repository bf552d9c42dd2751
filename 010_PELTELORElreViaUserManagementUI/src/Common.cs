namespace PELTELOR.ElreVia.UserManagementUI
{
	internal static class Common
	{
		/// <summary>
		/// A credential subject names the subsystem, the category and the purpose, separated by '/'
		/// (e.g. "Device/PLC1/Login"); anything else is no subject that credentials can come from.
		/// </summary>
		internal static bool GetSubjectParts(string sSubject, out string sSubSystemIdentifier, out string sCategoryIdentifier, out string sPurpose)
		{
			sSubSystemIdentifier = sCategoryIdentifier = sPurpose = null;
			string[] parts = (sSubject ?? string.Empty).Split('/');
			if (parts.Length != 3 || parts[0].Length == 0 || parts[1].Length == 0 || parts[2].Length == 0)
			{
				return false;
			}
			sSubSystemIdentifier = parts[0];
			sCategoryIdentifier = parts[1];
			sPurpose = parts[2];
			return true;
		}
	}
}
