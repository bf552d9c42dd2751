// Stand-in for the IDE's undoable action (PELTELOR.ElreVia.Core.Objects): Undo and Redo return
// what to select afterwards (an object guid or null).
using System;

namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IUndoableAction
    {
        string Description { get; }
        object Undo();
        object Redo();
        bool Merge(IUndoableAction action);
    }

    /// <summary>An action that can move the data it keeps out of memory, one step at a time.</summary>
    public interface IMemoryOptimizableUndoableAction : IUndoableAction, IDisposable
    {
        bool IsMemoryOptimized { get; }
        void OptimizeMemoryOneStep();
    }
}
