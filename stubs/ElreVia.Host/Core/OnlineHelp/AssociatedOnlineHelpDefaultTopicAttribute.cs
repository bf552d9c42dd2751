// Stand-in for the IDE's default help-topic attribute: the topic that context help falls back to
// when a type has no topic of its own.
using System;

namespace PELTELOR.ElreVia.Core.OnlineHelp
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class AssociatedOnlineHelpDefaultTopicAttribute : Attribute
    {
        public AssociatedOnlineHelpDefaultTopicAttribute(string url) { Url = url; }

        public string Url { get; }
    }
}
