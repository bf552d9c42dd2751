// Stand-in for the IDE's undo manager interfaces (PELTELOR.ElreVia.Core.Objects).
using System;

namespace PELTELOR.ElreVia.Core.Objects
{
    public class UndoEventArgs : EventArgs
    {
        public UndoEventArgs(IUndoableAction action, object result)
        {
            Action = action;
            Result = result;
        }

        public IUndoableAction Action { get; }

        /// <summary>What Undo or Redo of the action returned.</summary>
        public object Result { get; }
    }

    public delegate void UndoEventHandler(object sender, UndoEventArgs e);

    public interface IUndoManager
    {
        bool CanUndo { get; }
        bool CanRedo { get; }
        string UndoDescription { get; }
        string RedoDescription { get; }
        /// <summary>Adds an action that was done already.</summary>
        void AddAction(IUndoableAction action);
        void BeginCompoundAction(string stDescription);
        void EndCompoundAction();
        object Undo();
        object Redo();
        void Clear();
        event UndoEventHandler ActionUndone;
        event UndoEventHandler ActionRedone;
    }

    public interface IUndoManager2 : IUndoManager
    {
        event EventHandler BeforeBeginCompoundAction;
        event EventHandler AfterEndCompoundAction;
    }
}
