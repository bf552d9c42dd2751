/*
 * Collects the network-variable objects of one protocol into managers that share equal settings,
 * then writes the global declarations that the runtime library needs to send and receive them.
 * AddObject does the grouping, applies the target's sender and receiver limits, and starts a new
 * manager when no existing one has equal settings. AddGlobalDefinitions runs a fixed pipeline:
 * Init resolves and validates the library signatures, Check rejects conflicting identifiers and
 * unusable sizes, and then the data-item array, the two diagnosis arrays, the Tx and Rx PDO arrays
 * and one manager instance per manager are appended in that order. Later steps read indices and
 * names that earlier steps store on the PDOs and managers, so the order cannot be changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.GVLObject;
using PELTELOR.ElreVia.TaskConfig;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.ApplicationObject;

namespace PELTELOR.ElreVia.ApplicationObject
{
	/// <summary> Netvarprotocol One Instance Per Protokoll (there will be only one instance, holding all netvarobjects)</summary>	

	public class NetVarProtocol
	{
		#region Propterties and Methods

		/// <summary>
		/// Used as the suffix of every generated variable name, after spaces and dots are replaced
		/// by underscores.
		/// </summary>
		public string ProtocolName
		{
			get { return _stProtocolName; }
		}

		/// <summary>
		/// Recomputed on each read as the sum over all managers, so it reflects objects added up to
		/// that moment.
		/// </summary>
		private int PDOCountSend
		{
			get
			{
				int nCountPDOSend = 0;

				foreach (NetVarManager mgr in _alNetVarManager)
				{
					nCountPDOSend += mgr.PDOCountSend;
				}

				return nCountPDOSend;
			}
		}

		/// <summary>
		/// Receive counterpart of PDOCountSend, summed the same way over all managers.
		/// </summary>
		private int PDOCountReceive
		{
			get
			{
				int nCountPDOReceive = 0;

				foreach (NetVarManager mgr in _alNetVarManager)
				{
					nCountPDOReceive += mgr.PDOCountReceive;
				}
				return nCountPDOReceive;
			}
		}

		/// <summary>Constructor of a NetvarProtocolCounter</summary>
        /// <param name="stProtocolName">Name of the protocol</param>
		/// <param name="nwTS">Netvars target settings</param>
        /// <param name="netVarLib">Netvars plugin library</param>
		public NetVarProtocol(string stProtocolName, INetVarTargetSettings nwTS, INetVarLibrary netVarLib, bool bMotorolaByteOrder, bool bPassPacketSizeToLib)
        {
            // Only stores its arguments; the library signatures stay null until Init runs from
            // AddGlobalDefinitions.
            _stProtocolName = stProtocolName;
            _nwTS = nwTS;
            _netVarLib = netVarLib;
            _bMotorolaByteOrder = bMotorolaByteOrder;
            _bPassPacketSizeToLib = bPassPacketSizeToLib;
        }

		/// <summary>Adds NetvarObject, looks if it is already implemented</summary>
		/// <param name="nwObject">NetVarobject</param>
		/// <param name="stError">Error object</param>
		public bool AddObject(NetVarObject nwObject, out string stError)
		{
			// The counters grow before the limit test, so they count every object offered to this
			// protocol.
			if (nwObject.IsSender)
				_nSenderCount++;
			else
				_nReceiverCount++;
			
			// Limits apply only when the target settings also implement INetVarTargetSetting2;
			// otherwise any number of senders and receivers is accepted.
			if ((_nwTS as INetVarTargetSetting2) != null)
			{
				INetVarTargetSetting2 ts = (_nwTS as INetVarTargetSetting2);

				// The limit is compared after the increment, so a maximum of 4 accepts the fourth
				// sender and rejects the fifth.
				if (_nSenderCount > ts.GetMaxNumSender(_stProtocolName))
				{
					stError = Helper.I18N("MaxNumOfSenderReached", ts.GetMaxNumSender(_stProtocolName));
					return false;
				}
				if (_nReceiverCount > ts.GetMaxNumReceiver(_stProtocolName))
				{
					stError = Helper.I18N("MaxNumOfReceiverReached", ts.GetMaxNumReceiver(_stProtocolName));
					return false;
				}
			}
			INetVarProperties netVarProperties = nwObject.NetVarProperties;
			// The first manager with equal settings takes the object, so no two managers ever hold
			// equal settings through this path.
			foreach (NetVarManager mgr in _alNetVarManager)
			{
				if (mgr.HasEqualSettings(netVarProperties))
				{
					//Here we are handling objects with equal properties, e.g. one variable with
					//unique variable-id and more than that with the same cycle time and channel. But,
					//with respect to the peer all of them would be concretized with one variable-id.
					//If some of the variables are accessed from e.g. IEC-Tasks we will end up with
					//overlapping variables. (In the browser for the peer we will see the variable
					//twice).
					return mgr.AddObject(nwObject, out stError);
				}
			}

			// The new manager is kept only if it accepted the object, so a failed add leaves no
			// empty manager in the list.
			NetVarManager netVarMgr = new NetVarManager(netVarProperties, _netVarLib, _nwTS);
			if (netVarMgr.AddObject(nwObject, out stError) == false)
				return false;
			_alNetVarManager.Add(netVarMgr);
			return true;
		}

		/// <summary>Adding Task-Start Code</summary>
		/// <param name="stTaskName">Task-Name</param>
		/// <param name="alStartCode">Start-Code</param>
		public void AddTaskStartCode(string stTaskName, ArrayList alStartCode)
		{
			// Forwards the code to every manager of that task; when no manager has that task name,
			// nothing happens.
			foreach (NetVarManager mgr in _alNetVarManager)
			{
				if (mgr.TaskName == stTaskName)
					mgr.AddTaskStartCode(alStartCode);
			}
		}

		/// <summary>Adding Task-End Code</summary>
		/// <param name="stTaskName">Task-Name</param>
		/// <param name="alEndCode">End-Code</param>
		public void AddTaskEndCode(string stTaskName, ArrayList alEndCode)
		{
			// Same matching rule as AddTaskStartCode, applied to the code run at the end of the
			// task.
			foreach (NetVarManager mgr in _alNetVarManager)
			{
				if (mgr.TaskName == stTaskName)
					mgr.AddTaskEndCode(alEndCode);
			}
		}
		
		/// <summary>Generates Definition-Codes, stores those in the interface buffer</summary>
		/// <param name="sbInterface">Buffer for interface</param>
		/// <param name="sbErrors">Buffer for errors</param>
		public void AddGlobalDefinitions(ApplicationObject appl, StringBuilder sbInterface, StringBuilder sbErrors)
		{
			sbInterface.Append("\t" + NetVarLanguageModel.GetMessageGuidPragma(appl.MetaObject.ObjectGuid));

			string stError;
			// Init fills the signature fields that every later generation step reads, so it must
			// succeed before anything else is written.
			if (Init(out stError) == false)
			{
				sbErrors.Append("\r\n" + NetVarLanguageModel.GetMessageGuidPragma(appl.MetaObject.ObjectGuid));
				sbErrors.Append("\r\n" + NetVarLanguageModel.GetErrorPragma(stError));
				return;
			}
			if (Check(sbErrors, appl.MetaObject.ObjectGuid) == false)
				return;
			// A protocol whose managers hold no PDOs in either direction produces no arrays and no
			// manager instances.
			if (PDOCountSend == 0 && PDOCountReceive == 0)
				return;

			// Must run before the PDO arrays are built, because it stores each PDO's start index
			// in the data-item array through SetIndexInDataItems.
			string stVarDataItems = AddDataItemInit(sbInterface);
			string stVarNameDiagnosisArrayTx = AddTxDiagnosis(sbInterface);
			string stVarNameDiagnosisArrayRx = AddRxDiagnosis(sbInterface);

			// AddTxPDOs and AddRxPDOs also set IndexInTxPDOs and IndexInRxPDOs on each manager,
			// which DefineNetVarManager needs to point into these arrays.
			string stVarNameTxPDOArray = AddTxPDOs(sbInterface, stVarDataItems, stVarNameDiagnosisArrayTx);
			string stVarNameRxPDOArray = AddRxPDOs(sbInterface, stVarDataItems, stVarNameDiagnosisArrayRx);

			DefineNetVarManager(sbInterface, stVarNameTxPDOArray, stVarNameRxPDOArray);
		}
		#endregion

		#region Check
		/// <summary>
		/// Resolves the six library signatures and then checks that the required components exist;
		/// every failure returns the same InvalidNetVarLibrary text, formatted with the library
		/// name.
		/// </summary>
		private bool Init(out string stError)
		{
			stError = string.Empty;

			_signNetVarManager = _netVarLib.FindNetVarManager();
			if (_signNetVarManager == null)
			{
				stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "InvalidNetVarLibrary");
				stError = string.Format(stError, _netVarLib.LibraryName);
				return false;
			}

			_signTxFB = _netVarLib.FindTxFB();
			if (_signTxFB == null)
			{
				stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "InvalidNetVarLibrary");
				stError = string.Format(stError, _netVarLib.LibraryName);
				return false;
			}

			_signRxFB = _netVarLib.FindRxFB();
			if (_signRxFB == null)
			{
				stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "InvalidNetVarLibrary");
				stError = string.Format(stError, _netVarLib.LibraryName);
				return false;
			}

			_signDataItem = _netVarLib.FindDataItemDUT();
			if (_signDataItem == null)
			{
				stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "InvalidNetVarLibrary");
				stError = string.Format(stError, _netVarLib.LibraryName);
				return false;
			}

			_signDiagnosisTx = _netVarLib.FindTxDiagnosis();
			if (_signDiagnosisTx == null)
			{
				stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "InvalidNetVarLibrary");
				stError = string.Format(stError, _netVarLib.LibraryName);
				return false;
			}

			_signDiagnosisRx = _netVarLib.FindRxDiagnosis();
			if (_signDiagnosisRx == null)
			{
				stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "InvalidNetVarLibrary");
				stError = string.Format(stError, _netVarLib.LibraryName);
				return false;
			}

			// These structure checks read the signatures found above, so they have to come after
			// all six null checks.
			if (CheckNetVarManagerFB() == false)
			{
				stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "InvalidNetVarLibrary");
				stError = string.Format(stError, _netVarLib.LibraryName);
				return false;
			}
			if (CheckDataItemDUT() == false)
			{
				stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "InvalidNetVarLibrary");
				stError = string.Format(stError, _netVarLib.LibraryName);
				return false;
			}
			if (CheckTxFB() == false)
			{
				stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "InvalidNetVarLibrary");
				stError = string.Format(stError, _netVarLib.LibraryName);
				return false;
			}

			if (CheckRxFB() == false)
			{
				stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "InvalidNetVarLibrary");
				stError = string.Format(stError, _netVarLib.LibraryName);
				return false;
			}
			return true;
		}

        public bool Check(StringBuilder sbErrors, Guid guidApplication)
        {
            // Keeps the unique task identifiers seen so far, so a second manager claiming the same
            // one is reported.
            Hashtable hashIds = new Hashtable();
			
			foreach (NetVarManager mgr in _alNetVarManager)
			{
				if (mgr.HasUniqueTaskId)
				{
					if (hashIds.ContainsKey(mgr.UniqueTaskId))
					{
						// The error is tied to the manager's first object when it has one,
						// otherwise to the application.
						Guid guidIdError = Guid.Empty;
						if (mgr.NetVarObjects.Count > 0)
							guidIdError = (mgr.NetVarObjects[0] as NetVarObject).ObjectGuid;

                        string stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "IdAlreadyUsedInAnotherTask");
                        stError = string.Format(stError, mgr.UniqueTaskIdMember, mgr.UniqueTaskId);
                        sbErrors.Append("\r\n" + NetVarLanguageModel.GetMessageGuidPragma(guidIdError == Guid.Empty ? guidApplication : guidIdError));
                        sbErrors.Append("\r\n" + NetVarLanguageModel.GetErrorPragma(stError));
                        return false;
					}
					else
						hashIds.Add(mgr.UniqueTaskId, string.Empty);
				}

				ArrayList alRxTx = null;
			    // Recreated for each manager, so a list identifier is compared only with the send
			    // and receive lists of the same manager.
			    Dictionary<int, NetVarPDOList> hashListIDs = new Dictionary<int, NetVarPDOList>();

				for (int nIndex = 0; nIndex < 2; nIndex++) 
				{ 
					// run twice, first for outgoing and second time for incoming PDOs
					alRxTx = mgr.PDOListSend;
					if (nIndex == 1)
						alRxTx = mgr.PDOListReceive;


					foreach (NetVarPDOList pdoList in alRxTx)
					{
						if (hashListIDs.ContainsKey(pdoList.ListIdentifier))
						{
                            // merge the two lists to give a complete error message
                            ArrayList al = new ArrayList();
                            // Both the new list's objects and those of the list that first claimed
                            // the identifier get an error, so the user sees every place involved.
                            al.AddRange(pdoList.InvolvedObjects);
                            al.AddRange(hashListIDs[pdoList.ListIdentifier].InvolvedObjects);

                            // send the error message for every variable instance
                            foreach(NetVarObject obj in al)
                            {
                                string stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "ListIdentifierAlreadyUsed");
                                stError = string.Format(stError, pdoList.ListIdentifier);
                                sbErrors.Append("\r\n" + NetVarLanguageModel.GetMessageGuidPragma(obj.ObjectGuid == Guid.Empty ? guidApplication : obj.ObjectGuid));
                                sbErrors.Append("\r\n" + NetVarLanguageModel.GetErrorPragma(stError));
                            }

                            return false;
						}
						hashListIDs.Add(pdoList.ListIdentifier, pdoList);

						foreach(NetVarPDO netVarPDO in pdoList.PDOs) 
						{
							// check all variables 
							foreach (NetVarVariable var in netVarPDO.Variables) 
							{
								// checks on each variable that the desired type size (for non strings), or the 
								// packet size of a string (if the variables' type is a string) matches the size
								// of the pdo packet.
								if (var.TypeSize > netVarPDO.PacketSize) 
								{
                                    string stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "DataTypesGreaterThanPacketSizeNotSupported");
                                    sbErrors.Append("\r\n" + NetVarLanguageModel.GetMessageGuidPragma(guidApplication));
                                    sbErrors.Append("\r\n" + NetVarLanguageModel.GetErrorPragma(stError));
                                    return false;
								}
								else if (var.TypeSize == 0) 
								{
                                    string stError = APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "NwVarsInternalError");
                                    sbErrors.Append("\r\n" + NetVarLanguageModel.GetMessageGuidPragma(guidApplication));
                                    sbErrors.Append("\r\n" + NetVarLanguageModel.GetErrorPragma(stError));
                                    return false;
								}
							}
						}
					}
				}
			}
            return true;
        }
		#endregion

		#region AdditionalFunctions
		/// <summary>
		/// Builds one data item per variable, in order manager by manager with send lists before
		/// receive lists, and declares them as one array initialized with each item's address,
		/// length and, when present, its type class.
		/// </summary>
		private string AddDataItemInit(StringBuilder sb)
		{
			int nCountDataItems = 0;

			StringBuilder sbInit = new StringBuilder();

			foreach (NetVarManager nwMgr in _alNetVarManager)
			{
				ArrayList alRxTx = null;
				for (int nIndex = 0; nIndex < 2; nIndex++) // run twice, first for outgoing and second time for incoming PDOs
				{ 
					alRxTx = nwMgr.PDOListSend;
					if (nIndex == 1)
						alRxTx = nwMgr.PDOListReceive;
					foreach (NetVarPDOList pdoList in alRxTx)
					{
						foreach (NetVarPDO pdo in pdoList.PDOs)
						{
							// Records the index of the PDO's first variable; for example, a send
							// PDO with two variables followed by a receive PDO with one gets
							// indices 0 and 2.
							pdo.SetIndexInDataItems(nCountDataItems);
							foreach (NetVarVariable nwVar in pdo.Variables)
							{
								if (nCountDataItems > 0)
									sbInit.Append(", \r\n\t\t");
								else
									sbInit.Append("\r\n\t\t");
                                sbInit.AppendFormat("({0} := ADR({1})", COMPO_PADDRESS, nwVar.VarName);

                                if (nwVar.VarType != null)
                                {
                                    int nDataLen = nwVar.TypeSize;
                                    // String and WString lengths are written as negative numbers,
                                    // so a string of size 81 becomes nDataLen := -81.
                                    if (nwVar.VarType.Class == TypeClass.String || nwVar.VarType.Class == TypeClass.WString)
                                        nDataLen *= -1;

                                    sbInit.AppendFormat(", {0} := {1}", COMPO_NDATALEN, nDataLen);
                                }

                                // siType is optional in the library structure and is written only
                                // when the signature declares it; CheckDataItemDUT does not
                                // require it.
                                if (_signDataItem[COMPO_SITYPE] != null)
                                {
                                    sbInit.AppendFormat(", {0} := {1}", COMPO_SITYPE, (int)nwVar.VarType.Class);
                                }
                                
                                sbInit.Append(")");
								nCountDataItems++;
							}
						}
					}
				}
			}
			// Without any items no initializer is written, leaving the array at its defaults.
			if (sbInit.Length > 0)
			{
				sbInit.Insert(0, " := [");
				sbInit.Append("]");		
			}

			// Turns the count into the last array index, kept at 0 for an empty list; three items
			// give ARRAY[0..2] and none gives ARRAY[0..0].
			nCountDataItems--;
			if (nCountDataItems < 0)
				nCountDataItems = 0; // at least 1

			string stVarName = PREFIX_NETVARDATAITEM + this.ProtocolName;
            // Spaces and dots are replaced so the protocol name forms a valid identifier, for
            // example "UDP v1.0" becomes DataItems_UDP_v1_0.
            stVarName = stVarName.Replace(" ","_");
            stVarName = stVarName.Replace(".","_");

			sb.Append("\t{attribute 'init_on_onlchange'}\r\n");
			sb.Append("\t"+stVarName+": ");
			sb.AppendFormat("ARRAY[0..{0}] OF {1}{2};\r\n", nCountDataItems, _signDataItem.Name, sbInit.ToString());
			return stVarName;
		}

		/// <summary>
		/// Declares one Tx diagnosis element per send PDO across all managers, with one element
		/// even when there are none.
		/// </summary>
		private string AddTxDiagnosis(StringBuilder sb)
		{
			string stVarName = PREFIX_NETVARTXDIAG + this.ProtocolName;
            stVarName = stVarName.Replace(" ", "_");
            stVarName = stVarName.Replace(".", "_");
			sb.Append("\t"+stVarName+": ");
			int nLastIndex = PDOCountSend-1;
			if (nLastIndex < 0)
				nLastIndex = 0; //at least on 
			
			sb.Append("\t{attribute 'init_on_onlchange'}\r\n");
			sb.AppendFormat("ARRAY[0..{0}] OF {1};\r\n", nLastIndex, _signDiagnosisTx.Name);
			return stVarName;
		}

		/// <summary>
		/// Declares one Rx diagnosis element per receive PDO across all managers, with one element
		/// even when there are none.
		/// </summary>
		private string AddRxDiagnosis(StringBuilder sb)
		{
			string stVarName = PREFIX_NETVARRXDIAG + this.ProtocolName;
            stVarName = stVarName.Replace(" ", "_");
            stVarName = stVarName.Replace(".", "_");
            sb.Append("\t"+stVarName+": ");
			int nLastIndex = PDOCountReceive-1;
			if (nLastIndex < 0)
				nLastIndex = 0; //at least on 

			sb.Append("\t{attribute 'init_on_onlchange'}\r\n");
			sb.AppendFormat("ARRAY[0..{0}] OF {1};\r\n", nLastIndex, _signDiagnosisRx.Name);
			return stVarName;
		}

		/// <summary>
		/// Declares the array of Tx function block instances, one per send PDO in manager order,
		/// each initialized by the PDO with its running position nTxCount.
		/// </summary>
		private string AddTxPDOs(StringBuilder sb, string stVarDataItems, string stVarDiag)
		{
			int nTxCount = 0;

            StringBuilder sbInit = new StringBuilder();

			foreach (NetVarManager nwMgr in _alNetVarManager)
			{
				// Stores where this manager's send PDOs begin; with managers holding 2 and 1 send
				// PDOs, the first gets 0 and the second gets 2.
				nwMgr.IndexInTxPDOs = nTxCount;

				foreach (NetVarPDOList pdoList in nwMgr.PDOListSend)
				{
					foreach (NetVarPDO pdo in pdoList.PDOs)
					{
						if (nTxCount > 0)
							sbInit.Append(", \r\n\t\t");
						else
							sbInit.Append("\r\n\t\t");
                        sbInit.Append(pdo.GetTxInit(pdoList.NetVarProperties, _netVarLib, _signTxFB, stVarDataItems, stVarDiag, nTxCount));
						nTxCount++;
					}
				}
			}
			string stVarName = PREFIX_NETVARTXPDOS + this.ProtocolName;
            stVarName = stVarName.Replace(" ", "_");
            stVarName = stVarName.Replace(".", "_");
            if (sbInit.Length > 0)
			{
				sbInit.Insert(0, " := [");
				sbInit.Append("]");		
			}

			// Turns the count into the last index, kept at 0 so the array always has at least one
			// element.
			nTxCount--;
			if (nTxCount < 0)
				nTxCount = 0; // at least 1

			sb.Append("\t{attribute 'init_on_onlchange'}\r\n");
			sb.Append("\t"+stVarName+": ");
			sb.AppendFormat("ARRAY[0..{0}] OF {1}{2};\r\n", nTxCount, _signTxFB.Name, sbInit.ToString());
			return stVarName;

		}

		/// <summary>
		/// Receive counterpart of AddTxPDOs, building the array of Rx function block instances in
		/// the same manager order.
		/// </summary>
		private string AddRxPDOs(StringBuilder sb, string stVarDataItems, string stVarDiag)
		{
			int nRxCount = 0;

			StringBuilder sbInit = new StringBuilder();

			foreach (NetVarManager nwMgr in _alNetVarManager)
			{
				// Start of this manager's receive PDOs in the Rx array, which DefineNetVarManager
				// later uses for its pointer.
				nwMgr.IndexInRxPDOs = nRxCount;

				foreach (NetVarPDOList pdoList in nwMgr.PDOListReceive)
				{
					foreach (NetVarPDO pdo in pdoList.PDOs)
					{
						if (nRxCount > 0)
							sbInit.Append(", \r\n\t\t");
						else
							sbInit.Append("\r\n\t\t");

                        // The RX function block signature selects the receiver's library parameters.
                        sbInit.Append(pdo.GetRxInit(pdoList.NetVarProperties, _netVarLib, _signRxFB, stVarDataItems, stVarDiag, nRxCount));
						nRxCount++;
					}
				}
			}

			string stVarName = PREFIX_NETVARRXPDOS + this.ProtocolName;
            stVarName = stVarName.Replace(" ", "_");
            stVarName = stVarName.Replace(".", "_");
            if (sbInit.Length > 0)
			{
				sbInit.Insert(0, " := [");
				sbInit.Append("]");		
			}

			nRxCount--;
			if (nRxCount < 0)
				nRxCount = 0; // at least 1

			sb.Append("\t{attribute 'init_on_onlchange'}\r\n");
			sb.Append("\t"+stVarName+": ");
			sb.AppendFormat("ARRAY[0..{0}] OF {1}{2};\r\n", nRxCount, _signRxFB.Name, sbInit.ToString());
			return stVarName;
		}

		/// <summary>
		/// Declares one manager instance for each manager that has PDOs, wiring in the PDO counts,
		/// pointers into the Tx and Rx arrays, library parameters, the optional packet size and the
		/// byte swap flag.
		/// </summary>
		private void DefineNetVarManager(StringBuilder sb, string stVarNameTxPDOArray, string stVarNameRxPDOArray)
		{
			for (int nIndex = 0; nIndex < _alNetVarManager.Count; nIndex++)
			{
				NetVarManager nwMgr = _alNetVarManager[nIndex] as NetVarManager;
				if (nwMgr.PDOCountReceive == 0 && nwMgr.PDOCountSend == 0)
					continue; // skip, had nothing to do with this network variable

				// The suffix is the manager's position in the list, so skipped managers leave gaps
				// in the numbering.
				string stVarName = PREFIX_NETVARMANAGER + this.ProtocolName + "_" + nwMgr.TaskName + "_" + nIndex.ToString();
                stVarName = stVarName.Replace(" ", "_");
                stVarName = stVarName.Replace(".", "_");
				sb.Append("\t{attribute 'init_on_onlchange'}\r\n");
				sb.AppendFormat("\t{0}: {1} := ", stVarName, _signNetVarManager.Name);
				// The value written is PDOCountSend-1, so two send PDOs give 1 and a manager
				// without send PDOs gives -1 together with a null pointer.
				sb.AppendFormat("({0} := {1}, ",  COMPO_NNETVARPDO_TX, nwMgr.PDOCountSend-1);
				if (nwMgr.PDOCountSend > 0)
					sb.AppendFormat("{0} := ADR({1}[{2}]), ", COMPO_PNETVARPDO_TX, stVarNameTxPDOArray, nwMgr.IndexInTxPDOs);
				else
					sb.AppendFormat("{0} := 0, ", COMPO_PNETVARPDO_TX);
				sb.AppendFormat("{0} := {1}, ",  COMPO_NNETVARPDO_RX, nwMgr.PDOCountReceive-1);
				if (nwMgr.PDOCountReceive > 0)
					sb.AppendFormat("{0} := ADR({1}[{2}]), ", COMPO_PNETVARPDO_RX, stVarNameRxPDOArray, nwMgr.IndexInRxPDOs);
				else
					sb.AppendFormat("{0} := 0, ", COMPO_PNETVARPDO_RX);

				INetVarProperties netVarProperties = nwMgr.NetVarProperties;

				// Only parameters whose signature is the resolved manager signature are written;
				// each one takes the manager's configured value or else the library default,
				// formatted for its type.
				foreach (INetVarParameter par in _netVarLib.Parameter)
				{
					if (_signNetVarManager == par.Signature)
					{
						string stValue = string.Empty;
						if (netVarProperties.GetParameterValue(par.Name, out stValue) == false)
							stValue = par.DefaultValue;

                        stValue = NetVarLanguageModel.FormatInitValue(stValue, par.Type);

						sb.AppendFormat("{0} := {1}, ", par.VariableName, stValue);
					}
				}

                // The packet size from the target settings is passed only when the constructor
                // flag asks for it.
                if (_bPassPacketSizeToLib)
                {
                    sb.AppendFormat("{0} := {1}, \r\n", COMPO_PACKETSIZE, _nwTS.GetPackageSize(_stProtocolName));
                }

                
				string stByteSwap = "FALSE";
				if (_bMotorolaByteOrder)
					stByteSwap = "TRUE";

				// bByteSwap closes the initializer and is TRUE only for Motorola byte order.
				sb.AppendFormat("{0} := {1});\r\n", COMPO_BBYTESWAP, stByteSwap);
				// Records the generated instance name on the manager for later use.
				nwMgr.VarNWMan = stVarName;
			}
		}
		
		/// <summary>
		/// Requires every input that the Tx initializers and the manager wiring depend on; one
		/// missing input makes Init reject the library.
		/// </summary>
		private bool CheckTxFB()
		{
			if (FindCompo(_signTxFB.Inputs, COMPO_NINDEX) == false)
				return false;
			if (FindCompo(_signTxFB.Inputs, COMPO_NSUBINDEX) == false)
				return false;
			if (FindCompo(_signTxFB.Inputs, COMPO_INHIBITTIMER) == false)
				return false;
			if (FindCompo(_signTxFB.Inputs, COMPO_REPEATTIMER) == false)
				return false;
			if (FindCompo(_signTxFB.Inputs, COMPO_PDATAITEMS) == false)
				return false;
			if (FindCompo(_signTxFB.Inputs, COMPO_NDATAITEMS) == false)
				return false;
			if (FindCompo(_signTxFB.Inputs, COMPO_BWITHCHECKSUM) == false)
				return false;
			if (FindCompo(_signTxFB.Inputs, COMPO_BYCHECKSUM) == false)
				return false;
			if (FindCompo(_signTxFB.Inputs, COMPO_BWITHACKNOWLEDGE) == false)
				return false;
			if (FindCompo(_signTxFB.Inputs, COMPO_PBEXPRESSION) == false)
				return false;
			if (FindCompo(_signTxFB.Inputs, COMPO_DIAGNOSISTX) == false)
				return false;
			return true;
		}

		/// <summary>
		/// Rx counterpart of CheckTxFB, requiring its own set of inputs, including the timeout and
		/// the Rx diagnosis pointer.
		/// </summary>
		private bool CheckRxFB()
		{
			if (FindCompo(_signRxFB.Inputs, COMPO_NINDEX) == false)
				return false;
			if (FindCompo(_signRxFB.Inputs, COMPO_NSUBINDEX) == false)
				return false;
			if (FindCompo(_signRxFB.Inputs, COMPO_NDATAITEMS) == false)
				return false;
			if (FindCompo(_signRxFB.Inputs, COMPO_PDATAITEMS) == false)
				return false;
			if (FindCompo(_signRxFB.Inputs, COMPO_TIMEOUT) == false)
				return false;
			if (FindCompo(_signRxFB.Inputs, COMPO_BYCHECKSUM) == false)
				return false;
			if (FindCompo(_signRxFB.Inputs, COMPO_DIAGNOSISRX) == false)
				return false;
			return true;
		}

		/// <summary>
		/// Searches all members of the data item structure, not only its inputs, and requires only
		/// the address and length.
		/// </summary>
		private bool CheckDataItemDUT()
		{
			if (FindCompo(_signDataItem.All, COMPO_PADDRESS) == false)
				return false;
			if (FindCompo(_signDataItem.All, COMPO_NDATALEN) == false)
				return false;
			return true;
		}

		/// <summary>
		/// Checks the inputs that DefineNetVarManager always writes; the packet size input is not
		/// checked here.
		/// </summary>
		private bool CheckNetVarManagerFB()
		{
			if (FindCompo(_signNetVarManager.Inputs, COMPO_NNETVARPDO_RX) == false)
				return false;
			if (FindCompo(_signNetVarManager.Inputs, COMPO_PNETVARPDO_RX) == false)
				return false;
			if (FindCompo(_signNetVarManager.Inputs, COMPO_NNETVARPDO_TX) == false)
				return false;
			if (FindCompo(_signNetVarManager.Inputs, COMPO_PNETVARPDO_TX) == false)
				return false;
			if (FindCompo(_signNetVarManager.Inputs, COMPO_BBYTESWAP) == false)
				return false;
			return true;
		}

		/// <summary>
		/// Compares names without regard to case, so "PADDRESS" matches the constant "pAddress"; an
		/// empty array yields false.
		/// </summary>
		private static bool FindCompo(IVariable[] vars, string stCompoName)
		{
			foreach (IVariable var in vars)
			{
				if (var.Name.ToUpperInvariant() == stCompoName.ToUpperInvariant())
					return true;
			}
			return false;
		}
		#endregion

		#region Constants

        /// <summary>
        /// Component names are checked against the library signatures and also written into the
        /// generated initializers, so they must match the library's declarations.
        /// </summary>
        public const string COMPO_PADDRESS = "pAddress";
        public const string COMPO_NDATALEN = "nDataLen";
        public const string COMPO_SITYPE = "siType";
        public const string COMPO_INHIBITTIMER = "InhibitTimer";
        public const string COMPO_REPEATTIMER = "RepeatTimer";
        public const string COMPO_PDATAITEMS = "pDataItems";
        public const string COMPO_NDATAITEMS = "nDataItems";
        public const string COMPO_BWITHCHECKSUM = "bWithChecksum";
        public const string COMPO_BYCHECKSUM = "byChecksum";
        public const string COMPO_BWITHACKNOWLEDGE = "bWithAcknowledge";
        public const string COMPO_PBEXPRESSION = "pbExpression";
        public const string COMPO_NINDEX = "nIndex";
        public const string COMPO_NSUBINDEX = "nSubIndex";
        public const string COMPO_DIAGNOSISTX = "pNetVarPDO_Tx_Diagnosis";
        public const string COMPO_DIAGNOSISRX = "pNetVarPDO_Rx_Diagnosis";
        public const string COMPO_BBYTESWAP = "bByteSwap";
        public const string COMPO_PACKETSIZE = "uiPacketSize";
        public const string COMPO_TIMEOUT = "TimeOut";
        public const string COMPO_NNETVARPDO_RX = "nNetVarPDO_Rx";
        public const string COMPO_NNETVARPDO_TX = "nNetVarPDO_Tx";
        public const string COMPO_PNETVARPDO_RX = "pNetVarPDO_Rx";
        public const string COMPO_PNETVARPDO_TX = "pNetVarPDO_Tx";

        /// <summary>
        /// Each prefix is joined with the protocol name to form the generated global variable
        /// names.
        /// </summary>
        private const string PREFIX_NETVARDATAITEM = "DataItems_";
		private const string PREFIX_NETVARTXPDOS = "TxPDOs_";
		private const string PREFIX_NETVARRXPDOS = "RxPDOs_";
		private const string PREFIX_NETVARTXDIAG = "NetVarTxDiag_";
		private const string PREFIX_NETVARRXDIAG = "NetVarRxDiag_";
		private const string PREFIX_NETVARMANAGER = "NetVarManager_";
		#endregion

		#region Fields
        private readonly string _stProtocolName = string.Empty;

        private readonly INetVarTargetSettings _nwTS;
        private readonly bool _bMotorolaByteOrder;
        private readonly bool _bPassPacketSizeToLib;

        private readonly INetVarLibrary _netVarLib;

        /// <summary>
        /// Running totals over every object offered to AddObject, used only for the target's sender
        /// and receiver limits.
        /// </summary>
        private int _nSenderCount;
        private int _nReceiverCount;

        /// <summary>
        /// Null until Init succeeds; every generation helper reads them without checking again.
        /// </summary>
        private ISignature _signNetVarManager;
		private ISignature _signTxFB;
		private ISignature _signRxFB;
		private ISignature _signDataItem;
		private ISignature _signDiagnosisTx;
		private ISignature _signDiagnosisRx;

		/// <summary>
		/// Holds NetVarManager instances in insertion order, and that order fixes their positions
		/// in the Tx and Rx arrays and their instance name suffixes.
		/// </summary>
		private readonly ArrayList _alNetVarManager = new ArrayList();
		#endregion
	}
}
