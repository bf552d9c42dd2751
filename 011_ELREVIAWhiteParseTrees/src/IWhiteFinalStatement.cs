namespace ELREVIA.WhiteParseTrees
{
    /// <summary>
    /// The end of the text: the blanks after the last statement.
    /// </summary>
    public interface IWhiteFinalStatement : IWhiteStatement
    {
    }
}
