/*
 * Each public method builds one request with Create and sends it through ExecuteService on the
 * given device. Create opens a service in group SG_SETTINGS with the chosen service number and
 * appends the section and key as UTF-8 tags, and the value only when one is given. Only the read
 * looks at the reply, walking its tags for the value tag.
 */
using System.Text;
using PELTELOR.ElreVia.Core.Online;

namespace PELTELOR.ElreVia.DeviceCommunicationEditor.GatewayConfig
{
    /// <summary>
    /// Reads and writes the configuration (section, key, value) of a connected device through the
    /// settings services: 1 read, 2 write, 3 remove; the value comes back in tag 0x12.
    /// </summary>
    internal static class ConfigHandler
    {
        internal const long SG_SETTINGS = 0x1F;
        private const ushort SRV_READ = 1;
        private const ushort SRV_WRITE = 2;
        private const ushort SRV_REMOVE = 3;
        private const int TAG_SECTION = 0x10;
        private const int TAG_KEY = 0x11;
        private const int TAG_VALUE = 0x12;

        internal static string ReadConfigString(IOnlineDevice online, string stSection, string stKey)
        {
            IServiceReader reader = online.ExecuteService(Create(online, SRV_READ, stSection, stKey, null));
            foreach (IServiceTagReader tag in reader)
            {
                // The first tag with id 0x12 wins; any other tags in the reply are skipped.
                if (tag.TagId == TAG_VALUE)
                    return tag.ReadString(Encoding.UTF8);
            }
            // Null means the reply held no value tag, so callers must be ready for a null result.
            return null;
        }

        internal static void WriteConfigString(IOnlineDevice online, string stSection, string stKey, string stValue)
        {
            online.ExecuteService(Create(online, SRV_WRITE, stSection, stKey, stValue));
        }

        internal static void RemoveConfigString(IOnlineDevice online, string stSection, string stKey)
        {
            online.ExecuteService(Create(online, SRV_REMOVE, stSection, stKey, null));
        }

        private static ITaggedServiceWriter Create(IOnlineDevice online, ushort usService, string stSection, string stKey, string stValue)
        {
            ITaggedServiceWriter writer = online.CreateService(SG_SETTINGS, usService);
            Add(writer, TAG_SECTION, stSection);
            Add(writer, TAG_KEY, stKey);
            // Read and remove pass null, so their requests carry only the section and key tags.
            if (stValue != null)
                Add(writer, TAG_VALUE, stValue);
            return writer;
        }

        private static void Add(ITaggedServiceWriter writer, int nTag, string stText)
        {
            // Each text becomes its own data tag: the UTF-8 bytes are written and then padded with
            // zero fill bytes to the alignment of Align40.
            IDataNodeWriter node = writer.AddDataTag(nTag, ContentAlignment.Align40);
            node.Write(stText, Encoding.UTF8);
            node.AlignWithFillByte(0);
        }
    }
}
