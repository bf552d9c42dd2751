// Stand-in for the IDE's choice of expression to find at a source position.
namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public enum WhatToFind
    {
        DefaultSetting,
        SearchSmallest,
        SearchLargest,
        PreferredExpression
    }
}
