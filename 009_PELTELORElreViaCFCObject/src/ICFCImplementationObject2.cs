using System.CodeDom;
using System.Drawing;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.ImplementationObject;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Extension of <see cref="ICFCImplementationObject"/>
    /// </summary>
    /// <remarks>
    ///   A CFC object has a collection of all contained cfc items. This collection is hierarchical. That means that CFC pins belonging to
    ///   a CFC element are not in the items collection but child collections of the CFC element. There are several special item collections
    ///   belonging to elements e.g. inputs, outputs, parameters, etc. The elements of a item collection are called items to distinguish them
    ///   from the items of the cfc implementation object.
    /// </remarks>
    [ReleasedInterface]
    public interface ICFCImplementationObject2 : ICFCImplementationObject
    {
        /// <summary>
        /// Gets/sets whether the canvas is auto sized or not.
        /// </summary>
        bool AutoSizeCanvas { get; set; }

        /// <summary>
        /// Gets / sets the canvas size
        /// </summary>
        /// <value>The canvas size</value>
        Size CanvasSize { get; set; }
    }
}
