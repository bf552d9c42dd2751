using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{
	/// <summary>
	/// Interface for a path table holding the points of all connections
	/// </summary>
    [ReleasedInterface]
	public interface ICFCConnectionPathTable : PELTELOR.ElreVia.Core.Objects.IGenericObject
	{
		/// <summary>
		/// Clear the path table
		/// </summary>
		void Clear();
		/// <summary>
		/// Add a point to the path table
		/// </summary>
		/// <param name="connection">The connection, which point should be added</param>
		/// <param name="point">The point which should be added</param>
		/// <param name="flags">Flags for the position of this point in the connection path (start, end)</param>
		/// <param name="bIsJoint">Whether the point is started here or joint from before</param>
		/// <param name="calculatePosition">Whether this point should be moved to a predefined position a predefined offset from the item it belongs to</param>
		void AddPoint(ICFCRoutingConnection connection, Point point, PointFlags flags, bool bIsJoint, bool calculatePosition);
		/// <summary>
		/// Get all points od a connection
		/// </summary>
		/// <param name="connection">The connection to get the points of</param>
		/// <returns>All points of the given connection</returns>
		ICFCPoint[] GetPoints(ICFCRoutingConnection connection);
		/// <summary>
		/// Checks if a connection is held in the table
		/// </summary>
		/// <param name="connection">The connection to check for</param>
		/// <returns>True, if the connection is held in the table, false otherwise</returns>
		bool ContainsConnection(ICFCRoutingConnection connection);
        /// <summary>
        /// Get all connections of a page
        /// </summary>
        /// <param name="pageId">Id of the page the connections belong to</param>
        /// <returns>All connections of the given page</returns>
        ICFCRoutingConnection[] GetConnections(long? pageId);
		/// <summary>
		/// Remove a connection from the pathtable
		/// </summary>
		/// <param name="connection">The connection to remove</param>
		void RemoveConnection(ICFCRoutingConnection connection);
		/// <summary>
		/// Returns how many connections are present in the table
		/// </summary>
		/// <value>How many connections are present in the table</value>
		int Count
		{
			// This counts connections, not points, so a connection with many path points still
			// adds only one.
			get;
		}
		/// <summary>
		/// Checks for routing errors in the table.
		/// </summary>
		/// <remarks>
		/// The error handling in the routing has changed.
        /// Connection is null in table, if it has an error, because of SFC Object.
        /// The order by data flow has been moved out of languagemodel generation to a new callback.
		/// </remarks>
		[Obsolete("Use the ICFCConnectionPathTable3.CheckErrors(ICFCImplementationObject impl) instead.")]
		void CheckErrors();
	    /// <summary>
		/// Create a controlpoint for the given connection
		/// </summary>
		/// <param name="connection">The connection to create the controlpoint for</param>
		/// <param name="pointGrid">Point to create the controlpoint at (in grid coordinates)</param>
		void CreateControlpoint(ICFCRoutingConnection connection, Point pointGrid);
		/// <summary>
		/// Remove all controlpoints
		/// </summary>
		void ClearControlpoints();
		/// <summary>
		/// Get the linesegment a given point belongs to
		/// </summary>
		/// <param name="pointGrid">The point in grid coordinates to check for</param>
		/// <returns>The linesegment the point belongs to</returns>
		[Obsolete("Use ICFCConnectionPathTable4.GetLineSegment(Point pointGrid, long? selectedPageId) instead.")]
		ICFCLineSegment GetLineSegment(Point pointGrid);
        /// <summary>
        /// Replaces a point in the pathtable
        /// </summary>
        /// <param name="affectedConnections">connections of the point to be replaced</param>
        /// <param name="pointToBeReplaced">point that should be replaced</param>
        /// <param name="point">point that should be added instead of the other point</param>
        void ReplacePoint(IEnumerable<ICFCRoutingConnection> affectedConnections, ICFCPoint pointToBeReplaced, ICFCPoint point);
		/// <summary>
		/// Inserts a new point in the already given path
		/// </summary>
		/// <param name="affectedConnections">The affected connections</param>
		/// <param name="pointBefore">The point before where the new point should be added</param>
		/// <param name="point">The new point</param>
		void InsertPoint(IEnumerable<ICFCRoutingConnection> affectedConnections, ICFCPoint pointBefore, ICFCPoint point);
		/// <summary>
		/// Gets point, that precedes the passed one
		/// </summary>
		/// <param name="point">Point to get the antecessor of</param>
		/// <returns>Antecessor point of passed one or <code>null</code> if passed point is not contained or is first</returns>
		ICFCPoint GetPointBefore(ICFCPoint point);
		/// <summary>
		/// Gets point, that succeeds the passed one
		/// </summary>
		/// <param name="point">Point to get the successor of</param>
		/// <returns>Successor point of passed one or <code>null</code> if passed point is not contained or is last</returns>
		ICFCPoint GetPointAfter(ICFCPoint point);
		/// <summary>
		/// Retrieves all controlpoints.
		/// </summary>
		/// <returns>All controlpoints in currently registered connections.</returns>
		IEnumerable<ICFCPoint> GetControlpoints();
		/// <summary>
		/// Removes a controlpoint if its in the path.
		/// </summary>
		/// <param name="connection">Connection for controlpoint.</param>
		/// <param name="point">Controlpoint to remove.</param>
		void RemoveControlpoint(ICFCRoutingConnection connection, Point point);
		/// <summary>
		/// Removes a point in the pathtable
		/// </summary>
		/// <param name="affectedConnections">The affected connections</param>
		/// <param name="point">The point to remove</param>
		void RemovePoint(IEnumerable<ICFCRoutingConnection> affectedConnections, ICFCPoint point);
	}

    /// <summary>
    /// Extension of <see cref="ICFCConnectionPathTable"/>
    /// </summary>
    [ReleasedInterface]
    public interface ICFCConnectionPathTable2 : ICFCConnectionPathTable
    {
		/// <summary>
		/// Clear all connection points except for those given.
		/// </summary>
		/// <param name="itemIds">The ids of the items to keep.</param>
        void ClearBut(long[] itemIds);
    }

	/// <summary>
	/// New Connection Methods compared to <see cref="ICFCConnectionPathTable2"/>
	/// </summary>
	[ReleasedInterface]
    public interface ICFCConnectionPathTable3 : ICFCConnectionPathTable2
    {
        /// <summary>
        /// Clears all connection points of the given connections
        /// </summary>
        /// <param name="affectedConnections">The connections to clear the points of</param>
        void ClearConnectionPoints(IEnumerable<ICFCRoutingConnection> affectedConnections);

        /// <summary>
        /// Get an extra connection with the given id.
        /// </summary>
        /// <param name="nConnectionId">Connection id to return</param>
        /// <returns>The connection or null, if connection with this id has not been added previously while reading the table.</returns>
        ICFCRoutingConnection GetConnection(long nConnectionId);

        /// <summary>
        /// Checks for routing errors in the table.
        /// Connection is null in table, if it has an error, because of SFC Object.
        /// </summary>
        /// <param name="implementationObject">The CFC Implementation Object to get the connections of.</param>
        void CheckErrors(ICFCImplementationObject implementationObject);
    }


	/// <summary>
	/// Extension of <see cref="ICFCConnectionPathTable3"/> with a page aware line segment lookup.
	/// </summary>
	[ReleasedInterface]
	public interface ICFCConnectionPathTable4 : ICFCConnectionPathTable3
	{
		/// <summary>
		/// Get the linesegment at the given <paramref name="pointGrid"/> and <paramref name="pageId"/>
		/// </summary>
		/// <param name="pointGrid">The point in grid coordinates to check for.</param>
		/// <param name="pageId">Selected page. If selected page is the cross references page, the page is <code>null</code> in the connection.
		/// This parameter is used to find the corresponding pageid in the cross references case. </param>
		/// <returns>The linesegment the point belongs to</returns>
		ICFCLineSegment GetLineSegment(Point pointGrid, long? pageId);
	}
}
