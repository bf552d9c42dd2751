using System;
using System.Collections;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.GVLObject;

namespace PELTELOR.ElreVia.ApplicationObject
{
	/// <summary>
	/// The network variable lists of one task that share the same settings; they get one manager
	/// block instance in the generated code.
	/// </summary>
	internal class NetVarManager
	{
		public const string PARAM_LISTIDENTIFIER = "ListIdentifier";
		public const string PARAM_TASK = "Task";
		public const string PARAM_PROTOCOL = "Protocol";
		public const string PARAM_PACKETSIZE = "PacketSize";
		public const string PARAM_UNIQUETASKID = "TaskId";
		public const string PARAM_INHIBITTIMER = "InhibitTimer";
		public const string PARAM_REPEATTIMER = "RepeatTimer";
		public const string PARAM_TIMEOUT = "TimeOut";
		public const string PARAM_CHECKSUM = "Checksum";
		public const string PARAM_ACKNOWLEDGE = "Acknowledge";

		/// <summary>Settings that must be equal for two lists to share a manager.</summary>
		private static readonly string[] s_groupingParameters = { PARAM_TASK, PARAM_PROTOCOL, PARAM_UNIQUETASKID };

		private readonly INetVarLibrary _netVarLib;
		private readonly INetVarTargetSettings _nwTS;

		public NetVarManager(INetVarProperties props, INetVarLibrary netVarLib, INetVarTargetSettings nwTS)
		{
			NetVarProperties = props;
			_netVarLib = netVarLib;
			_nwTS = nwTS;
		}

		public INetVarProperties NetVarProperties { get; private set; }

		public string TaskName
		{
			get { return GetValue(NetVarProperties, PARAM_TASK); }
		}

		public bool HasUniqueTaskId
		{
			get { return GetValue(NetVarProperties, PARAM_UNIQUETASKID).Length > 0; }
		}

		public string UniqueTaskId
		{
			get { return GetValue(NetVarProperties, PARAM_UNIQUETASKID); }
		}

		public string UniqueTaskIdMember
		{
			get { return PARAM_UNIQUETASKID; }
		}

		public IList NetVarObjects { get; } = new ArrayList();

		public ArrayList PDOListSend { get; } = new ArrayList();

		public ArrayList PDOListReceive { get; } = new ArrayList();

		public int PDOCountSend
		{
			get { return CountPDOs(PDOListSend); }
		}

		public int PDOCountReceive
		{
			get { return CountPDOs(PDOListReceive); }
		}

		public int IndexInTxPDOs { get; set; }

		public int IndexInRxPDOs { get; set; }

		/// <summary>Name of the generated manager instance, set when it is declared.</summary>
		public string VarNWMan { get; set; }

		/// <summary>True when the grouping settings and the manager block's library parameters are equal.</summary>
		public bool HasEqualSettings(INetVarProperties props)
		{
			foreach (string stName in s_groupingParameters)
			{
				if (GetValue(NetVarProperties, stName) != GetValue(props, stName))
					return false;
			}
			ISignature signManager = _netVarLib.FindNetVarManager();
			if (_netVarLib.Parameter != null)
			{
				foreach (INetVarParameter par in _netVarLib.Parameter)
				{
					if (par.Signature == signManager && GetValue(NetVarProperties, par.Name) != GetValue(props, par.Name))
						return false;
				}
			}
			return true;
		}

		/// <summary>Adds the list of the object, its variables packed into packets of the packet size.</summary>
		public bool AddObject(NetVarObject nwObject, out string stError)
		{
			stError = string.Empty;
			INetVarProperties props = nwObject.NetVarProperties;
			int nListIdentifier;
			int.TryParse(GetValue(props, PARAM_LISTIDENTIFIER), out nListIdentifier);
			int nPacketSize;
			if (!int.TryParse(GetValue(props, PARAM_PACKETSIZE), out nPacketSize) || nPacketSize <= 0)
				nPacketSize = _nwTS != null ? _nwTS.GetPackageSize(GetValue(props, PARAM_PROTOCOL)) : 0;

			NetVarPDOList pdoList = new NetVarPDOList(nListIdentifier, props);
			pdoList.InvolvedObjects.Add(nwObject);
			NetVarPDO pdo = null;
			foreach (IVariable var in nwObject.Variables ?? new IVariable[0])
			{
				NetVarVariable nwVar = new NetVarVariable(var.Name, var.Type);
				// A variable starts a new packet when it does not fit into the current one; one
				// that is larger than a packet gets a packet of its own, which Check reports.
				if (pdo == null || (pdo.Variables.Count > 0 && pdo.UsedSize + nwVar.TypeSize > pdo.PacketSize))
				{
					pdo = new NetVarPDO(nListIdentifier, pdoList.PDOs.Count, nPacketSize);
					pdoList.PDOs.Add(pdo);
				}
				pdo.Variables.Add(nwVar);
			}

			if (nwObject.IsSender)
				PDOListSend.Add(pdoList);
			else
				PDOListReceive.Add(pdoList);
			NetVarObjects.Add(nwObject);
			return true;
		}

		/// <summary>Receiving is done at the start of the task.</summary>
		public void AddTaskStartCode(ArrayList alStartCode)
		{
			if (PDOCountReceive > 0 && !string.IsNullOrEmpty(VarNWMan))
				alStartCode.Add(VarNWMan + ".Receive();");
		}

		/// <summary>Sending is done at the end of the task.</summary>
		public void AddTaskEndCode(ArrayList alEndCode)
		{
			if (PDOCountSend > 0 && !string.IsNullOrEmpty(VarNWMan))
				alEndCode.Add(VarNWMan + ".Send();");
		}

		private static int CountPDOs(ArrayList alLists)
		{
			int n = 0;
			foreach (NetVarPDOList pdoList in alLists)
				n += pdoList.PDOs.Count;
			return n;
		}

		private static string GetValue(INetVarProperties props, string stName)
		{
			string stValue;
			if (props != null && props.GetParameterValue(stName, out stValue) && stValue != null)
				return stValue.Trim();
			return string.Empty;
		}
	}
}
