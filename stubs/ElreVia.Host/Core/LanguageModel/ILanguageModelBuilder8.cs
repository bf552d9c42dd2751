// Stand-in for the IDE's language-model builder, version 8 (attributes of an ST body).
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Core.LanguageModel
{
    public interface ILanguageModelBuilder8 : ILanguageModelBuilder4
    {
        ISequenceStatement ParseSTSnippet(string stSnippet);

        /// <summary>The {attribute 'name' [:= 'value']} pragmas before the first statement: name and value (or null).</summary>
        IEnumerable<KeyValuePair<string, string>> GetAttributesDefinedAtTopOfSequence(ISequenceStatement sequence);
    }
}
