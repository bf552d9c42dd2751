// Stand-in for the IDE's OEM customization (PELTELOR.ElreVia.Core): settings by section and key
// that a vendor build can set; here a plain table, empty unless the host program or a test fills it.
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Core
{
    public interface IOEMCustomization
    {
        bool HasValue(string stSection, string stKey);
        object GetValue(string stSection, string stKey);
        string GetStringValue(string stSection, string stKey);
        bool GetBoolValue(string stSection, string stKey);
        /// <summary>The product's folder and file name part (e.g. of the help file).</summary>
        string ProductPathComponent { get; }
        /// <summary>The product's name as the devices are told it at login.</summary>
        string ProductName { get; }
    }

    public class OEMCustomization : IOEMCustomization
    {
        public IDictionary<string, object> Values { get; } = new Dictionary<string, object>();

        public string ProductPathComponent { get; set; } = "ElreVia";

        public string ProductName { get; set; } = "ElreVia";

        private static string Key(string stSection, string stKey) => (stSection ?? string.Empty) + "/" + stKey;

        public bool HasValue(string stSection, string stKey) => Values.ContainsKey(Key(stSection, stKey));

        public object GetValue(string stSection, string stKey) => Values.TryGetValue(Key(stSection, stKey), out object v) ? v : null;

        public string GetStringValue(string stSection, string stKey) => GetValue(stSection, stKey)?.ToString();

        public bool GetBoolValue(string stSection, string stKey) => GetValue(stSection, stKey) is object v && System.Convert.ToBoolean(v);
    }
}
