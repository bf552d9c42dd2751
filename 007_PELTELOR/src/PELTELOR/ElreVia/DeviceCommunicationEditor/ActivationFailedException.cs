namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    using System;

    /// <summary>
    /// A licence activation on a device failed: the device's dongle runtime reported an error, or the
    /// device could not be reached.
    /// </summary>
    public class ActivationFailedException : Exception
    {
        public ActivationFailedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// uint.MaxValue stands for a code the device did not send.
        /// </summary>
        public ActivationFailedException(uint nWibuError, uint nSubCmReturnCode, string stError)
            : base(string.Format("The device refused the licence update (error {0}, {1}){2}", Code(nWibuError), Code(nSubCmReturnCode), string.IsNullOrEmpty(stError) ? "." : ": " + stError))
        {
            WibuError = nWibuError;
            SubCmReturnCode = nSubCmReturnCode;
        }

        public uint WibuError { get; }

        public uint SubCmReturnCode { get; }

        private static string Code(uint nCode)
        {
            return nCode == uint.MaxValue ? "-" : nCode.ToString();
        }
    }
}
