namespace LicenseManager
{
	/// <summary>
	/// A vendor entry of the request-file page: company, the firm code the request is made for, and
	/// the mail address for activation.
	/// </summary>
	internal class SoftwareVendor
	{
		public SoftwareVendor( string company, uint firmCode, string activationMail )
		{
			Company = company;
			FirmCode = firmCode;
			ActivationMail = activationMail;
		}

		public string Company { get; }

		public uint FirmCode { get; }

		public string ActivationMail { get; }

		public override string ToString()
		{
			return Company + " (" + FirmCode + ")";
		}
	}
}
