using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{
	/// <summary>
	/// A segment of a connection (describes the lines between two points.
	/// </summary>
    [ReleasedInterface]
	public interface ICFCLineSegment
	{
		/// <summary>
		/// Gets / sets the start point of this linesegment
		/// </summary>
		ICFCPoint StartPoint
		{
			// Start and end are separate point objects, so moving one end does not move a
			// neighbouring segment unless they share the same point instance.
			get;
			set;
		}
		
		/// <summary>
		/// Gets / sets the end point of this linesegment
		/// </summary>
		ICFCPoint EndPoint
		{
			get;
			set;
		}

		/// <summary>
		/// Gets / sets the orientation of this linesegment
		/// </summary>
		Orientation Orientation
		{
			// Orientation should agree with the start and end points; changing a point without
			// updating it leaves the two disagreeing.
			get;
			set;
		}
		
		/// <summary>
		/// Gets / sets a list of all connections this linesegment belongs to
		/// </summary>
		IEnumerable<ICFCRoutingConnection> ExistingConnections
		{
			// A segment shared by several connections lists all of them, so removing one
			// connection should not drop the segment while others still use it.
			get;
			set;
		}

	}
}
