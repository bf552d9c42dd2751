// Stand-in for the IDE's comparison attribute (PELTELOR.ElreVia.ProjectCompare): whether a stored
// member counts when two versions of an object are compared.
using System;

namespace PELTELOR.ElreVia.ProjectCompare
{
    public enum ComparisonRelevance
    {
        DefaultRelevant,
        DefaultNotRelevant,
        AlwaysNotRelevant
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public class DefaultComparisonAttribute : Attribute
    {
        public DefaultComparisonAttribute(string stName, ComparisonRelevance relevance)
        {
            Name = stName;
            Relevance = relevance;
        }

        public string Name { get; }
        public ComparisonRelevance Relevance { get; }
    }
}
