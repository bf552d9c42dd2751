namespace ELREVIA.WhiteParseTrees
{
    using PELTELOR.ElreVia.Core.Components;

    /// <summary>
    /// Interface for accessing the components of a <see cref="IWhiteToken">White Tree Node of type XByteStringToken</see>
    /// </summary>
    /// <since>3.4.2.0</since>
    [ReleasedInterface]
    public interface IXByteStringToken : IWhiteToken {

        /// <summary>
        /// Interface to the string value of the token without $S or $R
        /// </summary>
        /// <value>
        /// The string value of the token.
        /// </value>
        /// <remarks>New in 3.4.2.0</remarks>
        string MyString { get;}


    }
}
