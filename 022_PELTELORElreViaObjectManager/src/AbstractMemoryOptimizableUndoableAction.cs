using System;
using System.Linq;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.ObjectManager
{
    // base class for undoable actions that facilitates memory optimization
    // via swapping out objects. It will call GetSwappedObjects the first time
    // that OptimizeMemoryOneStep is called and use its results for subsequent
    // calls until the next undo, redo or successful merge.
    // in OptimizeMemoryOneStep the first SwappedObject is checked for state
    // and optimized if necessary. Then it is removed from the queue of unconverted
    // data.
    internal abstract class AbstractMemoryOptimizableUndoableAction : IMemoryOptimizableUndoableAction
    {
        #region IUndoableAction implementation

        public abstract string Description
        {
            get;
        }

        #endregion

        #region IDisposable implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected abstract void Dispose(bool disposing);

        #endregion

        #region abstracts for derived classes

        protected abstract IEnumerable<SwappedObject> GetSwappedObjects();

        #endregion


        #region IMemoryOptimizableUndoableAction implementation

        /// <summary>
        /// Builds the queue on first use. Dequeued objects leave the queue, so this reports only on
        /// those still pending.
        /// </summary>
        public virtual bool IsMemoryOptimized
        {
            get
            {
                // IsMemoryOptimized can be invoked before the first GetSwappedObjects is done
                if (_swappedObjectsToBeMemoryOptimized == null)
                {
                    _swappedObjectsToBeMemoryOptimized = new LQueue<SwappedObject>(GetSwappedObjects());
                }
                
                return _swappedObjectsToBeMemoryOptimized.All((swappedObject) => swappedObject.IsMemoryOptimized);
            }
        }

        /// <summary>
        /// Handles at most one object per call, so callers spread the work out; an empty queue does
        /// nothing.
        /// </summary>
        public virtual void OptimizeMemoryOneStep()
        {
            if (_swappedObjectsToBeMemoryOptimized == null)
            {
                _swappedObjectsToBeMemoryOptimized = new LQueue<SwappedObject>(GetSwappedObjects());
            }
            if (_swappedObjectsToBeMemoryOptimized.Count > 0)
            {
                SwappedObject swapObject = _swappedObjectsToBeMemoryOptimized.Dequeue();
                if (!swapObject.IsMemoryOptimized)
                {
                    swapObject.OptimizeMemory();
                }
            }
        }

        public object Undo()
        {
            // Undo changes which objects are swapped, so the queue is rebuilt on the next call.
            _swappedObjectsToBeMemoryOptimized = null;
            return DoUndo();
        }

        public object Redo()
        {
            _swappedObjectsToBeMemoryOptimized = null;
            return DoRedo();
        }

        public bool Merge(IUndoableAction action)
        {
            // Only a successful merge resets the queue, and a failed merge leaves it as it was.
            if (DoMerge(action))
            {
                _swappedObjectsToBeMemoryOptimized = null;
                return true;
            }
            return false;
        }

        #endregion

        #region derived abstracts

        protected abstract object DoUndo();
        protected abstract object DoRedo();
        protected abstract bool   DoMerge(IUndoableAction action);

        #endregion

        private LQueue<SwappedObject> _swappedObjectsToBeMemoryOptimized;
    }
}
