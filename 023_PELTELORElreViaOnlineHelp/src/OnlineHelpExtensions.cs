/*
 * Defines the JSON shapes for offline help extension data: search entries, table-of-contents nodes
 * and product menu entries, serialized with Newtonsoft.Json. Input types describe what an
 * extension provides. TocObject and ProductsinfoObject are the output forms built from those
 * inputs through their copy constructors.
 */
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Messages;
using Newtonsoft.Json;

namespace PELTELOR.ElreVia.OnlineHelp
{
    public class FuzzydataObject
    {
        public string title { get; set; }
        public string url { get; set; }
        public string breadcrumbs { get; set; }
        public string snippet { get; set; }
        public string body { get; set; }
    }

    public class TocObject
    {
        const string classDefault = "topic-link section";
        public TocObject() { }
        /// <summary>
        /// Copies the top-level input without its placement fields. A null input gives a node whose
        /// members are all null.
        /// </summary>
        public TocObject(TocObjectTopLevelInput toplevelObj)
        {
            url = toplevelObj?.url;
            text = toplevelObj?.text;
            children = toplevelObj?.children;
        }

        public string url { get; set; }
        public string text { get; set; }
        /// <summary>
        /// Always serializes as "topic-link section". The setter discards whatever it is given, so
        /// deserialized values cannot change it.
        /// </summary>
        public string @class { get { return classDefault; } set { } }
        /// <summary>
        /// Ignoring nulls omits "children" for leaf nodes instead of writing null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<TocObject> children { get; set; }
    }

    public class TocObjectTopLevelInput
    {
        private string appendBelow;
        private string insertAfter;

        public string url { get; set; }
        public string text { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<TocObject> children { get; set; }
        /// <summary>
        /// append_below and insert_after are mutually exclusive. The value set first is kept, and a
        /// later attempt to set the other posts a warning and leaves that other field null. During
        /// deserialization, whichever key comes first in the JSON therefore wins. An empty string
        /// counts as unset.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string append_below
        {
            get => appendBelow; set{
                if (!string.IsNullOrEmpty(insertAfter))
                {
                    APEnvironment.MessageStorage.AddMessage(OfflineHelpMessage.Category, new OfflineHelpMessage(string.Format(Strings.OfflineHelp_DuplicateInsert), Severity.Warning));
                    appendBelow = null;
                    return;
                }
                appendBelow = value;
                }
        }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string insert_after
        {
            get => insertAfter; set
            {
                if (!string.IsNullOrEmpty(appendBelow))
                {
                    APEnvironment.MessageStorage.AddMessage(OfflineHelpMessage.Category, new OfflineHelpMessage(string.Format(Strings.OfflineHelp_DuplicateInsert), Severity.Warning));
                    insertAfter = null;
                    return;
                }
                insertAfter = value;
            }
        }
    }

    public class ProductsinfoMainObject
    {
        public string test { get; set; }
        /// <summary>
        /// Each entry here is a ProductsinfoObject, so a menu can nest to any depth through
        /// children.
        /// </summary>
        public List<ProductsinfoObject> mainMenu { get; set; }
    }

    public class ProductsinfoObject
    {
        public string title { get; set; }
        public string icon { get; set; }
        public string url { get; set; }
        /// <summary>
        /// Starts as an empty list, so children can be added without a null check.
        /// </summary>
        public List<ProductsinfoObject> children { get; set; } = new List<ProductsinfoObject>();

        public ProductsinfoObject() { }
        /// <summary>
        /// Copies only title, icon and url. A null input leaves all three null, and children stays
        /// the empty list.
        /// </summary>
        public ProductsinfoObject(ProductsinfoObjectInput productinfoObj)
        {
            title = productinfoObj?.title;
            icon = productinfoObj?.icon;
            url = productinfoObj?.url;
        }
    }

    public class ProductsinfoObjectInput
    {
        public string title { get; set; }
        public string icon { get; set; }
        public string url { get; set; }
    }
}
