namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>An external reference whose signature CRC on the device differs from the expected one.</summary>
	internal class SignatureMismatch
	{
		public SignatureMismatch(string stName, uint expectedSignature, uint actualSignature)
		{
			Name = stName;
			ExpectedSignature = expectedSignature;
			ActualSignature = actualSignature;
		}

		public string Name { get; }
		public uint ExpectedSignature { get; }
		public uint ActualSignature { get; }
	}
}
