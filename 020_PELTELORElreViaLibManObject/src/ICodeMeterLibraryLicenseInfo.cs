namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// A licence held in a CodeMeter container.
	/// </summary>
	public interface ICodeMeterLibraryLicenseInfo : ILibraryLicenseInfo
	{
		uint FirmCode { get; }

		uint ProductCode { get; }

		string ActivationUrl { get; }

		string ActivationMail { get; }

		/// <summary>
		/// True if a container holds the licence.
		/// </summary>
		bool CheckLicense();
	}
}
