namespace PELTELOR.ElreVia.AutoDeclare
{
  using System;
  using PELTELOR.ElreVia.ApplicationObject;
  using PELTELOR.ElreVia.Core;
  using PELTELOR.ElreVia.Core.Online;

  /// <summary>
  /// The online state of the applications of the primary project.
  /// </summary>
  internal static class ApplicationInfo
  {
    /// <summary>
    /// True when an application of the primary project is logged in.
    /// </summary>
    public static bool ApplicationIsOnline()
    {
      IProject project = APEnvironment.Engine.Projects.PrimaryProject;
      if (project == null)
        return false;
      foreach (Guid guid in APEnvironment.ObjectMgr.GetAllObjects(project.Handle))
      {
        var stub = APEnvironment.ObjectMgr.GetMetaObjectStub(project.Handle, guid);
        if (stub != null && typeof(IApplicationObject).IsAssignableFrom(stub.ObjectType))
        {
          IOnlineApplication app = APEnvironment.OnlineMgr.GetApplication(guid);
          if (app != null && app.IsLoggedIn)
            return true;
        }
      }
      return false;
    }
  }
}
