namespace ELREVIA.WhiteParseTrees
{
    /// <summary>
    /// A comment ((* ... *) or //) standing as a statement.
    /// </summary>
    public interface IWhiteCommentStatement : IWhiteStatement
    {
    }
}
