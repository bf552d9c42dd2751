using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject {
    /// <summary>
    /// Extension of <see cref="ICFCElement"/> containing owner page information.
    /// </summary>
    [ReleasedInterface]
    public interface ICFCElement2 : ICFCElement
    {
        /// <summary>
        /// Gets / sets the page this item belongs to
        /// </summary>
        ICFCPage OwningPage
        { get; set; }
        /// <summary>
        /// Return the Id of <see cref="OwningPage"/>.
        /// </summary>
        long OwningPageId
        { get; }
        

        /// <summary>
        /// Gets / sets the pagearea this element resides in
        /// </summary>
        PageArea PageArea
        { get; set; }
    }
}
