using System;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.HostProgram;
using Xunit;

namespace ElreVia.Tests.Part027
{
    /// <summary>A project Dev > Plc > App > TaskConfig in a folder of its own, built in process as the
    /// host program does; the stand-in device's settings may be replaced per test.</summary>
    [Collection("Projects")]
    public abstract class TaskConfigTestBase : IDisposable
    {
        private static readonly Lazy<bool> s_systemInstances = new Lazy<bool>(() => { ComponentModel.Singleton.InitializeSystemInstances(); return true; });

        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "ElreVia.Tests.Part027." + Guid.NewGuid().ToString("N"));
        protected IProject Project;

        protected TaskConfigTestBase()
        {
            Directory.CreateDirectory(Folder);
            CloseAll();
            _ = s_systemInstances.Value;
        }

        protected static IObjectManager ObjectMgr => Projects.ObjectManager;

        protected static LanguageModelManager LanguageModelMgr
            => (LanguageModelManager)ComponentModel.Singleton.Resolve(typeof(ILanguageModelManager), true, false);

        /// <summary>Creates the project; with bDevice false the application sits below a plain PLC logic.</summary>
        protected Guid CreateProject(bool bDevice = true, params string[] tasks)
        {
            Project = Projects.OpenOrCreate(Path.Combine(Folder, "p.project"));
            string stTop = bDevice ? "Dev" : "Top";
            Projects.Add(Project.Handle, bDevice ? "Device" : "Folder", "", stTop);
            Projects.Add(Project.Handle, bDevice ? "PlcLogic" : "Folder", stTop, "Plc");
            Projects.Add(Project.Handle, "ApplicationObject", stTop + ".Plc", "App");
            Guid tc = Projects.Add(Project.Handle, "TaskConfigObject", stTop + ".Plc.App", "TaskConfig");
            foreach (string stTask in tasks)
                Projects.Add(Project.Handle, "TaskObject", stTop + ".Plc.App.TaskConfig", stTask);
            return tc;
        }

        protected Guid Find(string stPath) => Projects.FindObject(Project.Handle, stPath);

        /// <summary>Sets properties of the object at the path through the object manager.</summary>
        protected void Set(string stPath, Action<IObject> change)
        {
            IMetaObject mo = ObjectMgr.GetObjectToModify(Project.Handle, Find(stPath));
            change(mo.Object);
            ObjectMgr.SetObject(mo, true);
        }

        protected T Read<T>(Guid guid) where T : class => ObjectMgr.GetObjectToRead(Project.Handle, guid).Object as T;

        /// <summary>Uses a settings file for the stand-in device made of these lines.</summary>
        protected void UseDeviceSettings(params string[] lines)
        {
            string stPath = Path.Combine(Folder, "device.settings");
            File.WriteAllLines(stPath, File.ReadAllLines(StandInTargetSettings.DefaultFile)
                .Concat(lines));
            StandInTargetSettings.TargetSettingsFile = stPath;
        }

        protected static void CloseAll()
        {
            foreach (IProject project in Engine.Instance.Projects.Projects)
                project.Close();
        }

        public void Dispose()
        {
            StandInTargetSettings.TargetSettingsFile = null;
            CloseAll();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
