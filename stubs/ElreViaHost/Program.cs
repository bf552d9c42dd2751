// The stand-in host program: loads the parts (ElreVia.dll) the way the IDE loads its plug-ins,
// creates the system instances, then runs the options of its command line in order:
// --list, --run WORDS... [-- ARGS...], and the options of the issues (HostOption classes);
// without --run it shows the main window. The open projects are closed at the end.
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;

namespace PELTELOR.ElreVia.HostProgram
{
    public static class Program
    {
        /// <summary>True when the command line asks for no window (--list, --run, ...).</summary>
        public static bool Batch { get; set; }

        [STAThread]
        public static int Main(string[] args)
        {
            try
            {
                return Run(args);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Error: " + ex.Message);
                return 2;
            }
            finally
            {
                // closing removes each project's working folder
                foreach (IProject project in Engine.Instance.Projects.Projects)
                    Projects.Guarded(project.Close);
            }
        }

        public static int Run(string[] args)
        {
            List<HostOption> options = typeof(Program).Assembly.GetTypes()
                .Where(t => typeof(HostOption).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => (HostOption)Activator.CreateInstance(t)).ToList();
            var chosen = new List<(HostOption, string[])>();
            for (int i = 0; i < args.Length; i++)
            {
                HostOption option = options.FirstOrDefault(o => o.Name == args[i]);
                if (option == null)
                {
                    Console.Error.WriteLine("Unknown option " + args[i] + ". Options: " + string.Join(" ", options.Select(o => o.Help)));
                    return 1;
                }
                string[] optionArgs;
                if (option is RunOption)
                {
                    optionArgs = args.Skip(i + 1).ToArray();
                    i = args.Length;
                }
                else
                {
                    if (option.ArgumentCount > args.Length - i - 1)
                    {
                        Console.Error.WriteLine(option.Name + " needs " + option.ArgumentCount + " argument(s)");
                        return 1;
                    }
                    optionArgs = args.Skip(i + 1).Take(option.ArgumentCount).ToArray();
                    i += option.ArgumentCount;
                }
                chosen.Add((option, optionArgs));
            }
            Batch = chosen.Any(c => c.Item1.Batch);
            Core.MessageService.Interactive = false;
            ComponentModel.Singleton.InitializeSystemInstances();
            // In batch the engine has no frame: the parts' own guards take their batch path. The
            // frame comes back when the options are done (the engine is shared in one process).
            IFrame frame = Engine.Instance.Frame;
            if (Batch)
                Engine.Instance.Frame = null;
            try
            {
                foreach (var (option, optionArgs) in chosen.OrderBy(c => c.Item1.Order))
                {
                    int result = option.Run(optionArgs);
                    if (result != 0)
                        return result;
                }
            }
            finally
            {
                Engine.Instance.Frame = frame;
            }
            if (!Batch)
                return MainWindow.ShowMainWindow();
            return 0;
        }
    }
}
