using System;
using System.IO;
using System.Text;
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.GVLObject;
using PELTELOR.ElreVia.HostProgram;
using Xunit;

namespace ElreVia.Tests.Part001
{
    [Collection("Projects")]
    public class NetVarProtocolTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ElreVia.Tests.Part001." + Guid.NewGuid().ToString("N"));
        /// <summary>IEC names are case-insensitive; the stand-in compiler gives signature and variable names upper-cased.</summary>
        private const StringComparison IgnoreCase = StringComparison.OrdinalIgnoreCase;
        private readonly StandInNetVarLibrary _lib = new StandInNetVarLibrary();
        private readonly ApplicationObject _app;

        public NetVarProtocolTests()
        {
            Directory.CreateDirectory(_folder);
            IProject project = Projects.OpenOrCreate(Path.Combine(_folder, "p.project"));
            Projects.Add(project.Handle, "Device", "", "Dev");
            Projects.Add(project.Handle, "PlcLogic", "Dev", "Plc");
            Guid app = Projects.Add(project.Handle, "ApplicationObject", "Dev.Plc", "App");
            _app = (ApplicationObject)Projects.ObjectManager.GetObjectToRead(project.Handle, app).Object;
        }

        private static NetVarObject List(bool bSender, int nListId, string stVariables, string stPacketSize = null)
        {
            var props = new NetVarProperties { ["ListIdentifier"] = nListId.ToString(), ["Task"] = "MainTask" };
            if (stPacketSize != null)
                props["PacketSize"] = stPacketSize;
            return new NetVarObject { IsSender = bSender, ObjectGuid = Guid.NewGuid(), NetVarProperties = props, Variables = StandInNetVarLibrary.Variables("VAR_GLOBAL " + stVariables + " END_VAR") };
        }

        private (string, string) Generate(params NetVarObject[] lists)
        {
            var protocol = new NetVarProtocol("UDP", _lib, _lib, false, false);
            foreach (NetVarObject list in lists)
                Assert.True(protocol.AddObject(list, out string stError), stError);
            var sbInterface = new StringBuilder();
            var sbErrors = new StringBuilder();
            protocol.AddGlobalDefinitions(_app, sbInterface, sbErrors);
            return (sbInterface.ToString(), sbErrors.ToString());
        }

        [Fact]
        public void SenderAndReceiverListGiveDataItemsPdosDiagnosisAndManager()
        {
            var (stInterface, stErrors) = Generate(List(true, 1, "a: INT; b: REAL;"), List(false, 2, "c: BOOL;"));

            Assert.Equal(string.Empty, stErrors);
            Assert.Contains("DataItems_UDP: ARRAY[0..2] OF NetVarDataItem := [", stInterface, IgnoreCase);
            Assert.Contains("(pAddress := ADR(a), nDataLen := 2, siType := ", stInterface, IgnoreCase);
            Assert.Contains("NetVarTxDiag_UDP: ", stInterface, IgnoreCase);
            Assert.Contains("NetVarRxDiag_UDP: ", stInterface, IgnoreCase);
            Assert.Contains("TxPDOs_UDP: ARRAY[0..0] OF NetVarSender", stInterface, IgnoreCase);
            Assert.Contains("NetVarManager_UDP_MainTask_0: NetVarManager := (nNetVarPDO_Tx := 0, pNetVarPDO_Tx := ADR(TxPDOs_UDP[0])", stInterface, IgnoreCase);
            Assert.Contains("wPort := 1202", stInterface, IgnoreCase);
            // The receivers get the receiver block's library parameters, not the sender's.
            string stRx = stInterface.Substring(stInterface.IndexOf("RxPDOs_UDP:", StringComparison.Ordinal));
            stRx = stRx.Substring(0, stRx.IndexOf("NetVarManager_", IgnoreCase));
            Assert.Contains("pDataItems := ADR(DataItems_UDP[2])", stRx, IgnoreCase);
            Assert.Contains("tMinGap := T#0MS", stRx, IgnoreCase);
            Assert.DoesNotContain("sAddress", stRx);
        }

        [Fact]
        public void ListWithDataLargerThanThePacketGivesTheError()
        {
            var (stInterface, stErrors) = Generate(List(true, 1, "s: STRING;", "64"));

            Assert.Contains("{error 'Data types larger than the packet size are not supported.'}", stErrors);
            Assert.Contains("{messageguid '" + _app.MetaObject.ObjectGuid + "'}", stErrors);
            Assert.DoesNotContain("DataItems_UDP", stInterface);
        }

        public void Dispose()
        {
            foreach (IProject project in Engine.Instance.Projects.Projects)
                project.Close();
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }
    }
}
