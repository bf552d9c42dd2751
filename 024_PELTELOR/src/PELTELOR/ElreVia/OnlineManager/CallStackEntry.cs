using System;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// One frame of the call stack: the POU and the statement the application halts at.
	/// </summary>
	internal class CallStackEntry : ICallStackEntry2, IDataLocationInformation3
	{
		public CallStackEntry(Guid guidApplication, ICompiledPOU compiledPOU, IBreakpoint breakpoint)
		{
			ApplicationGuid = guidApplication;
			CompiledPOU = compiledPOU;
			Breakpoint = breakpoint;
		}

		public IDataLocationInformation LocationInformation => this;
		public ICompiledPOU CompiledPOU { get; }
		public IBreakpoint Breakpoint { get; }
		public ISourcePosition SourcePosition => Breakpoint.Position;
		public IVarRef VarRef => null;
		/// <summary>The stand-in's POUs run in no instance, so there is no instance path.</summary>
		public string InstancePath => string.Empty;
		public string EditorInstancePath => string.Empty;
		public Guid ApplicationGuid { get; }
		public bool InstancePathAvailableImmediate => true;
	}
}
