using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Adds the ability to 'Go to Definition' for a FB(-like) object in the language module
    /// </summary>
    [ReleasedInterface]
    public interface IGotoDefinition {
        /// <summary>
        /// Returns the source position of the definition for the given identifier token, resolved
        /// against the entry and the module declaration.
        /// </summary>
        ISourcePos GetDefinitionPos(IMTokenId idTok, IEntry2 ent, IMDecl declMd);
    }
}
