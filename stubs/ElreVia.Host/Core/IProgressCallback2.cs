// Stand-in for the IDE's progress callback with absolute progress (PELTELOR.ElreVia.Core);
// declaration only.
namespace PELTELOR.ElreVia.Core
{
    public interface IProgressCallback2 : IProgressCallback
    {
        void TaskProgressAbsolute(string stItem, int nAbsolute);
    }
}
