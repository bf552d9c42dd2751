namespace PELTELOR.ElreVia.ObjectManager.V3ProjectFormat
{
	/// <summary>
	/// The first bytes of a project file that tell how it is protected; a plain project file is a
	/// zip archive ("PK"). All magics have the same length.
	/// </summary>
	internal static class V3ProjectConstants
	{
		public static readonly byte[] ENCRYPTION_MAGIC = { 0x45, 0x56, 0x50, 0x57, 0x44, 0x33, 0x0D, 0x0A };
		public static readonly byte[] DONGLE_MAGIC = { 0x45, 0x56, 0x44, 0x4E, 0x47, 0x33, 0x0D, 0x0A };
		public static readonly byte[] CERT_ENCRYPTION_MAGIC = { 0x45, 0x56, 0x43, 0x52, 0x54, 0x33, 0x0D, 0x0A };
		public static readonly byte[] CHECKSUM_MAGIC = { 0x45, 0x56, 0x43, 0x48, 0x4B, 0x33, 0x0D, 0x0A };
		public static readonly byte[] ARCHIVE_EMBEDDED_SIGNATURE_MAGIC = { 0x45, 0x56, 0x53, 0x49, 0x47, 0x33, 0x0D, 0x0A };
	}
}
