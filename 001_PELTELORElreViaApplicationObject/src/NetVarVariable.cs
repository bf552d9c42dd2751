using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.ApplicationObject
{
	/// <summary>One network variable with the number of bytes it takes in a packet.</summary>
	internal class NetVarVariable
	{
		/// <summary>Length of a STRING or WSTRING whose type tells no length, in characters.</summary>
		public const int DEFAULT_STRING_LENGTH = 80;

		public NetVarVariable(string stVarName, IType varType)
		{
			VarName = stVarName;
			VarType = varType;
		}

		public string VarName { get; private set; }

		public IType VarType { get; private set; }

		/// <summary>Size in bytes; strings count their terminating zero. 0 for a type without a known size.</summary>
		public int TypeSize
		{
			get
			{
				if (VarType == null)
					return 0;
				switch (VarType.Class)
				{
					case TypeClass.Bool: case TypeClass.Bit: case TypeClass.Byte: case TypeClass.SInt: case TypeClass.USInt:
						return 1;
					case TypeClass.Word: case TypeClass.Int: case TypeClass.UInt:
						return 2;
					case TypeClass.DWord: case TypeClass.DInt: case TypeClass.UDInt: case TypeClass.Real:
					case TypeClass.Time: case TypeClass.Date: case TypeClass.DateAndTime: case TypeClass.TimeOfDay:
						return 4;
					case TypeClass.LWord: case TypeClass.LInt: case TypeClass.ULInt: case TypeClass.LReal: case TypeClass.LTime:
						return 8;
					case TypeClass.String:
						return ((VarType as IStringType)?.Length ?? DEFAULT_STRING_LENGTH) + 1;
					case TypeClass.WString:
						return 2 * (((VarType as IWStringType)?.Length ?? DEFAULT_STRING_LENGTH) + 1);
					default:
						return 0;
				}
			}
		}
	}
}
