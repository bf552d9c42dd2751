// Stand-in for the gateway library's channel to a device (ELREVIA.Online.Services): hands each
// request frame to the stand-in device in this process and returns its reply frame.
using System;
using PELTELOR.ElreVia.Core.Online;

namespace ELREVIA.Online.Services
{
    public class Channel
    {
        private StandInDevice _device;

        internal Channel(StandInDevice device)
        {
            _device = device;
        }

        /// <summary>The largest frame the device takes.</summary>
        public int CommunicationBufferSize => _device?.CommunicationBufferSize ?? 0;

        public TargetByteOrder ByteOrder => TargetByteOrder.LittleEndian;

        public byte[] ExecuteService(byte[] request)
        {
            if (_device == null)
                throw new InvalidOperationException("The channel is closed.");
            return _device.Execute(request);
        }

        public void Close()
        {
            _device = null;
        }
    }
}
