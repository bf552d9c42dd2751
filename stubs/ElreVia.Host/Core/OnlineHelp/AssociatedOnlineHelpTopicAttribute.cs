// Stand-in for the IDE's help-topic attribute (PELTELOR.ElreVia.Core.OnlineHelp): the help topic
// (chm::/page URL) that context help opens for a type; the online help service reads Url.
using System;

namespace PELTELOR.ElreVia.Core.OnlineHelp
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class AssociatedOnlineHelpTopicAttribute : Attribute
    {
        public AssociatedOnlineHelpTopicAttribute(string url) { Url = url; }

        public string Url { get; }
    }
}
