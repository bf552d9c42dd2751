// Stand-in for the IDE's ST text editor: an editor view of an object with ST text, a text box for
// the declaration above one for the implementation (the vendor editor control stand-in). Positions
// are the stand-in compiler's: declaration line n is position id n, implementation line n is
// LanguageModelManager.ImplementationPositionBase + n; the offset is the column. Edits are written
// back to the object through the object manager. The editor is online (OnlineState) with the
// application of its object while that is logged in.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.POUObject;
using PELTELOR.ElreVia.STObject;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.VarDeclObject;

namespace PELTELOR.ElreVia.Core.Views
{
    public class StandInTextEditorView : IEditorView, IHasOnlineMode
    {
        private readonly SplitContainer _split = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
        private readonly StandInEditor _editor;
        private SynEdControl _active;
        private bool _loading;

        public StandInTextEditorView(IMetaObjectStub metaObjectStub)
        {
            _editor = new StandInEditor(metaObjectStub.ProjectHandle, metaObjectStub.ObjectGuid);
            Caption = metaObjectStub.Name;
            DeclarationEditor = new SynEdControl { Dock = DockStyle.Fill };
            ImplementationEditor = new SynEdControl { Dock = DockStyle.Fill };
            _split.Panel1.Controls.Add(DeclarationEditor);
            _split.Panel2.Controls.Add(ImplementationEditor);
            _split.Panel2.Controls.Add(_monitoringPanel);
            _monitoringPanel.Paint += OnMonitoringPanelPaint;
            _monitoringTimer.Tick += (s, e) => _monitoringPanel.Invalidate();
            _split.Disposed += (s, e) => _monitoringTimer.Dispose();
            DeclarationEditor.MouseMove += (s, e) => ShowQuickTip(DeclarationEditor, true, e.Location);
            ImplementationEditor.MouseMove += (s, e) => ShowQuickTip(ImplementationEditor, false, e.Location);
            _active = ImplementationEditor;
            DeclarationEditor.Enter += (s, e) => _active = DeclarationEditor;
            ImplementationEditor.Enter += (s, e) => _active = ImplementationEditor;
            DeclarationEditor.TextChanged += (s, e) => WriteBack();
            ImplementationEditor.TextChanged += (s, e) => WriteBack();
            Reload();
            if (ObjectManager != null)
                ObjectManager.ObjectModified += OnObjectModified;
            _application = ApplicationOf(metaObjectStub);
            var onlineMgr = (IOnlineManager)ComponentModel.ComponentModel.Singleton.Resolve(typeof(IOnlineManager), true, true);
            if (_application == Guid.Empty || onlineMgr == null)
                return;
            if (onlineMgr.GetApplication(_application)?.IsLoggedIn == true)
                OnLogin(this, new OnlineEventArgs(_application));
            onlineMgr.AfterApplicationLogin += OnLogin;
            onlineMgr.AfterApplicationLogout += OnLogout;
            _split.Disposed += (s, e) =>
            {
                onlineMgr.AfterApplicationLogin -= OnLogin;
                onlineMgr.AfterApplicationLogout -= OnLogout;
            };
        }

        private static IObjectManager ObjectManager => (IObjectManager)ComponentModel.ComponentModel.Singleton.Resolve(typeof(IObjectManager), true, true);

        /// <summary>The application the object lies below; Guid.Empty if none.</summary>
        private readonly Guid _application;

        private static Guid ApplicationOf(IMetaObjectStub stub)
        {
            while (stub != null && stub.ParentObjectGuid != Guid.Empty)
            {
                stub = ObjectManager.GetMetaObjectStub(stub.ProjectHandle, stub.ParentObjectGuid);
                if (stub.ObjectType != null && stub.ObjectType.GetInterfaces().Any(i => i.Name == "IApplicationObject"))
                    return stub.ObjectGuid;
            }
            return Guid.Empty;
        }

        /// <summary>The editor is online with its application while that is logged in.</summary>
        private void OnLogin(object sender, OnlineEventArgs e)
        {
            if (e.GuidApplication == _application)
                OnlineState = new OnlineState { OnlineApplication = _application, InstancePath = string.Empty };
        }

        private void OnLogout(object sender, OnlineEventArgs e)
        {
            if (e.GuidApplication == _application)
                OnlineState = new OnlineState();
        }

        public SynEdControl DeclarationEditor { get; }

        public SynEdControl ImplementationEditor { get; }

        public IEditor Editor => _editor;

        /// <summary>While the editor is online, the values of the variables of its implementation
        /// show beside their lines.</summary>
        public OnlineState OnlineState
        {
            get => _onlineState;
            set
            {
                _onlineState = value;
                ShowInlineMonitoring();
            }
        }

        /// <summary>Positions of one text compare by line (position id), then column.</summary>
        public int ComparePositions(long nPosition1, long nPosition2) => nPosition1.CompareTo(nPosition2);

        public Control Control => _split;

        public Control[] Panes => new Control[0];

        public string Caption { get; }

        public string Description => Caption;

        public Icon SmallIcon => null;

        public Icon LargeIcon => null;

        public DockingPosition DefaultDockingPosition => DockingPosition.Document;

        public DockingPosition PossibleDockingPositions => DockingPosition.Document | DockingPosition.Float;

        public bool CanExecuteStandardCommand(Guid commandGuid) => false;

        public void ExecuteStandardCommand(Guid commandGuid)
        {
        }

        /// <summary>Reads the texts of the object again.</summary>
        public void Reload()
        {
            IObject obj = _editor.GetObjectToRead()?.Object;
            LanguageModelManager.GetTexts(obj, out string decl, out string impl);
            _loading = true;
            try
            {
                DeclarationEditor.Text = (decl ?? string.Empty).Replace("\r\n", "\n").Replace("\n", "\r\n");
                ImplementationEditor.Text = (impl ?? string.Empty).Replace("\r\n", "\n").Replace("\n", "\r\n");
            }
            finally
            {
                _loading = false;
            }
        }

        private void OnObjectModified(object sender, ObjectEventArgs e)
        {
            if (!_loading && e.ObjectGuid == _editor.ObjectGuid && e.ProjectHandle == _editor.ProjectHandle)
                Reload();
        }

        private void WriteBack()
        {
            if (_loading || ObjectManager == null)
                return;
            _loading = true;
            try
            {
                IMetaObject mo = ObjectManager.GetObjectToModify(_editor.ProjectHandle, _editor.ObjectGuid);
                switch (mo.Object)
                {
                    case IPOUObject pou:
                        if (pou.Interface is ITextVarDeclObject decl) decl.TextDocument.Text = DeclarationEditor.Text.Replace("\r\n", "\n");
                        if (pou.Implementation is ISTImplementationObject impl) impl.TextDocument.Text = ImplementationEditor.Text.Replace("\r\n", "\n");
                        break;
                    case ITextVarDeclObject declObject:
                        declObject.TextDocument.Text = DeclarationEditor.Text.Replace("\r\n", "\n");
                        break;
                    case IObject other when other.EmbeddedObjects?.OfType<ISTImplementationObject>().FirstOrDefault() is ISTImplementationObject body:
                        body.TextDocument.Text = ImplementationEditor.Text.Replace("\r\n", "\n");
                        break;
                }
                ObjectManager.SetObject(mo, true, _editor);
            }
            finally
            {
                _loading = false;
            }
        }

        public void GetSelection(out long nPosition, out int nLength)
        {
            SynEdControl box = _active;
            box.GetLineAndColumn(box.SelectionStart, out int line, out int column);
            long baseId = box == ImplementationEditor ? LanguageModelManager.ImplementationPositionBase : 0;
            nPosition = PositionHelper.CombinePosition(baseId + line, (short)column);
            nLength = box.SelectionLength;
        }

        public void Select(long nPosition, int nLength)
        {
            PositionHelper.SplitPosition(nPosition, out long positionId, out short offset);
            bool impl = positionId >= LanguageModelManager.ImplementationPositionBase;
            SynEdControl box = impl ? ImplementationEditor : DeclarationEditor;
            int line = (int)(positionId - (impl ? LanguageModelManager.ImplementationPositionBase : 0));
            int start = box.GetCharIndex(line, offset);
            box.Select(start, Math.Max(0, Math.Min(nLength, box.TextLength - start)));
            _active = box;
            if (box.CanFocus)
                box.Focus();
        }

        // The IEC helpers of the text editor (ITextEditorHelper): the quick tip of the identifier
        // under the mouse, and while online the monitoring boxes of the implementation, painted
        // beside their lines and again every half second.
        private readonly Panel _monitoringPanel = new Panel { Dock = DockStyle.Right, Width = 0 };
        private readonly System.Windows.Forms.Timer _monitoringTimer = new System.Windows.Forms.Timer { Interval = 500 };
        private readonly ToolTip _quickTip = new ToolTip();
        private IInlineTextBox[] _inlineTextBoxes = new IInlineTextBox[0];
        private OnlineState _onlineState;

        private static ITextEditorHelper Helper => (ITextEditorHelper)ComponentModel.ComponentModel.Singleton.Resolve(typeof(ITextEditorHelper), true, true);

        private void ShowQuickTip(SynEdControl box, bool bDeclaration, Point location)
        {
            // An empty pane (char index -1) has no tip.
            int nCharIndex = box.GetCharIndexFromPosition(location);
            string stTip = string.Empty;
            if (nCharIndex >= 0)
            {
                box.GetLineAndColumn(nCharIndex, out int nLine, out int nColumn);
                stTip = Helper?.GetQuickTip(box, bDeclaration, _editor.ObjectGuid, nLine, nColumn)?.ToString() ?? string.Empty;
            }
            if (_quickTip.GetToolTip(box) != stTip)
                _quickTip.SetToolTip(box, stTip);
        }

        private void ShowInlineMonitoring()
        {
            foreach (IInlineTextBox box in _inlineTextBoxes)
                box.Release();
            _inlineTextBoxes = _onlineState.OnlineApplication == Guid.Empty || Helper == null ? new IInlineTextBox[0]
                : Helper.CreateInlineTextBoxes(ImplementationEditor, _editor.ObjectGuid, _onlineState.OnlineApplication, _onlineState.InstancePath);
            _monitoringPanel.Width = _inlineTextBoxes.Length > 0 ? 160 : 0;
            _monitoringTimer.Enabled = _inlineTextBoxes.Length > 0;
            _monitoringPanel.Invalidate();
        }

        private void OnMonitoringPanelPaint(object sender, PaintEventArgs e)
        {
            var x = new int[ImplementationEditor.Lines.Length];
            foreach (IInlineTextBox box in _inlineTextBoxes)
            {
                if (box.Line >= x.Length)
                    continue;
                int y = ImplementationEditor.GetPositionFromCharIndex(ImplementationEditor.GetFirstCharIndexFromLine(box.Line)).Y;
                box.Paint(e.Graphics, 2 + x[box.Line], y, ImplementationEditor.Font.Height, _monitoringPanel.BackColor);
                x[box.Line] += box.CalculateWidth(e.Graphics) + 4;
            }
        }

        private class StandInEditor : IEditor
        {
            public StandInEditor(int nProjectHandle, Guid objectGuid)
            {
                ProjectHandle = nProjectHandle;
                ObjectGuid = objectGuid;
            }

            public int ProjectHandle { get; }

            public Guid ObjectGuid { get; }

            public IMetaObject GetObjectToRead() => ObjectManager?.GetObjectToRead(ProjectHandle, ObjectGuid);

            public void Save(bool bCommit)
            {
            }
        }
    }
}
