using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Base for a IEC type declaration
    /// </summary>
    [ReleasedInterface]
    public interface IIECType  {
        /// <summary>
        /// Declared name of the type, not qualified.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Qualified name of the type as seen from the given project and application; it may differ
        /// between applications of the same project.
        /// </summary>
        string GetQualifiedName(int nProj, Guid gdApp);
        ///<summary>The actual LMM semantic type</summary>
        IType LMMType { get; }
    }

    /// <summary>
    /// Array type declaration.
    /// </summary>
    [ReleasedInterface]
    public interface IIECArrayType : IIECType {
        /// <example>The base type of 'ARRAY[10..10.. 2] OF INT' is 'INT'</example>
        IIECType Base { get; }
        /// <summary>
        /// Index ranges of the array, one entry for each dimension, in declaration order.
        /// </summary>
        IList<IArrayRange> Ranges { get; }
    }
    /// <summary>
    /// Pointer type declaration.
    /// </summary>
    [ReleasedInterface]
    public interface IIECPointerType : IIECType {
        /// <example>The base type of 'POINTER TO INT' is 'INT'</example>
        IIECType Base { get; }
    }
    ///<summary>'Declaration' of an user defined type</summary>
    /// <example>In
    ///<code>TYPE T
    ///TYPE U
    ///FUNCTION_BLOCK FB
    ///</code>
    /// T, U and FB are user defined types, whereas INT is not.</example>
    [ReleasedInterface]
    public interface IIECUserDefType : IIECType {
        /// <summary>
        /// Source position of the user-defined type declaration, e.g. as a target for navigation.
        /// </summary>
        ISourcePos Pos { get; }
    }
}
