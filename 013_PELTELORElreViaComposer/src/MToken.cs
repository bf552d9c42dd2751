using System;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// One token in a module declaration.
    /// </summary>
    /// <remarks>
    /// A module macro declaration (see <see cref="IMDecl"/>) can be evaluated using
    /// the <see cref="IAnalyzer"/> interface.
    /// Analyzing a macro declaration will call a visitor of type <see cref="IAnalyzerVisitor2"/>
    /// for each macro token including comments.
    /// </remarks>
    /// <seealso cref="IAnalyzer"/>
    /// <seealso cref="IMDecl"/>
    [ReleasedInterface]
    public interface IMToken
    {
        /// <summary>
        /// Kind of token; it tells which derived token interface this instance can be cast to.
        /// </summary>
        EMTokenType TokenType { get; }
        /// <summary>
        /// Position of the token within the declaration text.
        /// </summary>
        ITokPos Pos { get; }
    }

    /// <summary>
    /// An identifier in a module macro declaration.
    /// </summary>
    [ReleasedInterface]
    public interface IMTokenId : IMToken
    {
        /// <summary>Is the name of the identifier.</summary>
        string Name { get; }
    }

    /// <summary>
    /// An 'error' in a module macro declaration.
    /// </summary>
    /// <remarks>
    /// Error-tokens can appear in implicit code parts that are not access by the referring device
    /// (e.g. code parts that are only within a macro branch that is not taken).
    /// </remarks>
    [ReleasedInterface]
    public interface IMTokenError : IMToken
    {
        /// <summary>Is the error text.</summary>
        string Message { get; }
    }

    /// <summary>
    /// An operator in a module macro declaration.
    /// </summary>
    [ReleasedInterface]
    public interface IMTokenOp : IMToken
    {
        /// <summary>Is the text of the operator (e.g. "{").</summary>
        string Operator { get; }
    }

    /// <summary>
    /// A comment in a module macro declaration.
    /// </summary>
    [ReleasedInterface]
    public interface IMTokenComment : IMToken
    {
        /// <summary>Is the comment text.</summary>
        string Comment { get; }
    }

    /// <summary>A literal in a module macro declaration.</summary>
    [ReleasedInterface]
    public interface IMTokenLit : IMToken
    {
        /// <summary>Literal type.</summary>
        TypeClass Class { get; }

        /// <summary>
        /// String representation of literal value with prefixes and suffixes.
        /// </summary>
        /// <remarks>This is produced by <see cref="LiteralParser.ParseValue(TypeClass, string, string)"/>.
        /// If <see cref="Class"/> is <see cref="TypeClass.INT"/> the type is unknown therefore it is wise to use <see cref="IMTokenIntLit"/>
        /// which can be down-cast safely. For <see cref="TypeClass.DATE">date</see> and <see cref="TypeClass.TOD">time</see>
        /// values the typed pendand literals (<see cref="TypeClass.pDATE"/> and <see cref="TypeClass.pTOD"/>) are used.</remarks>
        string LitValue { get; }

        /// <summary>Literal value as object.
        /// May be null if the value can't be parsed.
        /// The object in instance of the member <see cref="Class"/> class.</summary>
        /// <remarks>For <see cref="TypeClass.INT"/> the type of the contained value
        /// is classified using <see cref="LiteralParser.clsGetInt(string)"/>.</remarks>
        object Value { get; }
    }

    /// <summary>
    /// Integer literal whose signedness has been resolved, so the matching value property can be
    /// read without overflow.
    /// </summary>
    [ReleasedInterface]
    public interface IMTokenIntLit : IMTokenLit
    {
        /// <summary>
        /// When true, read SignedValue; otherwise read UnsignedValue.
        /// </summary>
        bool IsSigned { get; }
        /// <summary>
        /// Value of the literal when IsSigned is true.
        /// </summary>
        long SignedValue { get; }
        /// <summary>
        /// Value of the literal when IsSigned is false; it covers values above long.MaxValue.
        /// </summary>
        ulong UnsignedValue { get; }
    }
}
