using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// The statement an execution point runs: the code to execute, then a log pragma with the message
	/// format, both in the scope of the breakpoint.
	/// </summary>
	internal class InterpretedBreakpointCode
	{
		private readonly ICompileContext _context;
		private readonly IExpressionTypifier6 _typifier;
		private readonly IScope _scope;

		public InterpretedBreakpointCode(ICompileContext context, IExpressionTypifier6 typifier, IScope scope)
		{
			_context = context;
			_typifier = typifier;
			_scope = scope;
		}

		public IStatement GetParseTree(string stCodeToExecute, string stLogMessageFormat)
		{
			ILanguageModelBuilder4 builder = APEnvironment.LanguageModelMgr.CreateLanguageModelBuilder() as ILanguageModelBuilder4;
			ISequenceStatement sequence = builder.CreateSequenceStatement(null);
			if (!string.IsNullOrEmpty(stCodeToExecute))
				sequence.AddStatement(builder.ParseSTSnippet(stCodeToExecute, false));
			if (!string.IsNullOrEmpty(stLogMessageFormat))
				sequence.AddStatement(builder.CreatePragmaStatement2(null, "log " + stLogMessageFormat));
			return sequence;
		}
	}
}
