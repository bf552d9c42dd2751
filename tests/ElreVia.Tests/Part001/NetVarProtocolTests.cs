/*
 * Builds applications holding network variable lists, either through one Program.Run with host
 * options or through AddList and the base class helpers. It then reads the language model the
 * build kept for Dev.Plc.App. The first test checks the generated data item table, the sender and
 * receiver blocks, the manager instance for the task, and the calls added at task start and task
 * end. The other tests check build errors: a string larger than the packet, a list identifier used
 * twice, and a protocol that no library serves, each reported at its application or list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.GVLObject;
using PELTELOR.ElreVia.HostProgram;
using Xunit;

namespace ElreVia.Tests.Part001
{
    /// <summary>Network variable lists below Dev > Plc > App, built as the host program builds.</summary>
    public class NetVarProtocolTests : Part027.TaskConfigTestBase
    {
        /// <summary>IEC names are case-insensitive; the stand-in compiler gives signature and variable names upper-cased.</summary>
        private const StringComparison IgnoreCase = StringComparison.OrdinalIgnoreCase;

        /// <summary>
        /// Kept models are keyed by the project handle and the application's GUID joined with a
        /// colon. The value is looked up again on every read, so it shows the latest build.
        /// </summary>
        private string AppModel => LanguageModelMgr.KeptLanguageModels[Project.Handle + ":" + Find("Dev.Plc.App")];

        /// <summary>
        /// Adds a NetVarObject under Dev.Plc.App, then sets its sender flag, settings string and
        /// declaration in one Set. stVariables is wrapped in a single VAR_GLOBAL block, so it must
        /// hold bare declarations such as "a: INT;".
        /// </summary>
        private void AddList(string stName, bool bSender, string stSettings, string stVariables)
        {
            Projects.Add(Project.Handle, "NetVarObject", "Dev.Plc.App", stName);
            Set("Dev.Plc.App." + stName, o =>
            {
                var list = (NetVarObject)o;
                list.IsSender = bSender;
                list.Settings = stSettings;
                list.Declaration = "VAR_GLOBAL " + stVariables + " END_VAR";
            });
        }

        [Fact]
        public void ListsMadeWithTheHostOptionsBuildIntoDeclarationsAndTaskCodeOfTheApplication()
        {
            // These files hold the declarations that --st reads. "-" in place of an implementation
            // file leaves that part as it is.
            string stTx = Path.Combine(Folder, "tx.txt"), stRx = Path.Combine(Folder, "rx.txt");
            File.WriteAllText(stTx, "VAR_GLOBAL\n\ta: INT;\n\tb: REAL;\nEND_VAR\n");
            File.WriteAllText(stRx, "VAR_GLOBAL\n\tc: BOOL;\nEND_VAR\n");
            var output = new StringWriter();
            TextWriter saved = Console.Out;
            Console.SetOut(output);
            int nExit;
            try
            {
                // The options run in order: the project and the device, PLC, application, task
                // configuration and MainTask objects first; then each list is added, its
                // properties set and its declaration replaced; the build comes last. Tx keeps
                // IsSender as created and ends up the only sender, so Rx has to set
                // IsSender=false.
                nExit = Program.Run(new[] { "--project", Path.Combine(Folder, "p.project"), "--add", "Device", "", "Dev", "--add", "PlcLogic", "Dev", "Plc",
                    "--add", "ApplicationObject", "Dev.Plc", "App", "--add", "TaskConfigObject", "Dev.Plc.App", "TaskConfig",
                    "--add", "TaskObject", "Dev.Plc.App.TaskConfig", "MainTask",
                    "--add", "NetVarObject", "Dev.Plc.App", "Tx", "--set", "Dev.Plc.App.Tx", "Settings=ListIdentifier=1;Task=MainTask", "--st", "Dev.Plc.App.Tx", stTx, "-",
                    "--add", "NetVarObject", "Dev.Plc.App", "Rx", "--set", "Dev.Plc.App.Rx", "IsSender=false", "--set", "Dev.Plc.App.Rx", "Settings=ListIdentifier=2;Task=MainTask",
                    "--st", "Dev.Plc.App.Rx", stRx, "-", "--run", "build" });
            }
            finally
            {
                Console.SetOut(saved);
            }
            // Run opened its own primary project, so Project is read again before AppModel uses
            // its handle.
            Project = Projects.Primary;

            Assert.Equal(0, nExit);
            Assert.Contains("Build: 0 error(s)", output.ToString());
            string stModel = AppModel;
            Assert.Contains("name=\"__NetVars_UDP\"", stModel);
            // The table has three items: a and b of Tx, then c of Rx, which gives indices 0 to 2.
            Assert.Contains("DataItems_UDP: ARRAY[0..2] OF NetVarDataItem := [", stModel, IgnoreCase);
            // An INT takes 2 bytes.
            Assert.Contains("(pAddress := ADR(a), nDataLen := 2, siType := ", stModel, IgnoreCase);
            Assert.Contains("TxPDOs_UDP: ARRAY[0..0] OF NetVarSender", stModel, IgnoreCase);
            // The manager is named from the protocol, the task and an index, and it points at the
            // one sender block.
            Assert.Contains("NetVarManager_UDP_MainTask_0: NetVarManager := (nNetVarPDO_Tx := 0, pNetVarPDO_Tx := ADR(TxPDOs_UDP[0])", stModel, IgnoreCase);
            // Neither the packet size nor the port is in the settings strings, so 256 and 1202 are
            // the values the build uses when none is given.
            Assert.Contains("uiPacketSize := 256", stModel, IgnoreCase);
            Assert.Contains("wPort := 1202", stModel, IgnoreCase);
            // The receivers get the receiver block's library parameters, not the sender's.
            string stRxPdos = stModel.Substring(stModel.IndexOf("RxPDOs_UDP:", StringComparison.Ordinal));
            // The slice runs from RxPDOs_UDP: up to the next NetVarManager_, so the checks below
            // see only the receiver blocks.
            stRxPdos = stRxPdos.Substring(0, stRxPdos.IndexOf("NetVarManager_", IgnoreCase));
            // Rx's c is the third data item, after a and b of Tx.
            Assert.Contains("pDataItems := ADR(DataItems_UDP[2])", stRxPdos, IgnoreCase);
            Assert.Contains("tMinGap := T#0MS", stRxPdos, IgnoreCase);
            Assert.DoesNotContain("sAddress", stRxPdos);
            // The manager receives at the start of MainTask and sends at its end.
            Assert.Contains("<task-start-code task=\"MainTask\"><body>NetVarManager_UDP_MainTask_0.Receive();</body></task-start-code>", stModel, IgnoreCase);
            Assert.Contains("<task-end-code task=\"MainTask\"><body>NetVarManager_UDP_MainTask_0.Send();</body></task-end-code>", stModel, IgnoreCase);
        }

        [Fact]
        public void StringsTakeTheirDeclaredLengthAndOneLargerThanThePacketIsAnErrorAtTheApplication()
        {
            CreateProject(true, "MainTask");
            AddList("Tx", true, "ListIdentifier=1;Task=MainTask", "s: STRING(100); w: WSTRING(10);");

            Assert.DoesNotContain(StandInBuildCommand.Build(Project.Handle, null), m => m.Severity == Severity.Error);
            // A string's length appears negated. STRING(100) takes 100 characters plus a
            // terminator, 101 bytes. WSTRING(10) takes 11 two-byte characters, 22 bytes.
            Assert.Contains("(pAddress := ADR(s), nDataLen := -101", AppModel, IgnoreCase);
            Assert.Contains("(pAddress := ADR(w), nDataLen := -22", AppModel, IgnoreCase);

            // STRING(300) needs 301 bytes, more than the 256-byte packet.
            Set("Dev.Plc.App.Tx", o => ((NetVarObject)o).Declaration = "VAR_GLOBAL s: STRING(300); END_VAR");
            IMessage error = Assert.Single(StandInBuildCommand.Build(Project.Handle, null), m => m.Severity == Severity.Error);
            Assert.Equal("Data types larger than the packet size are not supported.", error.Text);
            // The error belongs to the application, not to the list, and the build then produces
            // no data item table at all.
            Assert.Equal(Find("Dev.Plc.App"), error.ObjectGuid);
            Assert.DoesNotContain("DataItems_UDP", AppModel);
        }

        [Fact]
        public void ListIdentifierUsedTwiceAndAProtocolWithoutLibraryAreErrorsAtTheirLists()
        {
            CreateProject(true, "MainTask");
            AddList("A", true, "ListIdentifier=1;Task=MainTask", "a: INT;");
            AddList("B", true, "ListIdentifier=1;Task=MainTask", "b: INT;");
            AddList("C", true, "ListIdentifier=3;Task=MainTask;Protocol=CAN", "c: INT;");

            IList<IMessage> errors = StandInBuildCommand.Build(Project.Handle, null).Where(m => m.Severity == Severity.Error).ToList();

            // Both lists with identifier 1 get the error. OrderBy on a bool key puts A (false)
            // before B (true), so the check does not depend on the order of the messages.
            Assert.Equal(new[] { Find("Dev.Plc.App.A"), Find("Dev.Plc.App.B") }, errors.Where(m => m.Text == "The list identifier 1 is already used.").Select(m => m.ObjectGuid).OrderBy(g => g == Find("Dev.Plc.App.B")));
            Assert.Equal(Find("Dev.Plc.App.C"), Assert.Single(errors, m => m.Text == "No network variables library serves the protocol 'CAN'.").ObjectGuid);
            // The total is two duplicate-identifier errors plus one for the CAN list.
            Assert.Equal(3, errors.Count);
        }
    }
}
