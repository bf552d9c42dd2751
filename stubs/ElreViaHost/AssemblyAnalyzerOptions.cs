// --plugininfo ASSEMBLY OUT.xml and --interfaceinfo ASSEMBLY OUT.xml: run part 016's assembly
// analyzer on a file, as the IDE does when it builds its plug-in cache. On failure the analyzer
// writes OUT.xml.exception, which is printed; the program then ends with 1. OUT.xml is replaced.
using System;
using System.IO;
using System.Reflection;

namespace PELTELOR.ElreVia.HostProgram
{
    public abstract class AssemblyAnalyzerOption : HostOption
    {
        public override int ArgumentCount => 2;

        public override bool Batch => true;

        public override string Help => Name + " ASSEMBLY OUT.xml";

        /// <summary>The analyzer's entry point and its arguments for (assembly, folder, output, exception file).</summary>
        protected abstract (string method, object[] args) Call(string assembly, string folder, string output, string exceptionFile);

        public override int Run(string[] arguments)
        {
            string assembly = Path.GetFullPath(arguments[0]);
            string output = Path.GetFullPath(arguments[1]);
            string exceptionFile = output + ".exception";
            if (File.Exists(exceptionFile))
                File.Delete(exceptionFile);
            Type analyzer = Assembly.Load("ElreVia").GetType("ELREVIA.AssemblyAnalyzer.AssemblyAnalyzer", true);
            var (method, args) = Call(assembly, Path.GetDirectoryName(assembly), output, exceptionFile);
            bool ok;
            try
            {
                ok = (bool)analyzer.GetMethod(method).Invoke(null, args);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
            if (ok)
            {
                Console.WriteLine("Wrote " + output);
                return 0;
            }
            Console.Error.WriteLine("Analysis of " + assembly + " failed: " + (File.Exists(exceptionFile) ? File.ReadAllText(exceptionFile) : "(no exception file)"));
            return 1;
        }
    }

    public class PlugInInfoOption : AssemblyAnalyzerOption
    {
        public override string Name => "--plugininfo";

        protected override (string, object[]) Call(string assembly, string folder, string output, string exceptionFile)
            => ("DumpPlugInInfo", new object[] { assembly, folder, output, exceptionFile, new string[0], false, true });
    }

    public class InterfaceInfoOption : AssemblyAnalyzerOption
    {
        public override string Name => "--interfaceinfo";

        protected override (string, object[]) Call(string assembly, string folder, string output, string exceptionFile)
            => ("DumpInterfaceChecksums", new object[] { assembly, folder, output, exceptionFile, new string[0] });
    }
}
