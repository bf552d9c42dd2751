// Stand-in for the IDE's provider of dynamic modules sent with a download
// (PELTELOR.ElreVia.Core.Online.OnlineManager); declaration only.
using System;

namespace PELTELOR.ElreVia.Core.Online.OnlineManager
{
    public interface IDynamicModuleProvider
    {
        IDynamicModule[] GetDynamicModules(Guid guidApplication);
    }

    public interface IDynamicModule
    {
        string Filename { get; }
        string ComponentName { get; }
        bool IsLibraryObject { get; }
        string LibraryIdentifier { get; }
        byte[] GetDynamicObject();
    }
}
