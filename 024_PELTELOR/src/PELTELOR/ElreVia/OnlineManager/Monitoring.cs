/*
 * Builds the monitoring services of one application's device. Read sends a single service with the
 * session id and one compiled read byte code per expression, then hands the reply's value tags to
 * the expressions in order. Write sends, for each expression, a write or force byte code followed
 * by its prepared value, and only checks the result tag. Both methods need a logged-in
 * application, which CreateService checks before any tag is built. Compile takes the byte code
 * settings from MonH for the device. Read also records each expression's variable in the list that
 * RemoveVarRef takes from.
 */
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// Reads, writes and forces the values of watched expressions on the device. Each expression
	/// goes to the device as interpreter byte code for its address.
	/// </summary>
	internal class Monitoring
	{
		private const ushort SRV_READ_VALUES = 40;

		private readonly OnlineApplication _app;
		private readonly LList<IVarRef> _registered = new LList<IVarRef>();

		public Monitoring(OnlineApplication app)
		{
			_app = app;
		}

		/// <summary>Stops watching the variable; throws for one that is not watched.</summary>
		public void RemoveVarRef(IVarRef varRef)
		{
			if (!_registered.Remove(varRef))
				throw new OnlineManagerException("The variable is not watched.");
		}

		/// <summary>
		/// Reads the expressions' values in one service. A value whose size does not fit the
		/// expression leaves RawValue null.
		/// </summary>
		public void Read(IMonitoringExpression[] expressions)
		{
			if (expressions.Length == 0)
				return;
			ITaggedServiceWriter service = CreateService(SRV_READ_VALUES);
			IComplexNodeWriter node = service.AddComplexTag(129);
			node.AddDataTag(17, ContentAlignment.Align40).Write(_app.ApplicationSessionId);
			foreach (IMonitoringExpression monexp in expressions)
			{
				// Registers a variable once, even when several expressions in the call share it.
				if (!_registered.Contains(monexp.VarRef))
					_registered.Add(monexp.VarRef);
				node.AddDataTag(32, ContentAlignment.Align40).Write(Compile(monexp, ByteCmdCreator.OP_READ, false));
			}

			MonitoringServiceReader reader = new MonitoringServiceReader();
			int i = 0;
			// Value tags are matched to expressions by position: the second tag 32 fills
			// expressions[1]. Tags beyond the array's length are skipped, and a result tag 1 is
			// passed to ThrowResultException.
			foreach (IServiceTagReader tag in _app.OnlineDevice.ExecuteService(service))
			{
				if (tag.TagId == 1)
				{
					OnlineUtility.ThrowResultException((ERROR)tag.ReadUShort());
				}
				else if (tag.TagId == 32 && i < expressions.Length)
				{
					MonitoringReadResult result = new MonitoringReadResult(tag.ReadBytes());
					IMonitoringExpression watch = expressions[i++];
					// The nested reader expects the value to have the address's size. For example,
					// a 2-byte address that returns 4 bytes gets a null RawValue.
					watch.RawValue = MonitoringHelper.UnexpectedValueSize(result, reader, watch) ? null : result.Value;
				}
			}
		}

		/// <summary>Writes (service 41) or forces (service 42) the prepared values of the expressions.</summary>
		public void Write(IMonitoringExpression[] expressions, ushort usService, bool bForce)
		{
			ITaggedServiceWriter service = CreateService(usService);
			IComplexNodeWriter node = service.AddComplexTag(129);
			node.AddDataTag(17, ContentAlignment.Align40).Write(_app.ApplicationSessionId);
			foreach (IMonitoringExpression monexp in expressions)
			{
				// The value is checked before compiling. A missing one throws before the service
				// is sent, so nothing is written.
				byte[] value = MonitoringHelper.GetPreparedRawValue(monexp, bForce);
				if (value == null)
					throw new OnlineManagerException("No value is prepared for the variable.");
				node.AddDataTag(32, ContentAlignment.Align40).Write(Compile(monexp, bForce ? ByteCmdCreator.OP_FORCE : ByteCmdCreator.OP_WRITE, bForce));
				node.AddDataTag(33, ContentAlignment.Align40).Write(value);
			}
			foreach (IServiceTagReader tag in _app.OnlineDevice.ExecuteService(service))
			{
				if (tag.TagId == 1)
					OnlineUtility.ThrowResultException((ERROR)tag.ReadUShort());
			}
		}

		private ITaggedServiceWriter CreateService(ushort usService)
		{
			if (!_app.IsLoggedIn)
				throw new ApplicationNotLoggedInException(Strings.ApplicationNotLoggedIn);
			return _app.OnlineDevice.CreateService(2, usService);
		}

		private byte[] Compile(IMonitoringExpression monexp, byte opcode, bool bForce)
		{
			MonH.TargetProps props = MonH.DetermineTargetProps(_app.OnlineDevice);
			// DetermineTargetProps always sets byte support, so 8 is passed here. A big-endian
			// device maps to Motorola order, and any other to Intel.
			ByteCmdCreator cmd = new ByteCmdCreator(props.bByteSupport ? 8 : 16, props.nPointerSizeBytes,
				props.vRuntimeIdentification, MonH.TargetByteOrderToByteOrder(props.targetByteOrder), props.bNewVFTable);
			string stMsg;
			bool bOk;
			// OP_READ alone selects the read byte code. For any other opcode, bForce chooses force
			// or write, so the opcode and bForce must agree.
			if (opcode == ByteCmdCreator.OP_READ)
				bOk = ByteCode.CreateReadByteCode(cmd, monexp.VarRef.AddressInfo, out stMsg);
			else if (bForce)
				bOk = ByteCode.CreateForceByteCode(cmd, monexp.VarRef.AddressInfo, out stMsg);
			else
				bOk = ByteCode.CreateWriteByteCode(cmd, monexp.VarRef.AddressInfo, out stMsg);
			if (!bOk)
				throw new OnlineManagerException(stMsg);
			return cmd.ByteCode.ToArray();
		}

		/// <summary>A read value has the size of its address.</summary>
		private class MonitoringServiceReader : IMonitoringServiceReader
		{
			public int GetResultValueSize(IAddressInfo addressInfo) => addressInfo.Size;
		}
	}
}
