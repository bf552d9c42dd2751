namespace ELREVIA.WhiteParseTrees
{
    /// <summary>
    /// An empty statement: a semicolon alone.
    /// </summary>
    public interface IWhiteEmptyStatement : IWhiteStatement
    {
    }
}
