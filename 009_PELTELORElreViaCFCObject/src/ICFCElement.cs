using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject {
    /// <summary>
    /// Interface describing a CFC element/block
    /// </summary>
    [ReleasedInterface]
    public interface ICFCElement : ICFCItem
    {
        /// <summary>
        /// Gets the minimum number of input pins of this element
        /// </summary>
        /// <value> The minimum number of input pins of this element</value>
        int MinInputPinCount
        { get; }

        /// <summary>
        /// Gets the maximum number of input pins of this element
        /// </summary>
        /// <value> The maximum number of input pins of this element</value>
        int MaxInputPinCount
        { get; }

        /// <summary>
        /// Gets the minimum number of output pins of this element
        /// </summary>
        /// <value> The minimum number of output pins of this element</value>
        int MinOutputPinCount
        { get; }

        /// <summary>
        /// Gets the maximum number of output pins of this element
        /// </summary>
        /// <value> The maximum number of output pins of this element</value>
        int MaxOutputPinCount
        { get; }

        /// <summary>
        /// Gets whether this element has en/eno pins or not
        /// </summary>
        bool HasEnEno
        { get; }

        /// <summary>
        /// Gets / sets whether the this element has got en/eno feature or not
        /// </summary>
        bool EnEno
        { get; set; }

        /// <summary>
        /// Gets / sets the kind of call of this element
        /// </summary>
        KindOfCall KindOfCall
        { get; set; }

        /// <summary>
        /// Gets the input pins of this element
        /// </summary>
        ICFCItemList Inputs
        { get; }

        /// <summary>
        /// Gets the output pins this element
        /// </summary>
        ICFCItemList Outputs
        { get; }

        /// <summary>
        /// Gets the text of this element
        /// </summary>
        ICFCItemList Texts
        { get; }

        /// <summary>
        /// Gets the parameters of this element
        /// </summary>
        ICFCItemList Parameters
        { get; }

        /// <summary>
        /// Gets all contained CFC items this element
        /// </summary>
        ICFCItemList Items
        { get; }
    }
}
