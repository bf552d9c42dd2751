using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.LibManEditor.LibraryParameters
{
    /// <summary>
    /// The parameters of the libraries of a library manager: each library, its parameter lists
    /// (the variable lists with constants) and their constants with type, value and default value.
    /// </summary>
    internal class LibraryParameterTreeTableModel : AbstractTreeTableModel
    {
        internal const int COLIDX_VALUE = 2;

        internal LibraryParameterTreeTableModel()
        {
            UnderlyingModel.AddColumn(Strings.ColumnName, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            UnderlyingModel.AddColumn(Strings.ColumnType, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            UnderlyingModel.AddColumn(Strings.ColumnValue, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
            UnderlyingModel.AddColumn(Strings.ColumnDefaultValue, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, null, true);
        }

        internal IEnumerable<LibraryNode> Libraries => Enumerable.Range(0, Sentinel.ChildCount).Select(i => (LibraryNode)Sentinel.GetChild(i));

        internal IEnumerable<ListNode> Lists => Libraries.SelectMany(l => l.Children).Cast<ListNode>();

        internal void AddLibrary(LibraryNode node)
        {
            UnderlyingModel.AddRootNode(node);
        }

        internal void Changed()
        {
            RaiseStructureChanged();
        }

        /// <summary>
        /// The parameters below the node (the node itself if it is one).
        /// </summary>
        internal static IEnumerable<ParameterNode> ParametersOf(AbstractTreeTableNode node)
        {
            if (node is ParameterNode parameter)
                return new[] { parameter };
            return node.Children.SelectMany(ParametersOf);
        }

        /// <summary>
        /// A library with parameter lists, named as the library manager names it.
        /// </summary>
        internal class LibraryNode : AbstractTreeTableNode
        {
            internal LibraryNode(string stLibrary, string stNamespace, bool bVerified)
                : base(null)
            {
                Library = stLibrary;
                Namespace = stNamespace;
                Verified = bVerified;
            }

            internal string Library { get; }

            internal string Namespace { get; }

            internal bool Verified { get; }

            public override object GetValue(int nColumnIndex) => nColumnIndex == 0 ? Library : null;
        }

        /// <summary>
        /// A parameter list of a library.
        /// </summary>
        internal class ListNode : AbstractTreeTableNode
        {
            internal ListNode(LibraryNode library, ISignature signature)
                : base(library)
            {
                Signature = signature;
            }

            internal ISignature Signature { get; }

            internal LibraryNode LibraryNode => (LibraryNode)ParentNode;

            public override object GetValue(int nColumnIndex) => nColumnIndex == 0 ? Signature.OrgName : null;
        }

        /// <summary>
        /// A constant of a parameter list: its default value, the value the library manager stored
        /// (null: none) and the value as edited.
        /// </summary>
        internal class ParameterNode : AbstractTreeTableNode
        {
            internal ParameterNode(ListNode list, IVariable variable, string stStoredValue)
                : base(list)
            {
                Name = variable.OrgName;
                Type = variable.Type?.ToString();
                DefaultValue = variable.Initial?.ToString() ?? string.Empty;
                StoredValue = stStoredValue;
                Value = stStoredValue ?? DefaultValue;
            }

            internal string Name { get; }

            internal string Type { get; }

            internal string DefaultValue { get; }

            internal string StoredValue { get; }

            internal string Value { get; set; }

            internal ListNode ListNode => (ListNode)ParentNode;

            /// <summary>
            /// The key of the value in the library manager: list and constant.
            /// </summary>
            internal string Key => ListNode.Signature.OrgName + "." + Name;

            /// <summary>
            /// The value the library manager is to store (null: the default value is used).
            /// </summary>
            internal string NewStoredValue => Value == DefaultValue ? null : Value;

            public override object GetValue(int nColumnIndex)
            {
                switch (nColumnIndex)
                {
                    case 0: return Name;
                    case 1: return Type;
                    case COLIDX_VALUE: return Value;
                    default: return DefaultValue;
                }
            }

            public override bool IsEditable(int nColumnIndex) => nColumnIndex == COLIDX_VALUE;

            /// <summary>
            /// An empty value is the default value.
            /// </summary>
            public override void SetValue(int nColumnIndex, object value)
            {
                if (nColumnIndex == COLIDX_VALUE)
                    Value = string.IsNullOrWhiteSpace(value as string) ? DefaultValue : ((string)value).Trim();
            }
        }
    }
}
