namespace ELREVIA.WhiteParseTrees
{
    /// <summary>
    /// A documentation comment (///) standing as a statement.
    /// </summary>
    public interface IWhiteDocuCommentStatement : IWhiteStatement
    {
    }
}
