// Stand-in for the IDE's event data of a finished compile (PELTELOR.ElreVia.Core.LanguageModel).
using System;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public class CompileEventArgs : EventArgs
    {
        public CompileEventArgs(Guid applicationGuid) { ApplicationGuid = applicationGuid; }

        public Guid ApplicationGuid { get; }
    }

    public delegate void CompileEventHandler(object sender, CompileEventArgs e);
}
