// Stand-in compiler: a type as written in a declaration (elementary, ARRAY ... OF, POINTER TO,
// REFERENCE TO, STRING(n) or the name of a signature).
using System;
using System.Text.RegularExpressions;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    internal class StandInType : IUserdefType2
    {
        internal StandInType(string stText, StandInContext context)
        {
            Text = Regex.Replace(stText.Trim(), @"\s+", " ");
            Context = context;
        }

        /// <summary>The type of that text; STRING and WSTRING types tell their length.</summary>
        internal static StandInType Create(string stText, StandInContext context)
        {
            var type = new StandInType(stText, context);
            switch (type.Class)
            {
                case TypeClass.String: return new StandInStringType(stText, context);
                case TypeClass.WString: return new StandInWStringType(stText, context);
                default: return type;
            }
        }

        internal string Text { get; }
        internal StandInContext Context { get; }

        public TypeClass Class
        {
            get
            {
                string up = Text.ToUpperInvariant();
                if (up.StartsWith("ARRAY")) return TypeClass.Array;
                if (up.StartsWith("POINTER TO")) return TypeClass.Pointer;
                if (up.StartsWith("REFERENCE TO")) return TypeClass.Reference;
                if (up.StartsWith("STRING")) return TypeClass.String;
                if (up.StartsWith("WSTRING")) return TypeClass.WString;
                switch (up)
                {
                    case "BOOL": return TypeClass.Bool;
                    case "BIT": return TypeClass.Bit;
                    case "BYTE": return TypeClass.Byte;
                    case "WORD": return TypeClass.Word;
                    case "DWORD": return TypeClass.DWord;
                    case "LWORD": return TypeClass.LWord;
                    case "SINT": return TypeClass.SInt;
                    case "INT": return TypeClass.Int;
                    case "DINT": return TypeClass.DInt;
                    case "LINT": return TypeClass.LInt;
                    case "USINT": return TypeClass.USInt;
                    case "UINT": return TypeClass.UInt;
                    case "UDINT": return TypeClass.UDInt;
                    case "ULINT": return TypeClass.ULInt;
                    case "REAL": return TypeClass.Real;
                    case "LREAL": return TypeClass.LReal;
                    case "TIME": return TypeClass.Time;
                    case "LTIME": return TypeClass.LTime;
                    case "DATE": return TypeClass.Date;
                    case "LDATE": return TypeClass.LDate;
                    case "DT": case "DATE_AND_TIME": return TypeClass.DT;
                    case "LDT": return TypeClass.LDT;
                    case "TOD": case "TIME_OF_DAY": return TypeClass.Tod;
                    case "LTOD": return TypeClass.LTod;
                }
                return TypeClass.Userdef;
            }
        }

        /// <summary>The element type of an array, the pointed-to type of a pointer or reference.</summary>
        internal StandInType ElementType
        {
            get
            {
                Match m = Regex.Match(Text, @"^(ARRAY\s*\[.*\]\s*OF|POINTER\s+TO|REFERENCE\s+TO)\s+(.*)$", RegexOptions.IgnoreCase);
                return m.Success ? Create(m.Groups[2].Value, Context) : null;
            }
        }

        public ICompiledType BaseType => Class == TypeClass.Enum || Class == TypeClass.Subrange ? new StandInType("INT", Context) : null;

        public ICompiledType DeRefType => ElementType;

        public string NameExpression => Text;

        public int SignatureId => Class == TypeClass.Userdef && Context?.FindSignature(Text) is StandInSignature sig ? sig.Id : -1;

        public override string ToString() => Text;
    }
}
