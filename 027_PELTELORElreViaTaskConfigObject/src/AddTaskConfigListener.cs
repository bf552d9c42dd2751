/*
 * Keeps the generated GUIDs and language models of task configuration objects in step with project
 * events by subscribing handlers to the engine, object manager, compiler version manager and
 * language model manager. New task configurations, and those in a newly opened project that lack
 * some GUIDs, get their GUID fields filled by CreateNewGuids and are written back with SetObject.
 * A compiler version change that drops below a threshold version removes each task configuration's
 * language model, rebuilds its GUIDs and writes it back. Renaming an application, or changing a
 * PLC logic's simulation mode, pushes the language model of the related task configurations again
 * through PutLanguageModel.
 */
using System.Collections.Generic;
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.TaskConfig;
using PELTELOR.ElreVia.Utilities;
using System;
using PELTELOR.ElreVia.PlcLogicObject;


namespace PELTELOR.ElreVia.TaskConfigObject
{
  [TypeGuid("{48e6fff6-94fa-4367-9a53-42f48eb02046}"), SystemInterface("PELTELOR.ElreVia.TaskConfigObject.AddTaskConfigListener")]
  public class AddTaskConfigListener : ISystemInstanceRequiresInitialization
  {
    /// <summary>
    /// Taken from the TypeGuid attribute of TaskConfigObject, not of this listener class, so every
    /// derived GUID is seeded with the task configuration type.
    /// </summary>
    public static readonly Guid TYPEGUID = TypeGuidAttribute.FromType(typeof(TaskConfigObject)).Guid;

    /// <summary>
    /// Threshold compared against the previous and new compiler versions in
    /// OnCompilerVersionChanged.
    /// </summary>
    private static readonly Version KEEP_GUIDS_ON_ADD_MIN_VERSION = new Version(3, 4, 4, 0);

    /// <summary>
    /// Runs once all system instances exist, so the managers reached through APEnvironment can be
    /// subscribed to here.
    /// </summary>
    public void OnAllSystemInstancesAvailable()
    {
      APEnvironment.Engine.Projects.AfterPrimaryProjectSwitched += this.OnAfterPrimaryProjectSwitched;
      APEnvironment.ObjectMgr.ObjectAdded += this.OnObjectAdded;
      APEnvironment.ObjectMgr.ObjectRenamed += this.OnObjectRenamed;
      APEnvironment.CompilerVersionMgr.CompilerVersionChanged += this.OnCompilerVersionChanged;
      APEnvironment.LanguageModelMgr.AfterSimulationModeChanged += this.OnAfterSimulationModeChanged;
    }

    /// <summary>
    /// Collects the task configuration objects that have guidPLCLogic anywhere among their
    /// ancestors, not only as a direct parent.
    /// </summary>
    public List<Guid> GetTaskConfigObjectGuids(int nProjectHandle, Guid guidPLCLogic)
    {
      List<Guid> lstObjectToModify = new List<Guid>();
      foreach (Guid objGuid in APEnvironment.ObjectMgr.GetAllObjects(nProjectHandle))
      {
        IMetaObjectStub objectStub = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, objGuid);
        // Objects without a stub are skipped.
        if (objectStub != null)
        {
          // Matches any ITaskConfigObject implementation, while the other handlers test the
          // concrete TaskConfigObject type.
          if (typeof(ITaskConfigObject).IsAssignableFrom(objectStub.ObjectType))
          {
            // Climbs parent by parent until the root, whose parent is Guid.Empty; the walk does
            // not stop at a match but continues to the root.
            for (Guid parentGuid = objectStub.ParentObjectGuid; parentGuid != Guid.Empty; parentGuid = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, parentGuid).ParentObjectGuid)
            {
              if (parentGuid == guidPLCLogic)
              {
                lstObjectToModify.Add(objectStub.ObjectGuid);
              }
            }
          }
        }
      }
      return lstObjectToModify;
    }

    public void OnAfterSimulationModeChanged(object sender, SimulationModeArgs e)
    {
      // Without a primary project there is no handle to search, so nothing is refreshed.
      if (APEnvironment.Engine.Projects.PrimaryProject == null)
      {
        return;
      }
      // Only the task configurations below the PLC logic whose simulation mode changed are
      // affected.
      List<Guid> lstObjectToModify = this.GetTaskConfigObjectGuids(APEnvironment.Engine.Projects.PrimaryProject.Handle, e.PlCLogicObjectGuid);
      foreach (Guid objGuid in lstObjectToModify)
      {
        // Read access is enough here because the object itself is not changed, only its language
        // model is put again.
        IMetaObject objectToModify = APEnvironment.ObjectMgr.GetObjectToRead(APEnvironment.Engine.Projects.PrimaryProject.Handle, objGuid);
        APEnvironment.LanguageModelMgr.PutLanguageModel(objectToModify.Object as ILanguageModelProvider, true);
      }
    }

    public void OnAfterPrimaryProjectSwitched(IProject oldProject, IProject newProject)
    {
      if (newProject != null)
      {
        int projectHandle = newProject.Handle;
        foreach (Guid objGuid in APEnvironment.ObjectMgr.GetAllObjects(projectHandle))
        {
          IMetaObjectStub objectStub = APEnvironment.ObjectMgr.GetMetaObjectStub(projectHandle, objGuid);
          // The three fields below are first checked on a read-only copy, so objects that already
          // have their GUIDs are never opened for modification.
          if(typeof(TaskConfigObject).IsAssignableFrom(objectStub.ObjectType))
          {
            IMetaObject objectToModify = APEnvironment.ObjectMgr.GetObjectToRead(projectHandle, objGuid);
            TaskConfigObject tco = objectToModify.Object as TaskConfigObject;
            //Only if these values is empty then it is an old project without them.
            if(tco.KIND_OF_TASK_ENUM_GUID == Guid.Empty ||
              tco.PROFILER_GLOBAL_VARS_GUID == Guid.Empty ||
              tco.PROFILER_IECTASKGETPROFILING_GUID == Guid.Empty)
            {
              try
              {
                objectToModify = APEnvironment.ObjectMgr.GetObjectToModify(projectHandle, objGuid);
              }
              catch
              {
                // break leaves the whole loop, so no later task configuration in this project is
                // checked once one cannot be opened for modification.
                break;//Loading a project when the object cannot be modified
              }            

              // A null result ends the whole handler, not just this object.
              if(objectToModify == null)
                return;
              tco = objectToModify.Object as TaskConfigObject;
              // GUIDs are regenerated whenever one of the checked GUIDs is empty. The shared
              // models of older projects are only removed when the task kind GUID was empty.
              bool bKindOfTaskMissing = tco.KIND_OF_TASK_ENUM_GUID == Guid.Empty;
              // Overwrites all GUID fields, including ones that were already set, not only the
              // empty ones.
              CreateNewGuids(tco);
              if(bKindOfTaskMissing)
              {
                // Removes the language models stored under the fixed old GUIDs shared by older
                // projects, which are replaced by the per-object GUIDs just created.
                APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(projectHandle, LanguageModelContents.KIND_OF_TASK_ENUM_GUID_OLD);
                APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(projectHandle, LanguageModelContents.JITTER_DISTRIBUTION_STRUCT_GUID_OLD);
                APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(projectHandle, LanguageModelContents.TASK_STRUCT_GUID_OLD);
                APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(projectHandle, LanguageModelContents.TASK_CONFIG_INFO_STRUCT_GUID_OLD);
                APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(projectHandle, LanguageModelContents.TASK_CONFIG_INFO_STRUCT_GUID_OLD);
                APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(projectHandle, LanguageModelContents.TASK_GLOBAL_VARS_GUID_OLD);
                APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(projectHandle, LanguageModelContents.SETUP_CALL_POU_GUID_OLD);
                APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(projectHandle, LanguageModelContents.SYS_SETUP_POU_GUID_OLD);
              }
              // Stores the regenerated GUIDs in the project.
              APEnvironment.ObjectMgr.SetObject(objectToModify, true);
            }
          }
        }
      }
    }

    private void OnCompilerVersionChanged(object sender, CompilerVersionChangedEventArgs args)
    {
      if (args.PreviousCompilerVersion < KEEP_GUIDS_ON_ADD_MIN_VERSION ||
        args.NewCompilerVersion >= KEEP_GUIDS_ON_ADD_MIN_VERSION)
        return;
      if (APEnvironment.Engine.Projects.PrimaryProject == null)
        return;

      int projectHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;
      foreach (Guid objGuid in APEnvironment.ObjectMgr.GetAllObjects(projectHandle))
      {
        IMetaObjectStub objectStub = APEnvironment.ObjectMgr.GetMetaObjectStub(projectHandle, objGuid);
        if (typeof(TaskConfigObject).IsAssignableFrom(objectStub.ObjectType))
        {
          IMetaObject objectToModify;
          try
          {
            objectToModify = APEnvironment.ObjectMgr.GetObjectToModify(projectHandle, objGuid);
          }
          catch
          {
            // Unlike the project-switch handler, a failure skips only this object and the loop
            // continues with the rest.
            continue;//Loading a project when the object cannot be modified
          }            
          
          // Removes the language model registered under the object's own GUID before its GUIDs are
          // rebuilt and the object is stored.
          APEnvironment.LanguageModelMgr.RemoveLanguageModelOfObject(projectHandle, objGuid);

          CreateNewGuids(objectToModify.Object as TaskConfigObject);

          APEnvironment.ObjectMgr.SetObject(objectToModify, true);
        }
      }
    }

    /// <summary>
    /// Called when an object is renamed. For keeping the compilation unit name in the LanguageModel synchron to the renamed object.
    /// </summary>
    public void OnObjectRenamed(object sender, ObjectRenamedEventArgs e)
    {
      // Any exception, such as a missing stub, is swallowed, so a rename never fails because of
      // this handler.
      try
      {
        IMetaObjectStub renamedObjectStub = APEnvironment.ObjectMgr.GetMetaObjectStub(e.ProjectHandle, e.ObjectGuid);
        if (typeof(IApplicationObject).IsAssignableFrom(renamedObjectStub.ObjectType))
        {
          // Only direct sub-objects of the renamed application are checked, not deeper
          // descendants.
          foreach (Guid guid in renamedObjectStub.SubObjectGuids)
          {
            IMetaObjectStub subObjectStub = APEnvironment.ObjectMgr.GetMetaObjectStub(e.ProjectHandle, guid);
            if (typeof(ITaskConfigObject).IsAssignableFrom(subObjectStub.ObjectType))
            {
              IMetaObject subObject = APEnvironment.ObjectMgr.GetObjectToRead(e.ProjectHandle, guid);
              APEnvironment.LanguageModelMgr.PutLanguageModel(subObject.Object as ITaskConfigObject, true);
            }
          }
        }
      }
      catch { }
    }

    /// <summary>
    /// Gives each newly added task configuration its GUID set, derived from the new object's own
    /// GUID. There is no try here, so a failure in GetObjectToModify reaches the caller of the
    /// event.
    /// </summary>
    public void OnObjectAdded(object sender, ObjectEventArgs e)
    {
      IMetaObjectStub objectStub = APEnvironment.ObjectMgr.GetMetaObjectStub(e.ProjectHandle, e.ObjectGuid);
      if (typeof(TaskConfigObject).IsAssignableFrom(objectStub.ObjectType))
      {
        IMetaObject objectToModify = APEnvironment.ObjectMgr.GetObjectToModify(e.ProjectHandle, e.ObjectGuid);

        CreateNewGuids(objectToModify.Object as TaskConfigObject);

        APEnvironment.ObjectMgr.SetObject(objectToModify, true);
      }
    }

    /// <summary>
    /// Centralised handling of Guid creation to have one place tp keep these settings consitant
    /// </summary>
    private static void CreateNewGuids(TaskConfigObject tco)
    {
      // Each of the 21 fields is derived from the same three inputs, differing only in its fixed
      // label; tco.MetaObject must be set, because its ObjectGuid is one of the inputs.
      tco.KIND_OF_TASK_ENUM_GUID = GuidHelper.CreateNameBasedGuid(TYPEGUID, tco.MetaObject.ObjectGuid, "KIND_OF_TASK_ENUM_GUID");
      tco.JITTER_DISTRIBUTION_STRUCT_GUID = GuidHelper.CreateNameBasedGuid(TYPEGUID, tco.MetaObject.ObjectGuid, "JITTER_DISTRIBUTION_STRUCT_GUID");
      tco.TASK_STRUCT_GUID = GuidHelper.CreateNameBasedGuid(TYPEGUID, tco.MetaObject.ObjectGuid, "TASK_STRUCT_GUID");
      tco.TASK_CONFIG_INFO_STRUCT_GUID = GuidHelper.CreateNameBasedGuid(TYPEGUID, tco.MetaObject.ObjectGuid, "TASK_CONFIG_INFO_STRUCT_GUID");
      tco.TASK_GLOBAL_VARS_GUID = GuidHelper.CreateNameBasedGuid(TYPEGUID, tco.MetaObject.ObjectGuid, "TASK_GLOBAL_VARS_GUID");
      tco.SETUP_CALL_POU_GUID = GuidHelper.CreateNameBasedGuid(TYPEGUID, tco.MetaObject.ObjectGuid, "SETUP_CALL_POU_GUID");
      tco.SYS_SETUP_POU_GUID = GuidHelper.CreateNameBasedGuid(TYPEGUID, tco.MetaObject.ObjectGuid, "SYS_SETUP_POU_GUID");
      tco.PROFILER_GLOBAL_VARS_GUID = GuidHelper.CreateNameBasedGuid(TYPEGUID, tco.MetaObject.ObjectGuid, "PROFILER_GLOBAL_VARS_GUID");
      tco.PROFILER_INIT_CODE_GUID = GuidHelper.CreateNameBasedGuid(TYPEGUID, tco.MetaObject.ObjectGuid, "PROFILER_INIT_CODE_GUID");
      tco.PROFILER_CYCLE_CODE_GUID = GuidHelper.CreateNameBasedGuid(TYPEGUID, tco.MetaObject.ObjectGuid, "PROFILER_CYCLE_CODE_GUID");
      tco.PROFILER_FB_GUID = GuidHelper.CreateNameBasedGuid(TYPEGUID, tco.MetaObject.ObjectGuid, "PROFILER_FB_GUID");
      tco.PROFILER_METHOD_RESET_GUID = GuidHelper.CreateNameBasedGuid(TYPEGUID, tco.MetaObject.ObjectGuid, "PROFILER_METHOD_RESET_GUID");
      tco.PROFILER_METHOD_STARTTIMING_GUID = GuidHelper.CreateNameBasedGuid(TYPEGUID, tco.MetaObject.ObjectGuid, "PROFILER_METHOD_STARTTIMING_GUID");
      tco.PROFILER_METHOD_STOPTIMING_GUID = GuidHelper.CreateNameBasedGuid(TYPEGUID, tco.MetaObject.ObjectGuid, "PROFILER_METHOD_STOPTIMING_GUID");
      tco.PROFILER_IECTASKGETPROFILING_GUID = GuidHelper.CreateNameBasedGuid(TYPEGUID, tco.MetaObject.ObjectGuid, "PROFILER_IECTASKGETPROFILING_GUID");
      tco.SYSEVENTS_GLOBAL_VARS_GUID = GuidHelper.CreateNameBasedGuid(TYPEGUID, tco.MetaObject.ObjectGuid, "SYSEVENTS_GLOBAL_VARS_GUID");
      tco.SYSEVENTS_FUNCTIONBLOCK_GUID = GuidHelper.CreateNameBasedGuid(TYPEGUID, tco.MetaObject.ObjectGuid, "SYSEVENTS_FUNCTIONBLOCK_GUID");
      tco.SYSEVENTS_FB_INIT_METHOD_GUID = GuidHelper.CreateNameBasedGuid(TYPEGUID, tco.MetaObject.ObjectGuid, "SYSEVENTS_FB_INIT_METHOD_GUID");
      tco.SYSEVENTS_FB_EXIT_METHOD_GUID = GuidHelper.CreateNameBasedGuid(TYPEGUID, tco.MetaObject.ObjectGuid, "SYSEVENTS_FB_EXIT_METHOD_GUID");
      tco.SYSEVENTS_EVENTCALLBACK_METHOD_GUID = GuidHelper.CreateNameBasedGuid(TYPEGUID, tco.MetaObject.ObjectGuid, "SYSEVENTS_EVENTCALLBACK_METHOD_GUID");
      tco.SYSEVENTS_EVENTRESETGET_PROPERTY_GUID = GuidHelper.CreateNameBasedGuid(TYPEGUID, tco.MetaObject.ObjectGuid, "SYSEVENTS_EVENTRESETGET_PROPERTY_GUID");
    }
  }
}
