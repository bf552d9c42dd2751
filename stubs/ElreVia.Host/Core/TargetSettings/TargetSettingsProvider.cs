// Stand-in for the IDE's registry of target settings: any path is known; values are converted on
// reading (missing or unreadable values give false, 0 or null).
using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.TargetSettings
{
    [TypeGuid("{7b9d1e24-6c3a-4f85-b2e7-9a0c5d1f3e62}")]
    public class TargetSettingsProvider : ITargetSettingsProvider
    {
        public IRegisteredTargetSetting GetSetting(string stPath) => new Setting(stPath);

        private sealed class Setting : IRegisteredTargetSetting
        {
            public Setting(string stPath) { Path = stPath; }

            public string Path { get; }

            public bool GetBoolValue(ITargetSettings ts)
            {
                string st = GetStringValue(ts);
                return st != null && (st.Equals("true", StringComparison.OrdinalIgnoreCase) || st == "1");
            }

            public int GetIntValue(ITargetSettings ts) => ToInt(GetStringValue(ts));

            public string GetStringValue(ITargetSettings ts) => ts?.GetValue(Path);

            public int GetCount(ITargetSettings ts)
            {
                string st = GetStringValue(ts);
                return string.IsNullOrEmpty(st) ? 0 : st.Split('|').Length;
            }

            public string GetStringValue(ITargetSettings ts, int nIndex)
            {
                string st = GetStringValue(ts);
                string[] items = st == null ? new string[0] : st.Split('|');
                return nIndex >= 0 && nIndex < items.Length ? items[nIndex].Trim() : null;
            }

            public int GetIntValue(ITargetSettings ts, int nIndex) => ToInt(GetStringValue(ts, nIndex));

            private static int ToInt(string st)
            {
                if (st == null)
                    return 0;
                st = st.Trim();
                if (st.StartsWith("16#"))
                    return Convert.ToInt32(st.Substring(3).Replace("_", ""), 16);
                return int.TryParse(st, out int n) ? n : 0;
            }
        }
    }
}
