namespace ELREVIA.WhiteParseTrees
{
    /// <summary>
    /// A token of the white parse tree.
    /// </summary>
    public interface IWhiteToken
    {
    }
}
