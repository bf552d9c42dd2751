// Stand-in for the IDE's precompile context, version 2.
using System;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IPreCompileContext2 : IPreCompileContext
    {
        ICompiledPOU GetCompiledPOU(Guid objectGuid);
    }
}
