using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// Compiles the access to one watched address into byte code. Only absolute addresses can be
	/// accessed; each method returns false with a message for any other.
	/// </summary>
	internal class ByteProgramCreator
	{
		private readonly ByteCmdCreator _cmd;

		public ByteProgramCreator(ByteCmdCreator cmd)
		{
			_cmd = cmd;
		}

		public bool CompileRead(IAddressInfo ai, out string stErrorMsg) => Compile(ByteCmdCreator.OP_READ, ai, out stErrorMsg);

		public bool CompileWrite(IAddressInfo ai, out string stErrorMsg) => Compile(ByteCmdCreator.OP_WRITE, ai, out stErrorMsg);

		public bool CompileForce(IAddressInfo ai, out string stErrorMsg) => Compile(ByteCmdCreator.OP_FORCE, ai, out stErrorMsg);

		private bool Compile(byte opcode, IAddressInfo ai, out string stErrorMsg)
		{
			IAbsoluteAddressInfo abs = ai as IAbsoluteAddressInfo;
			if (abs == null)
			{
				stErrorMsg = "Only variables with an absolute address can be accessed.";
				return false;
			}
			_cmd.EmitAddressCommand(opcode, abs.Area, abs.Offset, abs.Size);
			stErrorMsg = string.Empty;
			return true;
		}
	}
}
