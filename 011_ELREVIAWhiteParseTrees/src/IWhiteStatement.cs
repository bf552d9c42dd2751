namespace ELREVIA.WhiteParseTrees
{
    /// <summary>
    /// A statement of the white parse tree; ToString gives its text as written, with the blanks and comments before it.
    /// </summary>
    public interface IWhiteStatement
    {
    }
}
