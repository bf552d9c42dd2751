// The main window's monitoring cycle, as the IDE's online manager runs it in the background: every
// half second the watched values of each logged-in application of the primary project are read
// from the device (monitor tabs, task icons and other watches then show them).
using System;
using System.Linq;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.HostProgram
{
    public class MonitoringCycleExtension : IMainWindowExtension
    {
        public void Extend(MainWindow window)
        {
            window.Timer.Tick += (s, e) => ReadMonitoringValues();
        }

        /// <summary>Reads the watched values of every logged-in application once.</summary>
        public static void ReadMonitoringValues()
        {
            var onlineMgr = (IOnlineManager)ComponentModel.Singleton.Resolve(typeof(IOnlineManager), true, true);
            if (onlineMgr == null || Projects.Primary == null)
                return;
            int nHandle = Projects.Primary.Handle;
            foreach (Guid guid in Projects.ObjectManager.GetAllObjects(nHandle))
            {
                IMetaObjectStub stub = Projects.ObjectManager.GetMetaObjectStub(nHandle, guid);
                if (stub?.ObjectType == null || !stub.ObjectType.GetInterfaces().Any(i => i.Name == "IApplicationObject"))
                    continue;
                try
                {
                    if (onlineMgr.GetApplication(guid) is IOnlineApplication18 app && app.IsLoggedIn)
                        app.UpdateMonitoringValues();
                }
                catch (Exception)
                {
                    // a failed cycle is tried again with the next tick
                }
            }
        }
    }
}
