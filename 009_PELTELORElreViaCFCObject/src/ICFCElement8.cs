using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{

/// <summary>
/// Interface describing a CFC element/block.
/// </summary>
/// <remarks>For the general extension interface, see also <see cref="ICFCElement"/>.</remarks>
[ReleasedInterface]
public interface ICFCElement8 : ICFCElement7
{
    /// <summary>
    /// Gets whether this pin can be routed over two editors with connection marks.
    /// </summary>
    bool CanRouteOver2Editors
    { get; }

    /// <summary>
    /// Gets whether this element is routed over 2 editors with connection marks.
    /// </summary>
    bool IsRoutedOver2Editors
    { get; set; }

    /// <summary>
    /// Gets / sets the Guid of the host that owns the element to which this element is connected AT THE SOURCE of this element.
    /// Either the host owning the source element or null.
    /// <remarks>
    /// Only relevant if <see cref="IsRoutedOver2Editors"/> is true.
    /// </remarks>
    /// </summary>
    Guid ConnectedSourceHostGuid
    { get; set; }

    /// <summary>
    /// Gets / sets the Guid of the host that owns the element to which this element is connected at at the sink of this element.
    /// Either the host owning the sink element or null.
    /// <remarks>
    /// Only relevant if <see cref="IsRoutedOver2Editors"/> is true.
    /// </remarks>
    /// </summary>
    Guid ConnectedSinkHostGuid
    { get; set; }

    /// <summary>
    /// Gets / sets the connection mark Id of the src element to which this element is connected.
    /// Can be -1 if this is not initialized.
    /// <remarks>
    /// Only relevant if <see cref="IsRoutedOver2Editors"/> is true.
    /// </remarks>
    /// </summary>
    long ConnectedSrcConnMarkId
    { get; set; }

    /// <summary>
    /// Gets / sets the global connection mark name of this element.
    /// </summary>
    /// <remarks>Only relevant if <see cref="IsRoutedOver2Editors"/> is true.</remarks>
    string RoutedConnMarkGlobalVariableName
    { get; set; }

    /// <summary>
    /// Gets / sets the connection mark data type of this element.
    /// </summary>
    /// <remarks>Only relevant if <see cref="IsRoutedOver2Editors"/> is true.</remarks>
    string RoutedConnMarkGlobalVariableType
    { get; set; }
}
}
