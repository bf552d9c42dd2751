// Stand-in for the IDE's ini-file entry (PELTELOR.ElreVia.IniFiles): one "key=value" line.
namespace PELTELOR.ElreVia.IniFiles
{
    public class IniSectionEntry
    {
        private readonly string _stValue;

        public IniSectionEntry(string stKey, string stValue) { Key = stKey; _stValue = stValue; }

        public string Key { get; }

        public string GetValue() => _stValue;
    }
}
