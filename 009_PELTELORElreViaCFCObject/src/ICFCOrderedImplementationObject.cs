using System;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Interface for any implementation object or other external party that owns an ordered <see cref="ICFCImplementationObject"/>
    /// (ordered by data flow or by position . It's up to the IOBJ owner to order the implementation object when necessary.
    /// This provides an access point to query the fields of the ICFCImplementationObject created by orderByDataFlow 
    /// in a thread-safe environment. This way, deadlocks can be avoided and running the app will not suspend.
    /// </summary>
    [ReleasedInterface]
    public interface ICFCOrderedImplementationObject
    {
        /// <summary>
        /// Gets the ICFCImplementationObject created by the OrderByDataFlow.
        /// A thread-safe way to retrieve the fields of created by the 
        /// method OrderByDataFlow.
        /// This will be set to null in CFCImplementationObjectOrdered.Dispose()
        /// </summary>
        ICFCImplementationObject OrderedImplementationObject { get; }

        /// <summary>
        /// Indicates whether an ordered <see cref="ICFCImplementationObject"/> has an possible anomaly in its execution order
        /// </summary>
        bool? HasExecutionOrderAnomalies { get; }

        /// <summary>
        /// Indicates whether the OBJ owning an ordered <see cref="ICFCImplementationObject"/> is performing an asynchronous OrderByDataFlow
        /// </summary>
        bool IsDuringAsyncronousOrderByDataFlow { get; }

        /// <summary>
        /// The algorithm for OrderByDataFlow
        /// </summary>
        void OrderByDataFlow();

        /// <summary>
        /// Event to notify the end of the asynchronous execution of OrderByDataFlow
        /// </summary>
        event EventHandler<EventArgs> AsyncLanguageModelGenerationFinished;
    }
}
