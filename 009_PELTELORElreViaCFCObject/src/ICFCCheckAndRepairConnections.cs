using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.CFCObject
{
    /// <summary>
    /// Repair works by removing connections, so a successful call leaves fewer connections and the
    /// object changed; the processed count says how many were touched, not how many remain.
    /// </summary>
    [ReleasedInterface]
    [SuppressMessage("Minor Code Smell", "S101:Types should be named in PascalCase", Justification = "To stay consistant with the name of the object 'CFC'")]
    public interface ICFCCheckAndRepairConnections
    {
        /// <summary>
        /// Get a list of any objects that have invalid connections
        /// </summary>
        /// <param name="projectHandle">handle to project</param>
        IEnumerable<Guid> GetObjectsWithInvalidConnections(int projectHandle);

        /// <summary>
        /// Repair invalid connections, by removing them
        /// </summary>
        /// <param name="projectHandle">handle to project</param>
        /// <param name="objectToRepair">the object to repair</param>
        /// <param name="processedConnectionCount">How many connections were processed</param>
        bool TryRepairInvalidConnections(int projectHandle, Guid objectToRepair, out int processedConnectionCount);

        /// <summary>
        /// Repair invalid connections, by removing them
        /// </summary>
        /// <param name="projectHandle">handle to project</param>
        /// <param name="processedConnectionCount">How many connections were processed</param>
        bool TryRepairInvalidConnections(int projectHandle, out int processedConnectionCount);
    }
}
