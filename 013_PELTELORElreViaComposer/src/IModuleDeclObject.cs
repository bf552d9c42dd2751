using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.TextDocument;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Object containing a <see cref="IMDecl"/>.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleDeclObject : IObject, IFindReplace3
    {
        /// <summary>
        /// Returns the text document containing the <see cref="IMDecl"/>.
        /// </summary>
        ITextDocument DeclText { get; }
        
        /// <summary>
        /// Gets the signature of this object.
        /// </summary>        
        string Signature {
            // Signature of the declaration; it can be compared to detect changes of the
            // declaration.
            get;
		}
    }
}
