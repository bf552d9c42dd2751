using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.LibManEditor.InputsOutputsView
{
    /// <summary>
    /// A row of the inputs/outputs view: a group (inputs, in/outs, outputs) with its variables, or a
    /// variable with name, type, initial value and comment.
    /// </summary>
    internal class InputsOutputsTreeTableNode : ITreeTableNode
    {
        private readonly List<InputsOutputsTreeTableNode> _children = new List<InputsOutputsTreeTableNode>();
        private readonly string[] _values;

        internal InputsOutputsTreeTableNode(InputsOutputsTreeTableNode parent, VariableInfo variable, params string[] values)
        {
            Parent = parent;
            Variable = variable;
            _values = values;
            parent?._children.Add(this);
        }

        /// <summary>
        /// The variable of the row; null for a group.
        /// </summary>
        internal VariableInfo Variable { get; }

        internal IEnumerable<InputsOutputsTreeTableNode> Children => _children;

        public ITreeTableNode Parent { get; }
        public bool HasChildren => _children.Count > 0;
        public int ChildCount => _children.Count;
        public ITreeTableNode GetChild(int nIndex) => _children[nIndex];
        public int GetIndex(ITreeTableNode node) => _children.IndexOf(node as InputsOutputsTreeTableNode);
        public object GetValue(int nColumnIndex) => nColumnIndex < _values.Length ? _values[nColumnIndex] : null;
        public bool IsEditable(int nColumnIndex) => false;
        public void SetValue(int nColumnIndex, object value) => throw new InvalidOperationException();
        public void SwapChildren(int nIndex1, int nIndex2) { }
    }
}
