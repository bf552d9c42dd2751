/*
 * Builds target bytecode for online expressions and variable access. The two expression methods
 * configure a ByteCmdCreator from the target properties: they pass 8 when the target has byte
 * support and 16 otherwise, plus pointer size, runtime identification, byte order and VF table
 * layout. They wrap it in a ByteProgramCreator and hand both, with scope, typifier and statement,
 * to an InterpreterCodeGenerator. The read, write and force methods instead reuse a
 * caller-supplied ByteCmdCreator and report success together with any error text.
 */
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Online;
using System;
using PELTELOR.ElreVia.Core;
using System.Linq;

namespace PELTELOR.ElreVia.OnlineManager
{
	internal static class ByteCode
	{
		public static byte[] CreateAnyByteCode(MonH.TargetProps tpr, Guid guidApplication, IStatement state, IScope scope,
			IExpressionTypifier6 typifier, out string stErrorMsg)
		{
			// The same construction is repeated in CreateConditionByteCode, so expression and
			// condition code must be kept in step to share one target encoding.
			ByteCmdCreator byteCmdCreator = new ByteCmdCreator(tpr.bByteSupport ? 8 : 16, tpr.nPointerSizeBytes,
				tpr.vRuntimeIdentification, MonH.TargetByteOrderToByteOrder(tpr.targetByteOrder),
				tpr.bNewVFTable);

			ByteProgramCreator bytePrgCreator = new ByteProgramCreator(byteCmdCreator);
			InterpreterCodeGenerator codeGenerator =
				new InterpreterCodeGenerator(guidApplication, bytePrgCreator, byteCmdCreator, scope, typifier, state);
			bool sucessful = codeGenerator.CreateCode(out stErrorMsg);

			byte[] retVal = null;
			if (!sucessful)
			{
				retVal = byteCmdCreator.ByteCode.ToArray();
			}

			return retVal;
		}


		public static byte[] CreateConditionByteCode(MonH.TargetProps tpr, Guid guidApplication, IStatement state, IScope scope,
			IExpressionTypifier6 typifier, out string stErrorMsg)
		{
			ByteCmdCreator byteCmdCreator = new ByteCmdCreator(tpr.bByteSupport ? 8 : 16, tpr.nPointerSizeBytes,
				tpr.vRuntimeIdentification, MonH.TargetByteOrderToByteOrder(tpr.targetByteOrder),
				tpr.bNewVFTable);

			ByteProgramCreator bytePrgCreator = new ByteProgramCreator(byteCmdCreator);
			InterpreterCodeGenerator codeGenerator =
				new InterpreterCodeGenerator(guidApplication, bytePrgCreator, byteCmdCreator, scope, typifier, state);
			// Unlike CreateAnyByteCode, this compiles the statement through CreateReadCode instead
			// of CreateCode.
			bool sucessful = codeGenerator.CreateReadCode(out stErrorMsg);

			byte[] retVal = null;
			if (!sucessful)
			{
				retVal = byteCmdCreator.ByteCode.ToArray();
			}

			return retVal;
		}

		/// <summary>
		/// A fresh ByteProgramCreator is made per call, but it writes into bc, so the caller reads
		/// the compiled commands from bc.
		/// </summary>
		public static bool CreateReadByteCode(ByteCmdCreator bc, IAddressInfo ai, out string stErrorMsg)
		{
			ByteProgramCreator bytePrgCreator = new ByteProgramCreator(bc);
			return bytePrgCreator.CompileRead(ai, out stErrorMsg);
		}

		public static bool CreateWriteByteCode(ByteCmdCreator bc, IAddressInfo ai, out string stErrorMsg)
		{
			ByteProgramCreator bytePrgCreator = new ByteProgramCreator(bc);
			return bytePrgCreator.CompileWrite(ai, out stErrorMsg);
		}

		public static bool CreateForceByteCode(ByteCmdCreator bc, IAddressInfo ai, out string stErrorMsg)
		{
			ByteProgramCreator bytePrgCreator = new ByteProgramCreator(bc);
			return bytePrgCreator.CompileForce(ai, out stErrorMsg);
		}
	}
}
