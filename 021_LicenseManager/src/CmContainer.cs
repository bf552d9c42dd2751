using System;

namespace LicenseManager
{
	/// <summary>
	/// A dongle or soft container on a local or remote licence server, named by mask and serial.
	/// </summary>
	public class CmContainer
	{
		public CmContainer( string name, ushort mask, uint serial, CmServer server, Version version )
		{
			Name = name;
			Mask = mask;
			Serial = serial;
			Server = server;
			Version = version;
		}

		public string Name { get; }

		public ushort Mask { get; }

		public uint Serial { get; }

		/// <summary>
		/// Null for a container known only by mask and serial.
		/// </summary>
		public CmServer Server { get; }

		public Version Version { get; }

		/// <summary>
		/// Borrowing needs a licence server runtime of the required version.
		/// </summary>
		public bool HasRequiredVersion => Server != null && Server.HasRequiredVersion;

		/// <summary>
		/// "mask-serial", after the name when there is one, e.g. "Dev (3-1234567)".
		/// </summary>
		public override string ToString()
		{
			string id = Mask + "-" + Serial;
			return string.IsNullOrEmpty( Name ) ? id : Name + " (" + id + ")";
		}
	}
}
