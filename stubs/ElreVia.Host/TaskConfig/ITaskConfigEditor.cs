// Stand-in for the IDE's task configuration editor as its extensions see it (PELTELOR.ElreVia.TaskConfig).
using System;

namespace PELTELOR.ElreVia.TaskConfig
{
    public interface ITaskConfigEditor
    {
        int ProjectHandle { get; }
        Guid ObjectGuid { get; }
    }
}
