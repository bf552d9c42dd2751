using System.Collections.Generic;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// The values forced on the device in one online session, by address (area, offset, size).
	/// </summary>
	internal class ForceList
	{
		private readonly TargetByteOrder _byteOrder;
		private readonly LList<ForceItem> _items = new LList<ForceItem>();

		internal class ForceItem
		{
			public ForceItem(IAbsoluteAddressInfo address, byte[] value)
			{
				Area = address.Area;
				Offset = address.Offset;
				Size = address.Size;
				Value = value;
			}

			public int Area { get; }
			public int Offset { get; }
			public int Size { get; }
			public byte[] Value { get; set; }
		}

		public ForceList(TargetByteOrder byteOrder)
		{
			_byteOrder = byteOrder;
		}

		public TargetByteOrder ByteOrder => _byteOrder;

		public IEnumerable<ForceItem> Items => _items;

		/// <summary>The forced value at the address, or null; only absolute addresses can be forced.</summary>
		public ForceItem GetForceItem(IAddressInfo addressInfo)
		{
			IAbsoluteAddressInfo abs = addressInfo as IAbsoluteAddressInfo;
			if (abs == null)
				return null;
			return _items.Find(i => i.Area == abs.Area && i.Offset == abs.Offset && i.Size == abs.Size);
		}

		/// <summary>Forces the value at the address, replacing a value forced there before.</summary>
		public void Force(IAbsoluteAddressInfo address, byte[] value)
		{
			ForceItem item = GetForceItem(address);
			if (item != null)
				item.Value = value;
			else
				_items.Add(new ForceItem(address, value));
		}

		public void Release(IAddressInfo addressInfo)
		{
			ForceItem item = GetForceItem(addressInfo);
			if (item != null)
				_items.Remove(item);
		}

		public void Reset()
		{
			_items.Clear();
		}
	}
}
