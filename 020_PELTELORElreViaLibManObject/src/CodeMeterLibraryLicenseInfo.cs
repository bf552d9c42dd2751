namespace PELTELOR.ElreVia.LibManObject
{
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using PELTELOR.ElreVia.CodeMeter;

	/// <summary>
	/// A library licensed by a CodeMeter licence; the licence is looked for in the containers.
	/// </summary>
	internal class CodeMeterLibraryLicenseInfo : ICodeMeterLibraryLicenseInfo2
	{
		internal CodeMeterLibraryLicenseInfo(string stDisplayName, uint nFirmCode, uint nProductCode, string stActivationUrl, string stActivationMail, IEnumerable<uint> alternativeFirmCodes)
		{
			DisplayName = stDisplayName;
			FirmCode = nFirmCode;
			ProductCode = nProductCode;
			ActivationUrl = stActivationUrl;
			ActivationMail = stActivationMail;
			AlternativeFirmCodes = alternativeFirmCodes?.ToArray() ?? new uint[0];
		}

		internal string DisplayName { get; }

		public uint FirmCode { get; }

		public uint ProductCode { get; }

		public string ActivationUrl { get; }

		public string ActivationMail { get; }

		public IEnumerable<uint> AlternativeFirmCodes { get; }

		public string NoLicenseText => string.Format(CultureInfo.CurrentCulture, Strings.LibraryLicenseProtectionDongleException,
			string.Join(",", new[] { FirmCode }.Concat(AlternativeFirmCodes)), ProductCode);

		/// <summary>
		/// True if a container holds the licence under the firm code or one of the alternative ones.
		/// </summary>
		public bool CheckLicense()
		{
			foreach (uint nFirmCode in new[] { FirmCode }.Concat(AlternativeFirmCodes))
			{
				try
				{
					using (CodeMeterDongle.FindByProductCode(nFirmCode, ProductCode, false, false))
						return true;
				}
				catch
				{
					// no container holds the licence under this firm code
				}
			}
			return false;
		}
	}
}
