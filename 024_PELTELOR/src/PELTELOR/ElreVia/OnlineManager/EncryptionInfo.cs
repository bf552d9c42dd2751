namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// The dongle encryption of a download: licence codes and the AES key sent with the code.
	/// </summary>
	internal class EncryptionInfo
	{
		internal uint _FirmCode;
		internal uint _ProductCode;
		internal uint _EncryptionCode;
		internal uint _CRC;
		internal byte[] _EncryptedKey;
		internal byte[] _Key;
		internal byte[] _InitVector;
	}
}
