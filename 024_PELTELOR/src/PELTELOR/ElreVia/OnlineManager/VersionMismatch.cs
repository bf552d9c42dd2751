namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>An external reference whose library version on the device differs from the expected one.</summary>
	internal class VersionMismatch
	{
		public VersionMismatch(string stName, uint expectedVersion, uint actualVersion)
		{
			Name = stName;
			ExpectedVersion = expectedVersion;
			ActualVersion = actualVersion;
		}

		public string Name { get; }
		public uint ExpectedVersion { get; }
		public uint ActualVersion { get; }
	}
}
