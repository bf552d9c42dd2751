// Stand-in for the IDE's network-variables library of the UDP protocol (PELTELOR.ElreVia.GVLObject):
// the signatures of its manager, sender and receiver blocks, data item and diagnosis types, parsed
// by the stand-in compiler from their IEC declarations; its library parameters (Port of the
// manager, BroadcastAddress of the sender, MinGap of the receiver); and the protocol's target
// limits (packet size 256 bytes, 8 senders and 8 receivers). Registered as the protocol "UDP".
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.GVLObject
{
    [TypeGuid("{8d1f6b23-4e70-4c95-b2a8-5f03c7e91d46}")]
    public class StandInNetVarLibrary : INetVarLibrary, INetVarTargetSetting2, INetVarProtocolProvider
    {
        private const string Manager = "FUNCTION_BLOCK NetVarManager VAR_INPUT nNetVarPDO_Rx: INT; pNetVarPDO_Rx: POINTER TO NetVarReceiver; nNetVarPDO_Tx: INT; pNetVarPDO_Tx: POINTER TO NetVarSender; bByteSwap: BOOL; uiPacketSize: UINT; wPort: WORD; END_VAR END_FUNCTION_BLOCK";
        private const string Sender = "FUNCTION_BLOCK NetVarSender VAR_INPUT nIndex: INT; nSubIndex: INT; InhibitTimer: TIME; RepeatTimer: TIME; pDataItems: POINTER TO NetVarDataItem; nDataItems: INT; bWithChecksum: BOOL; byChecksum: BYTE; bWithAcknowledge: BOOL; pbExpression: POINTER TO BOOL; pNetVarPDO_Tx_Diagnosis: POINTER TO NetVarTxDiag; sAddress: STRING; END_VAR END_FUNCTION_BLOCK";
        private const string Receiver = "FUNCTION_BLOCK NetVarReceiver VAR_INPUT nIndex: INT; nSubIndex: INT; nDataItems: INT; pDataItems: POINTER TO NetVarDataItem; TimeOut: TIME; byChecksum: BYTE; pNetVarPDO_Rx_Diagnosis: POINTER TO NetVarRxDiag; tMinGap: TIME; END_VAR END_FUNCTION_BLOCK";
        private const string DataItem = "TYPE NetVarDataItem : STRUCT pAddress: POINTER TO BYTE; nDataLen: INT; siType: SINT; END_STRUCT END_TYPE";
        private const string TxDiag = "TYPE NetVarTxDiag : STRUCT nCounter: UDINT; END_STRUCT END_TYPE";
        private const string RxDiag = "TYPE NetVarRxDiag : STRUCT nCounter: UDINT; END_STRUCT END_TYPE";

        private readonly ISignature _manager = Parse(Manager, "NetVarManager");
        private readonly ISignature _sender = Parse(Sender, "NetVarSender");
        private readonly ISignature _receiver = Parse(Receiver, "NetVarReceiver");
        private readonly ISignature _dataItem = Parse(DataItem, "NetVarDataItem");
        private readonly ISignature _txDiag = Parse(TxDiag, "NetVarTxDiag");
        private readonly ISignature _rxDiag = Parse(RxDiag, "NetVarRxDiag");

        public string ProtocolName => "UDP";
        public INetVarLibrary Library => this;
        public INetVarTargetSettings TargetSettings => this;

        public string LibraryName => "NetVarUdp, 3.5.0.0 (System)";

        public INetVarParameter[] Parameter => new INetVarParameter[]
        {
            new Param(_manager, "Port", "1202", "WORD", "wPort"),
            new Param(_sender, "BroadcastAddress", "255.255.255.255", "STRING", "sAddress"),
            new Param(_receiver, "MinGap", "T#0MS", "TIME", "tMinGap"),
        };

        public ISignature FindNetVarManager() => _manager;
        public ISignature FindTxFB() => _sender;
        public ISignature FindRxFB() => _receiver;
        public ISignature FindDataItemDUT() => _dataItem;
        public ISignature FindTxDiagnosis() => _txDiag;
        public ISignature FindRxDiagnosis() => _rxDiag;

        /// <summary>
        /// The interface takes a protocol name, but these three methods ignore stProtocol and give
        /// the same limits whatever protocol is asked for.
        /// </summary>
        public int GetPackageSize(string stProtocol) => 256;
        public int GetMaxNumSender(string stProtocol) => 8;
        public int GetMaxNumReceiver(string stProtocol) => 8;

        /// <summary>The variables of a declaration such as "VAR_GLOBAL a: INT; s: STRING; END_VAR".</summary>
        public static IVariable[] Variables(string stDeclaration) => Parse(stDeclaration, "NetVarList").All;

        private static ISignature Parse(string stDeclaration, string stName)
            => StandInDeclarationParser.Parse(stDeclaration, stName, 0, Guid.Empty, 0, null);

        private sealed class Param : INetVarParameter
        {
            public Param(ISignature signature, string stName, string stDefault, string stType, string stVariable)
            {
                Signature = signature;
                Name = stName;
                DefaultValue = stDefault;
                Type = stType;
                VariableName = stVariable;
            }

            public ISignature Signature { get; }
            public string Name { get; }
            public string DefaultValue { get; }
            public string Type { get; }
            public string VariableName { get; }
        }
    }

    /// <summary>Settings of a network variable list by name (a stand-in of the list's properties).</summary>
    public class NetVarProperties : Dictionary<string, string>, INetVarProperties
    {
        public NetVarProperties() : base(StringComparer.OrdinalIgnoreCase) { }

        public bool GetParameterValue(string stName, out string stValue) => TryGetValue(stName, out stValue);
    }
}
