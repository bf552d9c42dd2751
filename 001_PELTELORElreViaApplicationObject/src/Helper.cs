using System;

namespace PELTELOR.ElreVia.ApplicationObject
{
	internal static class Helper
	{
		/// <summary>Localized text of the key from <see cref="Strings"/>, formatted with the arguments.</summary>
		public static string I18N(string stKey, params object[] args)
		{
			string st = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), stKey);
			return (args == null || args.Length == 0) ? st : string.Format(st, args);
		}
	}
}
