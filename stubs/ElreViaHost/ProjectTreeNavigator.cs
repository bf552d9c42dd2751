// The project tree as the IDE's navigator: a view of the frame (INavigatorControl; it shows the
// devices) whose nodes the registered navigator extensions (INavigatorControlExtension3) draw: text,
// colours, font style and icons after the text (such as the state icons of tasks while logged in);
// dragged objects carry the navigator's drag data (NavigatorDragData) beside the tree node.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.NavigatorControl;

namespace PELTELOR.ElreVia.HostProgram
{
    public partial class ProjectTreeView : IView, INavigatorControl
    {
        /// <summary>The IDE's devices view: the stand-in's one tree shows the devices too.</summary>
        private static readonly Guid GUID_SVDEVICES = new Guid("{D9B2B2CC-EA99-4c3b-AA42-1E5C49E65B84}");
        private NavigatorRenderingCallback[] _renderers = new NavigatorRenderingCallback[0];

        private void InitializeNavigator()
        {
            _renderers = ComponentModel.Singleton.FindImplementations(typeof(INavigatorControlExtension3))
                .Select(type => ((INavigatorControlExtension3)ComponentModel.Singleton.CreateInstance(type)).GetAdditionalRenderingCallback(this))
                .Where(callback => callback != null).ToArray();
            // With OwnerDrawText the TreeView still draws the lines, plus and minus buttons and
            // images itself, and leaves only the text to DrawNode. DrawDefault is never set, so
            // each label is painted only by OnDrawNode. That painting includes the extensions'
            // colours and the icons after the text.
            DrawMode = TreeViewDrawMode.OwnerDrawText;
            DrawNode += OnDrawNode;
            (Engine.Instance.Frame as Frame)?.AddView(this, false);
        }

        /// <summary>The node as the navigator extensions draw it.</summary>
        public (string Text, Color Fore, Color Back, FontStyle Style, Icon[] Icons) Decorate(TreeNode node)
        {
            string stText = node.Text;
            Color fore = ForeColor, back = BackColor;
            FontStyle style = Font.Style;
            Icon[] icons = null;
            IMetaObjectStub stub = Project == null || !(node.Tag is ISVNode svNode) ? null : Projects.ObjectManager.GetMetaObjectStub(Project.Handle, svNode.ObjectGuid);
            if (stub != null)
            {
                foreach (NavigatorRenderingCallback render in _renderers)
                    render(this, stub, null, ref stText, ref fore, ref back, ref style, ref icons);
            }
            return (stText, fore, back, style, icons ?? new Icon[0]);
        }

        private void OnDrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            var decoration = Decorate(e.Node);
            bool bSelected = (e.State & TreeNodeStates.Selected) != 0;
            using (var font = new Font(Font, decoration.Style))
            {
                Size size = TextRenderer.MeasureText(e.Graphics, decoration.Text, font);
                var bounds = new Rectangle(e.Bounds.Location, new Size(size.Width, e.Bounds.Height));
                using (var brush = new SolidBrush(bSelected ? SystemColors.Highlight : decoration.Back))
                    e.Graphics.FillRectangle(brush, bounds);
                TextRenderer.DrawText(e.Graphics, decoration.Text, font, bounds, bSelected ? SystemColors.HighlightText : decoration.Fore, TextFormatFlags.VerticalCenter);
                int x = bounds.Right + 2;
                foreach (Icon icon in decoration.Icons)
                {
                    e.Graphics.DrawIcon(icon, new Rectangle(x, bounds.Top, bounds.Height, bounds.Height));
                    x += bounds.Height + 2;
                }
            }
        }

        /// <summary>What a drag from the tree carries: the tree node and the navigator's drag data.</summary>
        public DataObject CreateDragData(TreeNode node)
        {
            var data = new DataObject(node);
            if (Project != null && node.Tag is ISVNode svNode)
            {
                var dragData = new NavigatorDragData
                {
                    SourceProjectHandle = Project.Handle,
                    SourceProcessHandle = System.Diagnostics.Process.GetCurrentProcess().Id,
                    ObjectGuids = new[] { svNode.ObjectGuid }
                };
                using (var stream = new MemoryStream())
                {
                    var writer = new BinaryArchiveWriter();
                    writer.Initialize(stream, System.Text.Encoding.UTF8);
                    writer.Save(dragData);
                    data.SetData(NavigatorDragData.DataFormat, stream.ToArray());
                }
            }
            return data;
        }

        public ISVNode[] SelectedSVNodes => SelectedNode?.Tag is ISVNode node ? new[] { node } : new ISVNode[0];

        public Control Control => this;

        public Guid StructuredViewGuid => GUID_SVDEVICES;

        /// <summary>Draws the nodes of the objects again (with what follows their text).</summary>
        public void UpdateNodes(Guid[] objectGuids)
        {
            if (IsDisposed || !IsHandleCreated)
                return;
            foreach (TreeNode node in objectGuids.Select(FindNode).Where(n => n != null))
                Invalidate(new Rectangle(node.Bounds.Left, node.Bounds.Top, ClientSize.Width - node.Bounds.Left, node.Bounds.Height));
        }

        public Control[] Panes => new Control[] { this };
        public string Caption => "Devices";
        public string Description => "The objects of the project";
        public Icon SmallIcon => null;
        public Icon LargeIcon => null;
        public DockingPosition DefaultDockingPosition => DockingPosition.Left;
        public DockingPosition PossibleDockingPositions => DockingPosition.Left;
        public bool CanExecuteStandardCommand(Guid commandGuid) => false;
        public void ExecuteStandardCommand(Guid commandGuid) { }
    }
}
