namespace ELREVIA.WhiteParseTrees
{
    /// <summary>
    /// An expression of the white parse tree.
    /// </summary>
    public interface IWhiteExpression
    {
    }
}
