using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Specifies an insertion into the declaration of a function
    /// (the target is a <see cref="IModuleInstanceToplevelInfo"/>).
    /// </summary>
    [ReleasedInterface]
    public interface IInsertDeclSpec {
        ///<summary>Check if all entry specs are valid.</summary>
        bool Check(IAnalyzerArgs args, IMDecl mdcl, IMDecl mdclFull);
        ///<summary>Actual body of the function.
        ///i.e. the collection of statements to be inserted.</summary>
        IList<IEntrySpec> EntrySpecs { get; }
        /// <summary>Specifies an existing parent section in the declaration with a path (separated by '.').
        /// (e.g. InputOutput.MyInput).</summary>
        /// <example>If null, no such section is required.</example>
        /// <example>When document is empty and section is "InitSection", the inserting code will lead to:
        /// <code>INITIA_SECTION
        /// [prefix]&lt;<see cref="IEntrySpec.DeclText"/>&gt;[suffix]
        /// END_SECTION
        /// </code>
        /// </example>
        string ParentSecPath { get; }
    }
}
