// Stand-in for the IDE's data of objects dragged from the navigator (project tree)
// (PELTELOR.ElreVia.NavigatorControl): where they come from and which they are.
using System;

namespace PELTELOR.ElreVia.NavigatorControl
{
    public interface INavigatorDragData
    {
        int SourceProjectHandle { get; }
        int SourceProcessHandle { get; }
        Guid[] ObjectGuids { get; }
    }
}
