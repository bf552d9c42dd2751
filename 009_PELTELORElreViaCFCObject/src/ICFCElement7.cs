using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Extension of <see cref="ICFCElement"/>.
    /// </summary>
    /// <remarks>For the general extension interface, see also <see cref="ICFCElement"/>.</remarks>
    [ReleasedInterface]
    public interface ICFCElement7 : ICFCElement6
    {
        /// <summary>
        /// Gets whether this element supports setting of <see cref="IsFeedbackStart"/>.
        /// </summary>
        bool CanSetFeedbackStart { get; }

        /// <summary>
        /// Gets whether this element is the explicit start of a feedback.
        /// </summary>
        bool IsFeedbackStart { get; set; }
    }
}
