using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Module declaration.
    /// </summary>
    [ReleasedInterface]
    public interface IMDecl
    {
        /// <summary>Syntax of the declaration.</summary>
        IMDeclSyn DeclSyn { get; }
        /// <summary>Declaration implementing the module.</summary>
        IDecl ImplementedBy { get; }
        /// <summary>Imported module declaration.</summary>
        IMDecl Imports { get; }
        /// <summary>Sections of the declaration.</summary>
        IEnumerable<ISec> Sections { get; }
    }

    /// <summary>
    /// Module declaration with macro module section.
    /// </summary>
    [ReleasedInterface]
    public interface IMDecl2 : IMDecl
    {
        /// <summary>Macro module section.</summary>
        ISec MacroModule { get; }
        /// <summary>Updates the declaration implementing the module.</summary>
        void UpdateImplementedByDecl(IDecl decl);
    }

    /// <summary>
    /// Syntax of a module declaration.
    /// </summary>
    [ReleasedInterface]
    public interface IMDeclSyn
    {
        /// <summary>
        /// Token of the module name.
        /// </summary>
        IEntrySyn ModuleName { get; }
        /// <summary>
        /// Token of the declaration named as implementation, matching IMDecl.ImplementedBy.
        /// </summary>
        IEntrySyn ImplementedBy { get; }
        /// <summary>
        /// Token of the imported module declaration, matching IMDecl.Imports.
        /// </summary>
        IEntrySyn Imports { get; }
        /// <summary>
        /// Source position of the whole module declaration.
        /// </summary>
        ISourcePos Pos { get; }
        /// <summary>
        /// Syntax of the sections in source order.
        /// </summary>
        IList<ISecSyn> Sections { get; }
    }

    /// <summary>
    /// Syntax of a module declaration with comment.
    /// </summary>
    [ReleasedInterface]
    public interface IMDeclSyn2 : IMDeclSyn
    {
        /// <summary>
        /// Comment token attached to the module declaration.
        /// </summary>
        IMTokenComment Comment { get; }
    }
}
