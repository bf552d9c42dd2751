// Stand-in for the IDE's exception of the language-model utilities (PELTELOR.ElreVia.LanguageModelUtilities).
using System;

namespace PELTELOR.ElreVia.LanguageModelUtilities
{
    public class LanguageModelUtilitiesException : Exception
    {
        public LanguageModelUtilitiesException(string message) : base(message) { }
    }
}
