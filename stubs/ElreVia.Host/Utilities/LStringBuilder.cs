// Stand-in for the IDE's string builder class.
using System.Text;

namespace PELTELOR.ElreVia.Utilities
{
    public class LStringBuilder
    {
        private readonly StringBuilder _sb = new StringBuilder();

        public int Length => _sb.Length;

        public char this[int index] => _sb[index];

        public LStringBuilder Insert(int index, string value)
        {
            _sb.Insert(index, value);
            return this;
        }

        public LStringBuilder Append(string st) { _sb.Append(st); return this; }

        public LStringBuilder Append(object o) { _sb.Append(o); return this; }

        public LStringBuilder Append(char c) { _sb.Append(c); return this; }

        public LStringBuilder AppendFormat(string stFormat, params object[] args) { _sb.AppendFormat(stFormat, args); return this; }

        public LStringBuilder AppendLine(string st) { _sb.AppendLine(st); return this; }

        public override string ToString() => _sb.ToString();
    }
}
