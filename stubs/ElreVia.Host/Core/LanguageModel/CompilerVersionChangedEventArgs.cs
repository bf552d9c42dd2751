// Stand-in for the IDE's event data of a compiler version change (PELTELOR.ElreVia.Core.LanguageModel).
using System;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public class CompilerVersionChangedEventArgs : EventArgs
    {
        public CompilerVersionChangedEventArgs(Version previous, Version newVersion)
        {
            PreviousCompilerVersion = previous;
            NewCompilerVersion = newVersion;
        }

        public Version PreviousCompilerVersion { get; }
        public Version NewCompilerVersion { get; }
    }

    public delegate void CompilerVersionChangedEventHandler(object sender, CompilerVersionChangedEventArgs args);
}
