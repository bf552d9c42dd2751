namespace ELREVIA.WhiteParseTrees
{
    using PELTELOR.ElreVia.Core.Components;
    using System.CodeDom;


    /// <summary>
    /// Interface for accessing the components of a <see cref="IWhiteXStringLiteralExpression">White Tree Node of type XStringLiteralExpression</see>. Basically the same as <see cref="IWhiteStringLiteralExpression"/>.
    /// </summary>
    /// <since>3.4.2.0</since>
    [ReleasedInterface]
    public interface IWhiteXStringLiteralExpression : IWhiteExpression
    {

        //***********************************************************************	
        // Properties

        /// <summary>
        /// Interface to the string value of the literal without apostrophes.
        /// </summary>
        /// <value>
        /// The string value of the literal.
        /// </value>
        /// <remarks>New in 3.4.2.0</remarks>
        string Value { get;}
        

        /// <summary>
        /// The string token containing $S or $R
        /// </summary>
        /// <value>
        /// The token with the load instruction.
        /// </value>
        /// <remarks>New in 3.4.2.0</remarks>
        IXByteStringToken StringToken { get; set; }


    }
}
