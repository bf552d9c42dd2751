using System.Reflection;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.OnlineManager
{
	internal static class OnlineUtility
	{
		/// <summary>
		/// Throws the exception for a failure code of a service. Ok is no failure: nothing is
		/// thrown for it.
		/// </summary>
		internal static void ThrowResultException(ERROR result)
		{
			switch (result)
			{
				case ERROR.Ok:
					return;
				case ERROR.LicenseExceeded:
					throw new LicenseExceededException(Strings.Error_LicenseExceeded);
				default:
					throw new OnlineManagerException(string.Format(Strings.ServiceFailed, result));
			}
		}

		/// <summary>The version of the programming system as one number (one byte per part).</summary>
		internal static uint GetProgrammingSystemVersion()
		{
			return ConvertHelper.ConvertVersionToNumber(Assembly.GetExecutingAssembly().GetName().Version.ToString());
		}

		/// <summary>The compiler version in use as one number (one byte per part).</summary>
		internal static uint GetCompilerVersion()
		{
			return ConvertHelper.ConvertVersionToNumber(APEnvironment.CompilerVersionMgr.CompilerVersionToUse().ToString());
		}
	}
}
