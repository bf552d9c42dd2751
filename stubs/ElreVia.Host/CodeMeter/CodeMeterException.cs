// Stand-in for the IDE's dongle wrapper (PELTELOR.ElreVia.CodeMeter): an error of the dongle runtime with its code.
using System;

namespace PELTELOR.ElreVia.CodeMeter
{
    public class CodeMeterException : Exception
    {
        public CodeMeterException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }
}
