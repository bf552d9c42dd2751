using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.HostProgram;
using Xunit;

namespace ElreVia.Tests.Part022
{
    /// <summary>Tests that open projects: one at a time (Engine.Projects and the object manager are
    /// shared), each in a folder of its own, all projects closed afterwards.</summary>
    [CollectionDefinition("Projects", DisableParallelization = true)]
    public class ProjectsCollection
    {
    }

    [Collection("Projects")]
    public abstract class ProjectTestBase : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "ElreVia.Tests.Part022." + Guid.NewGuid().ToString("N"));

        protected ProjectTestBase()
        {
            Directory.CreateDirectory(Folder);
            CloseAll();
        }

        protected static IObjectManager ObjectMgr => Projects.ObjectManager;

        protected static PELTELOR.ElreVia.ObjectManager.ObjectManager OwnObjectMgr => (PELTELOR.ElreVia.ObjectManager.ObjectManager)Projects.ObjectManager;

        protected string PathOf(string stName) => Path.Combine(Folder, stName);

        /// <summary>Runs the host program; returns exit code, standard output and error.</summary>
        protected static (int, string, string) RunHost(params string[] args)
        {
            TextWriter savedOut = Console.Out, savedError = Console.Error;
            var output = new StringWriter();
            var error = new StringWriter();
            Console.SetOut(output);
            Console.SetError(error);
            try
            {
                return (Program.Run(args), output.ToString(), error.ToString());
            }
            finally
            {
                Console.SetOut(savedOut);
                Console.SetError(savedError);
            }
        }

        /// <summary>Runs the command with those batch words as the main window's menu does: with the
        /// frame, when it is enabled, on the arguments that the command asks for itself.</summary>
        protected static void RunInWindow(params string[] words)
        {
            IStandardCommand command = RunOption.FindCommand(words);
            Assert.True(command.Enabled, string.Join(" ", words) + " is not enabled.");
            command.ExecuteBatch(command.CreateBatchArguments() ?? new string[0]);
        }

        protected static void CloseAll()
        {
            foreach (IProject project in Engine.Instance.Projects.Projects)
                project.Close();
            Projects.Password = null;
        }

        protected static Guid Find(IProject project, string stDottedPath) => Projects.FindObject(project.Handle, stDottedPath);

        public virtual void Dispose()
        {
            CloseAll();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }

        /// <summary>Makes a failing Debug.Assert of the parts' code fail the test.</summary>
        protected sealed class ThrowingTraceListener : TraceListener, IDisposable
        {
            public ThrowingTraceListener() { Trace.Listeners.Add(this); }
            public override void Fail(string message, string detailMessage) => throw new InvalidOperationException("Assertion failed: " + message);
            public override void Write(string message) { }
            public override void WriteLine(string message) { }
            void IDisposable.Dispose() => Trace.Listeners.Remove(this);
        }
    }
}
