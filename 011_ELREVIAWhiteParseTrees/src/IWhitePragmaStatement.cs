namespace ELREVIA.WhiteParseTrees
{
    /// <summary>
    /// A pragma ({...}) standing as a statement.
    /// </summary>
    public interface IWhitePragmaStatement : IWhiteStatement
    {
    }
}
