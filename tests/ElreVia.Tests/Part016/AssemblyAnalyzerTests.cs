/*
 * Tests the assembly analyzer through the host program's command-line options and through its
 * static entry points, writing XML descriptions of built assemblies into a temporary folder. The
 * constructor creates a fresh folder for each test and Dispose deletes it, so no output carries
 * over from one test to the next. RunHost picks the option object from the first argument and
 * hands it the remaining arguments, so the plug-in run and the interface run go through the same
 * path. Failures are checked through the return code, the boolean results and a side file whose
 * name is the output path plus an exception suffix.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ELREVIA.AssemblyAnalyzer;
using PELTELOR.ElreVia.HostProgram;
using Xunit;

namespace ElreVia.Tests.Part016
{
    public class AssemblyAnalyzerTests : IDisposable
    {
        /// <summary>
        /// The Guid suffix gives each test instance its own folder, so repeated or parallel runs
        /// never share output files.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "ElreVia016_" + Guid.NewGuid().ToString("N"));
        // The build's output folder (the test runner may load shadow copies from elsewhere).
        private static readonly string PartsDll = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ElreVia.dll");
        /// <summary>
        /// Both paths are resolved against the base directory, so the assemblies analysed are the
        /// copies that sit next to the test assembly.
        /// </summary>
        private static readonly string HostDll = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ElreVia.Host.dll");

        public AssemblyAnalyzerTests() { Directory.CreateDirectory(_dir); }

        public void Dispose() { Directory.Delete(_dir, true); }

        /// <summary>Runs the host program's option as the command line would (its messages go to the test's console).</summary>
        private static int RunHost(params string[] args)
        {
            // Any first argument other than --plugininfo falls through to the interface option, so
            // an unknown option name runs the interface path instead of failing.
            HostOption option = args[0] == "--plugininfo" ? new PlugInInfoOption() : (HostOption)new InterfaceInfoOption();
            // The option does not receive its own name: ("--plugininfo", dll, out.xml) reaches Run
            // as (dll, out.xml).
            return option.Run(args.Skip(1).ToArray());
        }

        [Fact]
        public void PlugInInfoListsTheTypeGuidsAndTheInterfaceComponent()
        {
            string output = Path.Combine(_dir, "info.xml");
            Assert.Equal(0, RunHost("--plugininfo", PartsDll, output));
            XElement info = XDocument.Load(output).Root;
            Assert.Equal("PlugInInformation", info.Name.LocalName);
            Assert.Equal("144e8de6-8329-40e4-aec6-a3b3f51bb5f3", info.Element("Name").Element("Guid").Value);
            XElement type = info.Element("TypeInfos").Elements("TypeInformation")
                .Single(t => t.Element("TypeGuid").Value == "2abb5429-ae01-4f1e-b2ef-8c7b0de49c60");
            Assert.Equal("PELTELOR.ElreVia.VisualObject.VisualizationClientInstantiationBehaviour", type.Element("TypeName").Value);
            Assert.Equal(new[] { "UseDefault=0", "Activated=1", "Deactivated=2" },
                type.Descendants("EnumMember").Select(m => m.Attribute("Name").Value + "=" + m.Attribute("Value").Value));
            // Only types with a TypeGuid are reported for a plug-in.
            Assert.DoesNotContain(info.Element("TypeInfos").Elements(), t => t.Element("TypeGuid").Value == Guid.Empty.ToString());
            // The host assembly is matched only by the start of its full name, because the version
            // and key parts after the comma depend on the build.
            Assert.Contains(info.Element("InterfaceComponents").Elements(), c => c.Element("Name").Value.StartsWith("ElreVia.Host, "));
            Assert.Empty(info.Element("FailedDependencies").Elements());
        }

        [Fact]
        public void InterfaceInfoWritesChecksumsOfReleasedTypes()
        {
            string output = Path.Combine(_dir, "itf.xml");
            // an older, longer file is replaced
            Assert.Equal(0, RunHost("--plugininfo", PartsDll, output));
            Assert.Equal(0, RunHost("--interfaceinfo", PartsDll, output));
            var types = XDocument.Load(output).Root.Element("TypeInfos").Elements("TypeInformation").ToList();
            XElement visitor2 = types.Single(t => t.Element("TypeName").Value == "PELTELOR.ElreVia.CFCObject.ICFCItemVisitor2");
            Assert.Equal("Interface", visitor2.Element("Checksum").Attribute("kind").Value);
            Assert.Equal(new[] { "PELTELOR.ElreVia.CFCObject.ICFCItemVisitor" }, visitor2.Element("ItfTypes").Elements().Select(e => e.Value));
            // A class checksum is the member list; types that are not released get none.
            XElement args = types.Single(t => t.Element("TypeName").Value == "PELTELOR.ElreVia.CFCObject.CFCItemEventArgs");
            Assert.Contains("member: System.Void .ctor(PELTELOR.ElreVia.CFCObject.ICFCItem), item", args.Element("Checksum").Value);
            // A type that is not released has no Checksum element at all, so Element returns null
            // rather than an empty element.
            Assert.Null(types.Single(t => t.Element("TypeName").Value == "PELTELOR.ElreVia.VisualObject.eDefaultInputSetting").Element("Checksum"));
        }

        [Fact]
        public void FileThatIsNoAssemblyWritesTheExceptionFile()
        {
            string bad = Path.Combine(_dir, "bad.dll");
            File.WriteAllText(bad, "no assembly");
            string output = Path.Combine(_dir, "bad.xml");
            // A text file cannot be loaded as an assembly, so the option returns 1 instead of 0.
            Assert.Equal(1, RunHost("--plugininfo", bad, output));
            // The side file starts with a short prefix, a bar and the exception's full type name,
            // and the XML output itself is never created.
            Assert.StartsWith("BIFE|System.BadImageFormatException", File.ReadAllText(output + ".exception"));
            Assert.False(File.Exists(output));
            // The static entry point reports the same failure by returning false. Here its last
            // argument is null.
            Assert.False(AssemblyAnalyzer.DumpInterfaceChecksums(bad, _dir, output, output + ".exception", null));
        }

        [Fact]
        public void BundleOfInterfaceComponentsSkipsMissingFilesAndFailsOnDuplicates()
        {
            string output = Path.Combine(_dir, "bundle.xml"), exception = Path.Combine(_dir, "bundle.exc");
            // A path that does not exist is skipped without failing the bundle, so the bundle
            // holds a single component, the one for the host assembly.
            Assert.True(AssemblyAnalyzer.DumpInterfaceComponentsBundle(new[] { HostDll, Path.Combine(_dir, "missing.dll") }, _dir, output, exception));
            Assert.Single(XDocument.Load(output).Root.Elements("InterfaceComponent"));
            // Listing the same assembly twice makes the call return false and write an
            // ArgumentException into the exception file. The output path from the first call is
            // reused.
            Assert.False(AssemblyAnalyzer.DumpInterfaceComponentsBundle(new[] { HostDll, HostDll }, _dir, output, exception));
            Assert.Contains("ArgumentException", File.ReadAllText(exception));
        }

        [Fact]
        public void KeyTokensAndOldStyleNames()
        {
            var mscorlib = typeof(object).Assembly.GetName();
            // The token derived from the full public key must match the token the runtime reports,
            // and the two are compared in their hex form.
            Assert.Equal(Helper.ToHexToken(mscorlib.GetPublicKeyToken()), Helper.ToHexToken(Helper.GetKeyTokenFromFullKey(mscorlib.GetPublicKey())));
            Assert.True(Helper.IsFrameworkKeyToken(mscorlib));
            // An empty token is written as the text null rather than as an empty string.
            Assert.Equal("null", Helper.ToHexToken(new byte[0]));
            Assert.Equal("System.Collections.Generic.List`1[[Ns.A]]", Helper.ConvertTypeToOldStyle("[.assembly mscorlib] System.Collections.Generic.List`1[[[.assembly X, Version=1.0.0.0] Ns.A]]"));
            // Only the bracketed argument list is removed; the arity suffix `1 stays on the name.
            Assert.Equal("System.Collections.Generic.List`1", Helper.RemoveGenericArguments("System.Collections.Generic.List`1[[Ns.A]]"));
        }
    }
}
