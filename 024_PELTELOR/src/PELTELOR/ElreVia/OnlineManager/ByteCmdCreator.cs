using System;
using System.Collections.Generic;
using System.Text;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// Writes the byte code that the device's interpreter runs for monitoring and breakpoints.
	/// Each command is one opcode followed by its operands in the device's byte order:
	/// <list type="bullet">
	/// <item>0x01 text: evaluate the zero-terminated UTF-8 condition text (true halts);</item>
	/// <item>0x02 text: execute the zero-terminated UTF-8 statement text;</item>
	/// <item>0x10/0x11/0x12 area(ushort) offset(int) size(int): read, write or force the value at the
	/// address (for write and force the value follows the code).</item>
	/// </list>
	/// </summary>
	internal class ByteCmdCreator
	{
		internal const byte OP_CONDITION = 0x01;
		internal const byte OP_STATEMENT = 0x02;
		internal const byte OP_READ = 0x10;
		internal const byte OP_WRITE = 0x11;
		internal const byte OP_FORCE = 0x12;

		private readonly List<byte> _byteCode = new List<byte>();
		private readonly MonH.ByteOrder _byteOrder;

		public ByteCmdCreator(int nBitsPerUnit, int nPointerSizeBytes, Version runtimeVersion, MonH.ByteOrder byteOrder, bool bNewVFTable)
		{
			BitsPerUnit = nBitsPerUnit;
			PointerSizeBytes = nPointerSizeBytes;
			_byteOrder = byteOrder;
		}

		public int BitsPerUnit { get; }

		public int PointerSizeBytes { get; }

		public List<byte> ByteCode => _byteCode;

		public void EmitAddressCommand(byte opcode, int nArea, int nOffset, int nSize)
		{
			_byteCode.Add(opcode);
			AddNumber(BitConverter.GetBytes((ushort)nArea));
			AddNumber(BitConverter.GetBytes(nOffset));
			AddNumber(BitConverter.GetBytes(nSize));
		}

		public void EmitText(byte opcode, string stText)
		{
			_byteCode.Add(opcode);
			_byteCode.AddRange(Encoding.UTF8.GetBytes(stText));
			_byteCode.Add(0);
		}

		private void AddNumber(byte[] bytes)
		{
			if ((_byteOrder == MonH.ByteOrder.Motorola) == BitConverter.IsLittleEndian)
				Array.Reverse(bytes);
			_byteCode.AddRange(bytes);
		}
	}
}
