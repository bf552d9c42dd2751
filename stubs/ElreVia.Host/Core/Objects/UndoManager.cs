// Stand-in for the IDE's undo manager: undo and redo stacks of actions, compound actions, and the
// memory optimization of actions (their undo data swapped to files) done right after each step
// instead of at idle time.
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Core.Objects
{
    [TypeGuid("{4d8b2a17-6e3c-4f91-b5a0-8c7d6e5f4a31}")]
    public class UndoManager : IUndoManager2
    {
        private readonly Stack<IUndoableAction> _undo = new Stack<IUndoableAction>();
        private readonly Stack<IUndoableAction> _redo = new Stack<IUndoableAction>();
        private readonly Stack<CompoundAction> _compounds = new Stack<CompoundAction>();

        public event UndoEventHandler ActionUndone;
        public event UndoEventHandler ActionRedone;
        public event EventHandler BeforeBeginCompoundAction;
        public event EventHandler AfterEndCompoundAction;

        public bool CanUndo => _compounds.Count == 0 && _undo.Count > 0;
        public bool CanRedo => _compounds.Count == 0 && _redo.Count > 0;
        public string UndoDescription => _undo.Count > 0 ? _undo.Peek().Description : null;
        public string RedoDescription => _redo.Count > 0 ? _redo.Peek().Description : null;

        public void AddAction(IUndoableAction action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            if (_compounds.Count > 0)
            {
                _compounds.Peek().Actions.Add(action);
                return;
            }
            Push(action);
        }

        private void Push(IUndoableAction action)
        {
            DisposeAll(_redo);
            if (_undo.Count == 0 || !_undo.Peek().Merge(action))
                _undo.Push(action);
            Optimize();
        }

        public void BeginCompoundAction(string stDescription)
        {
            BeforeBeginCompoundAction?.Invoke(this, EventArgs.Empty);
            _compounds.Push(new CompoundAction(stDescription));
        }

        public void EndCompoundAction()
        {
            if (_compounds.Count == 0)
                throw new InvalidOperationException("No compound action is open.");
            CompoundAction compound = _compounds.Pop();
            if (compound.Actions.Count > 0)
                AddAction(compound.Actions.Count == 1 && string.IsNullOrEmpty(compound.Description) ? compound.Actions[0] : compound);
            AfterEndCompoundAction?.Invoke(this, EventArgs.Empty);
        }

        public object Undo()
        {
            if (!CanUndo)
                throw new InvalidOperationException("There is nothing to undo.");
            IUndoableAction action = _undo.Pop();
            object result = action.Undo();
            _redo.Push(action);
            Optimize();
            ActionUndone?.Invoke(this, new UndoEventArgs(action, result));
            return result;
        }

        public object Redo()
        {
            if (!CanRedo)
                throw new InvalidOperationException("There is nothing to redo.");
            IUndoableAction action = _redo.Pop();
            object result = action.Redo();
            _undo.Push(action);
            Optimize();
            ActionRedone?.Invoke(this, new UndoEventArgs(action, result));
            return result;
        }

        public void Clear()
        {
            DisposeAll(_undo);
            DisposeAll(_redo);
        }

        private void Optimize()
        {
            foreach (IMemoryOptimizableUndoableAction action in _undo.Concat(_redo).SelectMany(Flatten).OfType<IMemoryOptimizableUndoableAction>())
            {
                for (int i = 0; i < 1000 && !action.IsMemoryOptimized; i++)
                    action.OptimizeMemoryOneStep();
            }
        }

        private static IEnumerable<IUndoableAction> Flatten(IUndoableAction action)
            => action is CompoundAction compound ? compound.Actions.SelectMany(Flatten) : new[] { action };

        private static void DisposeAll(Stack<IUndoableAction> stack)
        {
            foreach (IUndoableAction action in stack.SelectMany(Flatten))
                (action as IDisposable)?.Dispose();
            stack.Clear();
        }

        private sealed class CompoundAction : IUndoableAction
        {
            public CompoundAction(string stDescription) { Description = stDescription; }

            public List<IUndoableAction> Actions { get; } = new List<IUndoableAction>();

            public string Description { get; }

            public object Undo()
            {
                object result = null;
                for (int i = Actions.Count - 1; i >= 0; i--)
                    result = Actions[i].Undo();
                return result;
            }

            public object Redo()
            {
                object result = null;
                foreach (IUndoableAction action in Actions)
                    result = action.Redo();
                return result;
            }

            public bool Merge(IUndoableAction action) => false;
        }
    }
}
