// Stand-in for the IDE's profiler (PELTELOR.ElreVia.Core.LanguageModel): which task an application
// profiles.
using System;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface IProfilerManager
    {
        IProfiler GetProfiler(Guid applicationGuid, int nProjectHandle);
    }

    public interface IProfiler
    {
    }

    public interface IProfiler2 : IProfiler
    {
        Guid CurrentTaskGuid { get; }
    }
}
