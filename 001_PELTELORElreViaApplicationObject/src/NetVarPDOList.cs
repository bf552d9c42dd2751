using System.Collections;
using PELTELOR.ElreVia.GVLObject;

namespace PELTELOR.ElreVia.ApplicationObject
{
	/// <summary>The packets of one network variable list, identified by its list identifier.</summary>
	internal class NetVarPDOList
	{
		public NetVarPDOList(int nListIdentifier, INetVarProperties props)
		{
			ListIdentifier = nListIdentifier;
			NetVarProperties = props;
		}

		public int ListIdentifier { get; private set; }

		public INetVarProperties NetVarProperties { get; private set; }

		/// <summary>The NetVarObjects whose variables are in this list.</summary>
		public ArrayList InvolvedObjects { get; } = new ArrayList();

		/// <summary>The NetVarPDOs, in packet order.</summary>
		public ArrayList PDOs { get; } = new ArrayList();
	}
}
