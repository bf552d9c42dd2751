// Stand-in compiler: formats monitored values as IEC literals (BOOL, integers in decimal,
// hexadecimal or binary, reals, strings, TIME).
using System;
using System.Globalization;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    internal class StandInConverterToIEC : IConverterToIEC4
    {
        private readonly DisplayMode _mode;

        internal StandInConverterToIEC(DisplayMode mode) { _mode = mode; }

        public string GetLiteralText(object value, TypeClass typeClass)
        {
            if (value == null)
                return string.Empty;
            switch (value)
            {
                case bool b:
                    return b ? "TRUE" : "FALSE";
                case string s:
                    return typeClass == TypeClass.WString ? "\"" + s + "\"" : "'" + s + "'";
                case float f:
                    return f.ToString("R", CultureInfo.InvariantCulture);
                case double d:
                    return d.ToString("R", CultureInfo.InvariantCulture);
                case TimeSpan t:
                    return "T#" + (t.Days > 0 ? t.Days + "d" : "") + (t.Hours > 0 ? t.Hours + "h" : "") + (t.Minutes > 0 ? t.Minutes + "m" : "")
                        + (t.Seconds > 0 ? t.Seconds + "s" : "") + (t.Milliseconds > 0 || t == TimeSpan.Zero ? t.Milliseconds + "ms" : "");
            }
            if (value is IConvertible c && value.GetType().IsPrimitive)
            {
                long l = Convert.ToInt64(c, CultureInfo.InvariantCulture);
                switch (_mode)
                {
                    case DisplayMode.Hexadecimal: return "16#" + l.ToString("X");
                    case DisplayMode.Binary: return "2#" + Convert.ToString(l, 2);
                    default: return l.ToString(CultureInfo.InvariantCulture);
                }
            }
            return value.ToString();
        }

        public string GetInteger(object value, TypeClass typeClass)
        {
            if (value == null)
                return string.Empty;
            long l = value is bool b ? (b ? 1 : 0) : Convert.ToInt64(value, CultureInfo.InvariantCulture);
            switch (typeClass)
            {
                case TypeClass.Byte: case TypeClass.USInt: l &= 0xFF; break;
                case TypeClass.Word: case TypeClass.UInt: l &= 0xFFFF; break;
                case TypeClass.DWord: case TypeClass.UDInt: case TypeClass.Time: l &= 0xFFFFFFFFL; break;
            }
            switch (_mode)
            {
                case DisplayMode.Hexadecimal: return l.ToString("X");
                case DisplayMode.Binary: return Convert.ToString(l, 2);
                default: return l.ToString(CultureInfo.InvariantCulture);
            }
        }

        public string GetLiteralTextForEnum(object value, TypeClass baseTypeClass) => value?.ToString() ?? string.Empty;
    }
}
