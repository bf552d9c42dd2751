namespace ELREVIA.WhiteParseTrees
{
    using System.Collections.Generic;

    /// <summary>
    /// Parses structured text into the statements of the white (lossless) parse tree.
    /// </summary>
    public interface IWhiteParserService
    {
        /// <summary>
        /// The statements of an ST implementation; their texts joined give the input again.
        /// </summary>
        IEnumerable<IWhiteStatement> ParseStImplementation(string stText);
    }
}
