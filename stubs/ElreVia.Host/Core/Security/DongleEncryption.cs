// Stand-in for the IDE's dongle encryption of projects (PELTELOR.ElreVia.Core.Security): there is
// no dongle here, so no secret is ever read and a dongle-encrypted project cannot be opened.
using System.IO;

namespace PELTELOR.ElreVia.Core.Security
{
    public interface IDongleEncryption
    {
        byte[] SecretData { get; }
        void Read(Stream stream);
        void Write(Stream stream);
    }

    public class DongleEncryption : IDongleEncryption
    {
        public byte[] SecretData => null;

        /// <summary>Reads the dongle header (a length-prefixed block) and finds no dongle.</summary>
        public void Read(Stream stream)
        {
            var length = new byte[4];
            if (stream.Read(length, 0, 4) == 4)
                stream.Seek(System.BitConverter.ToInt32(length, 0), SeekOrigin.Current);
        }

        public void Write(Stream stream) => throw new DongleRequiredException(string.Empty, this);
    }

    public class DongleRequiredException : System.Exception
    {
        public DongleRequiredException(string stStreamName, IDongleEncryption dongleEncryption)
            : base("A dongle is required to open " + stStreamName + ".")
        {
            DongleEncryption = dongleEncryption;
        }

        public IDongleEncryption DongleEncryption { get; }
    }
}
