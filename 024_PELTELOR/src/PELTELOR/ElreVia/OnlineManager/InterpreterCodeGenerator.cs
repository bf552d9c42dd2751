using System;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// Generates the interpreter code of a breakpoint condition or of the code a breakpoint
	/// executes. The device's interpreter evaluates the IEC text of the typified statement, so the
	/// code is the text behind one opcode. Both methods return true when there were errors
	/// (ByteCode hands out the bytes only on false).
	/// </summary>
	internal class InterpreterCodeGenerator
	{
		private readonly ByteCmdCreator _cmd;
		private readonly IStatement _statement;

		public InterpreterCodeGenerator(Guid guidApplication, ByteProgramCreator programCreator, ByteCmdCreator cmd,
			IScope scope, IExpressionTypifier6 typifier, IStatement statement)
		{
			_cmd = cmd;
			_statement = statement;
		}

		/// <summary>Code that executes the statement.</summary>
		public bool CreateCode(out string stErrorMsg) => Create(ByteCmdCreator.OP_STATEMENT, out stErrorMsg);

		/// <summary>Code that only evaluates the statement's expression (a condition).</summary>
		public bool CreateReadCode(out string stErrorMsg) => Create(ByteCmdCreator.OP_CONDITION, out stErrorMsg);

		private bool Create(byte opcode, out string stErrorMsg)
		{
			string stText = _statement?.ToString();
			if (string.IsNullOrWhiteSpace(stText))
			{
				stErrorMsg = "There is no code to generate.";
				return true;
			}
			_cmd.EmitText(opcode, stText.Trim());
			stErrorMsg = string.Empty;
			return false;
		}
	}
}
