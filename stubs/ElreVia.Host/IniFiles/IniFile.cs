// Stand-in for the IDE's ini-file reader (PELTELOR.ElreVia.IniFiles): "[Section]" lines and
// "key=value" entries; ';' and '#' start comment lines; names compare without case.
using System;
using System.Collections.Generic;
using System.IO;

namespace PELTELOR.ElreVia.IniFiles
{
    public class IniFile
    {
        private readonly Dictionary<string, IniSection> _sections = new Dictionary<string, IniSection>(StringComparer.OrdinalIgnoreCase);

        public void Load(string stPath)
        {
            _sections.Clear();
            IniSection section = null;
            foreach (string raw in File.ReadAllLines(stPath))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                    continue;
                if (line[0] == '[' && line.EndsWith("]"))
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    if (!_sections.TryGetValue(name, out section))
                        _sections[name] = section = new IniSection(name);
                }
                else if (section != null && line.IndexOf('=') > 0)
                {
                    int eq = line.IndexOf('=');
                    section.Add(new IniSectionEntry(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim()));
                }
            }
        }

        /// <summary>The section of that name; null when the file has none.</summary>
        public IniSection ReadSection(string stName) => _sections.TryGetValue(stName, out IniSection section) ? section : null;
    }
}
