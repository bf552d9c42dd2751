// Stand-in compiler: a STRING or WSTRING type with its declared length (STRING(n) or STRING[n];
// 80 characters when none is written).
using System.Text.RegularExpressions;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    internal class StandInStringType : StandInType, IStringType
    {
        internal StandInStringType(string stText, StandInContext context) : base(stText, context) { }

        public int Length => DeclaredLength(Text);

        internal static int DeclaredLength(string stText)
        {
            Match m = Regex.Match(stText, @"[\(\[]\s*(\d+)\s*[\)\]]");
            return m.Success ? int.Parse(m.Groups[1].Value) : 80;
        }
    }

    internal class StandInWStringType : StandInType, IWStringType
    {
        internal StandInWStringType(string stText, StandInContext context) : base(stText, context) { }

        public int Length => StandInStringType.DeclaredLength(Text);
    }
}
