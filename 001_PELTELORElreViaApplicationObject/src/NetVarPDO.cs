/*
 * Builds the initializer text of the sender or receiver block for one packet of a network variable
 * list. NetVarManager creates the packets while it packs a list's variables, using UsedSize
 * against PacketSize to decide when to start a new one. SetIndexInDataItems has to be called
 * before GetTxInit or GetRxInit, because both point the block at that element of the data-items
 * array; until then the index is 0. Each initializer joins fixed members, list settings with their
 * defaults, and the library parameters of the block's signature.
 */
using System.Collections;
using System.Text;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.GVLObject;

namespace PELTELOR.ElreVia.ApplicationObject
{
	/// <summary>One packet of a network variable list: the variables sent or received together.</summary>
	internal class NetVarPDO
	{
		/// <summary>
		/// Taken from the list's ListIdentifier setting; it is 0 when that setting does not parse
		/// as an integer.
		/// </summary>
		private readonly int _nListIdentifier;
		/// <summary>
		/// The packet's position in its list, taken from the packet count when it was created, so
		/// the first packet is 0 and the second is 1.
		/// </summary>
		private readonly int _nSubIndex;
		/// <summary>
		/// Element of the data-items array where this packet's variables begin.
		/// </summary>
		private int _nIndexInDataItems;

		public NetVarPDO(int nListIdentifier, int nSubIndex, int nPacketSize)
		{
			_nListIdentifier = nListIdentifier;
			_nSubIndex = nSubIndex;
			PacketSize = nPacketSize;
		}

		public ArrayList Variables { get; } = new ArrayList();

		public int PacketSize { get; private set; }

		/// <summary>Bytes taken by the variables so far.</summary>
		public int UsedSize
		{
			// Summed again on every read. Types without a known size count as 0; for example BOOL,
			// INT and REAL give 1 + 2 + 4 = 7.
			get
			{
				int n = 0;
				foreach (NetVarVariable var in Variables)
					n += var.TypeSize;
				return n;
			}
		}

		public void SetIndexInDataItems(int nIndex)
		{
			_nIndexInDataItems = nIndex;
		}

		/// <summary>Initializer of the sender block of this packet, element nIndex of the Tx arrays.</summary>
		public string GetTxInit(INetVarProperties props, INetVarLibrary lib, ISignature sign, string stVarDataItems, string stVarDiag, int nIndex)
		{
			StringBuilder sb = new StringBuilder("(");
			// Both initializers open with the list identifier and the sub index. For example, the
			// second packet of list 3 gives 3 and 1.
			sb.AppendFormat("{0} := {1}, {2} := {3}, ", NetVarProtocol.COMPO_NINDEX, _nListIdentifier, NetVarProtocol.COMPO_NSUBINDEX, _nSubIndex);
			// The timers use the list's value, or T#20MS and T#50MS when the value is missing or
			// empty.
			sb.AppendFormat("{0} := {1}, ", NetVarProtocol.COMPO_INHIBITTIMER, GetValue(props, NetVarManager.PARAM_INHIBITTIMER, "T#20MS"));
			sb.AppendFormat("{0} := {1}, ", NetVarProtocol.COMPO_REPEATTIMER, GetValue(props, NetVarManager.PARAM_REPEATTIMER, "T#50MS"));
			AppendDataItems(sb, stVarDataItems);
			// Upper-casing turns a stored "true" into the IEC literal TRUE.
			sb.AppendFormat("{0} := {1}, ", NetVarProtocol.COMPO_BWITHCHECKSUM, GetValue(props, NetVarManager.PARAM_CHECKSUM, "FALSE").ToUpperInvariant());
			sb.AppendFormat("{0} := 0, ", NetVarProtocol.COMPO_BYCHECKSUM);
			sb.AppendFormat("{0} := {1}, ", NetVarProtocol.COMPO_BWITHACKNOWLEDGE, GetValue(props, NetVarManager.PARAM_ACKNOWLEDGE, "FALSE").ToUpperInvariant());
			sb.AppendFormat("{0} := 0, ", NetVarProtocol.COMPO_PBEXPRESSION);
			// This is the last fixed member and has no trailing comma, because each library
			// parameter is appended with a leading ", ".
			sb.AppendFormat("{0} := ADR({1}[{2}])", NetVarProtocol.COMPO_DIAGNOSISTX, stVarDiag, nIndex);
			AppendLibraryParameters(sb, props, lib, sign);
			return sb.Append(")").ToString();
		}

		/// <summary>Initializer of the receiver block of this packet, element nIndex of the Rx arrays.</summary>
		public string GetRxInit(INetVarProperties props, INetVarLibrary lib, ISignature sign, string stVarDataItems, string stVarDiag, int nIndex)
		{
			StringBuilder sb = new StringBuilder("(");
			sb.AppendFormat("{0} := {1}, {2} := {3}, ", NetVarProtocol.COMPO_NINDEX, _nListIdentifier, NetVarProtocol.COMPO_NSUBINDEX, _nSubIndex);
			AppendDataItems(sb, stVarDataItems);
			// A missing or empty timeout becomes T#0MS.
			sb.AppendFormat("{0} := {1}, ", NetVarProtocol.COMPO_TIMEOUT, GetValue(props, NetVarManager.PARAM_TIMEOUT, "T#0MS"));
			sb.AppendFormat("{0} := 0, ", NetVarProtocol.COMPO_BYCHECKSUM);
			sb.AppendFormat("{0} := ADR({1}[{2}])", NetVarProtocol.COMPO_DIAGNOSISRX, stVarDiag, nIndex);
			AppendLibraryParameters(sb, props, lib, sign);
			return sb.Append(")").ToString();
		}

		private void AppendDataItems(StringBuilder sb, string stVarDataItems)
		{
			// For example, index 5 with three variables gives ADR(items[5]) as the pointer and 3
			// as the count.
			sb.AppendFormat("{0} := ADR({1}[{2}]), ", NetVarProtocol.COMPO_PDATAITEMS, stVarDataItems, _nIndexInDataItems);
			sb.AppendFormat("{0} := {1}, ", NetVarProtocol.COMPO_NDATAITEMS, Variables.Count);
		}

		/// <summary>The library parameters that belong to the block of sign, with the list's value or the default.</summary>
		private static void AppendLibraryParameters(StringBuilder sb, INetVarProperties props, INetVarLibrary lib, ISignature sign)
		{
			if (lib.Parameter == null)
				return;
			foreach (INetVarParameter par in lib.Parameter)
			{
				// Signatures are compared by reference, so only the parameters of this exact block
				// are written.
				if (par.Signature != sign)
					continue;
				string stValue;
				// A parameter the list lacks takes the library default. A present but empty value
				// is kept, and FormatInitValue turns it into 0 for a numeric type.
				if (props == null || !props.GetParameterValue(par.Name, out stValue))
					stValue = par.DefaultValue;
				sb.AppendFormat(", {0} := {1}", par.VariableName, NetVarLanguageModel.FormatInitValue(stValue, par.Type));
			}
		}

		private static string GetValue(INetVarProperties props, string stName, string stDefault)
		{
			string stValue;
			// Unlike the library parameters, an empty value here counts as missing and gives the
			// default.
			if (props != null && props.GetParameterValue(stName, out stValue) && !string.IsNullOrEmpty(stValue))
				return stValue;
			return stDefault;
		}
	}
}
