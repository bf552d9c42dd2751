/*
 * Builds the table model of the inputs/outputs view: four columns, then one group row each for
 * inputs, in/outs and outputs, with one child row per variable. Groups with no variables are left
 * out, so the table has between zero and three groups. FindNode searches the variable rows by name
 * for the controller, which focuses the row it finds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.LibManEditor.InputsOutputsView
{
    /// <summary>
    /// The inputs, in/outs and outputs of a signature, each a group of its variables (an empty group
    /// is left out).
    /// </summary>
    internal class InputsOutputsTreeTableModel : AbstractTreeTableModel
    {
        internal InputsOutputsTreeTableModel(IList<VariableInfo> inputs, IList<VariableInfo> inOuts, IList<VariableInfo> outputs)
        {
            // The column order (name, type, initial value, comment) must match the value order
            // passed to each variable row in AddGroup.
            UnderlyingModel.AddColumn(Strings.ColumnName, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            UnderlyingModel.AddColumn(Strings.ColumnType, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            UnderlyingModel.AddColumn(Strings.ColumnInitialValue, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            UnderlyingModel.AddColumn(Strings.ColumnComment, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            AddGroup(Strings.GroupInputs, inputs);
            AddGroup(Strings.GroupInOuts, inOuts);
            AddGroup(Strings.GroupOutputs, outputs);
        }

        private void AddGroup(string stName, IList<VariableInfo> variables)
        {
            // An empty group gets no row, so the tree never shows a group without children.
            if (variables.Count == 0)
                return;
            // A group row has only its name as a value, so its other columns show nothing.
            var group = new InputsOutputsTreeTableNode(null, null, stName);
            foreach (VariableInfo variable in variables)
                new InputsOutputsTreeTableNode(group, variable, variable.Variable.OrgName, variable.DisplayType?.ToString(), variable.ExpInitialValue?.ToString(), variable.Variable.Comment);
            UnderlyingModel.AddRootNode(group);
        }

        /// <summary>
        /// The row of the variable (case does not count), or null.
        /// </summary>
        internal InputsOutputsTreeTableNode FindNode(string stVariable)
        {
            // Looks through the variable rows of each group in turn (inputs, in/outs, outputs) and
            // returns the first whose name matches, ignoring case.
            return Enumerable.Range(0, Sentinel.ChildCount).Select(i => (InputsOutputsTreeTableNode)Sentinel.GetChild(i))
                .SelectMany(g => g.Children).FirstOrDefault(n => string.Equals(n.Variable.Variable.OrgName, stVariable, System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
