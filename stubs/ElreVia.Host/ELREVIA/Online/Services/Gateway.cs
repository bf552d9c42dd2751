// Stand-in for the gateway library's gateway (ELREVIA.Online.Services). There is no network: the
// one local gateway opens channels to the stand-in devices (StandInDevice) in this process.
namespace ELREVIA.Online.Services
{
    public class Gateway
    {
        public static Gateway Local { get; } = new Gateway();

        public bool IsConnected { get; private set; }

        /// <summary>The gateway's driver; the local gateway has none.</summary>
        public object Driver => null;

        public void Connect()
        {
            IsConnected = true;
        }

        /// <summary>A channel to the stand-in device at the address.</summary>
        public Channel OpenChannel(string stAddress)
        {
            if (!IsConnected)
                Connect();
            return new Channel(StandInDevice.Get(stAddress));
        }
    }
}
