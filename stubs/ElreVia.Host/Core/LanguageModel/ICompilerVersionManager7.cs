// Stand-in for the IDE's compiler version manager, version 7.
using System;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ICompilerVersionManager7 : ICompilerVersionManager6
    {
        /// <summary>The compiler version the primary project uses.</summary>
        Version CompilerVersionToUse();
    }
}
