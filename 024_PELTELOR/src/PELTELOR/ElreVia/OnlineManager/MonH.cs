using System;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// Monitoring helpers: the properties of the device that the interpreter byte code depends on.
	/// </summary>
	internal static class MonH
	{
		internal enum ByteOrder
		{
			Intel,
			Motorola
		}

		internal struct TargetProps
		{
			public bool bByteSupport;
			public int nPointerSizeBytes;
			public Version vRuntimeIdentification;
			public TargetByteOrder targetByteOrder;
			public bool bNewVFTable;
		}

		internal static ByteOrder TargetByteOrderToByteOrder(TargetByteOrder targetByteOrder)
		{
			return targetByteOrder == TargetByteOrder.BigEndian ? ByteOrder.Motorola : ByteOrder.Intel;
		}

		/// <summary>
		/// Byte-addressed, 32-bit pointers and the new virtual function tables; the byte order and
		/// the runtime version come from the connected device.
		/// </summary>
		internal static TargetProps DetermineTargetProps(IOnlineDevice device)
		{
			OnlineDevice onlineDevice = device as OnlineDevice;
			TargetProps props = new TargetProps();
			props.bByteSupport = true;
			props.nPointerSizeBytes = 4;
			props.bNewVFTable = true;
			props.targetByteOrder = onlineDevice != null ? onlineDevice.ByteOrder : TargetByteOrder.LittleEndian;
			props.vRuntimeIdentification = onlineDevice != null ? onlineDevice.RuntimeSystemVersion : new Version(0, 0, 0, 0);
			return props;
		}
	}
}
