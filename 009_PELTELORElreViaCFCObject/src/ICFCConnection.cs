using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{
	/// <summary>
	/// Interface describing a CFC connection
	/// </summary>
    [ReleasedInterface]
	public interface ICFCConnection : ICFCItem
	{
		/// <summary>
		/// Gets / sets the source pin of this connection
		/// </summary>
		ICFCPin SourcePin
		{
			// The pin object and SourcePinId describe the same end, so a setter that changes one
			// must leave the other matching.
			get;
			set;
		}
		
		/// <summary>
		/// Gets / sets the destination pin of this connection
		/// </summary>
		ICFCPin DestinationPin
		{
			// DestinationPinId must follow this pin whenever it is replaced, just as SourcePinId
			// follows the source pin.
			get;
			set;
		}

        /// <summary>
        /// Gets the Id of the source pin of this connection
        /// </summary>
        long SourcePinId { get; }

        /// <summary>
        /// Gets the Id of the destination pin of this connection
        /// </summary>
        long DestinationPinId { get; }
    }
}
