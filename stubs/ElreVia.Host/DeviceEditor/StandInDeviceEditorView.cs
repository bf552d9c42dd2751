// Stand-in for the IDE's device editor (PELTELOR.ElreVia.DeviceEditor): the editor view of a device
// object, a tab control with the host's communication and users and rights pages (printing prints
// the rights), then a page per device editor page of the parts. Such a page is a registered
// ([TypeGuid]) class with Invoke(IOnlineDevice11 online, bool bRunNoUI), a Control property and
// Shutdown() (as part 007's backup and restore service); the editor finds them through the component
// model, invokes each with the device's online device and UI, shows its Control and shuts it down
// when the editor closes.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Printing;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.DeviceObject;

namespace PELTELOR.ElreVia.DeviceEditor
{
    public class StandInDeviceEditorView : IEditorView, IDeviceEditorFrame, IPrintable
    {
        private readonly TabControl _tabs = new TabControl { Dock = DockStyle.Fill };
        private readonly PageEditor _editor;
        private readonly List<object> _pages = new List<object>();
        private readonly UsersAndRightsPage _rightsPage;

        public StandInDeviceEditorView(int nProjectHandle, Guid objectGuid)
        {
            var model = Core.ComponentModel.ComponentModel.Singleton;
            _editor = new PageEditor(nProjectHandle, objectGuid);
            Caption = ObjectManager?.GetMetaObjectStub(nProjectHandle, objectGuid)?.Name ?? string.Empty;
            string stAddress = ((IDeviceObject)_editor.GetObjectToRead().Object).CommunicationAddress;
            AddTab("Communication", new CommunicationPage(stAddress));
            AddTab("Users and rights", _rightsPage = new UsersAndRightsPage(stAddress));
            var manager = (IOnlineManager)model.Resolve(typeof(IOnlineManager), true, true);
            if (manager?.GetOnlineDevice(objectGuid) is IOnlineDevice11 online)
                foreach (Type type in model.RegisteredTypes)
                    AddPage(type, online);
            _tabs.Disposed += (s, e) => Shutdown();
        }

        private static IObjectManager ObjectManager => (IObjectManager)Core.ComponentModel.ComponentModel.Singleton.Resolve(typeof(IObjectManager), true, true);

        /// <summary>The editor's pages: the parts' page objects, in the order of the tabs.</summary>
        public IReadOnlyList<object> Pages => _pages;

        public TabControl Tabs => _tabs;

        /// <summary>The type of part 007 (the device communication editor) with that name.</summary>
        internal static Type PartType(string stName)
            => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("PELTELOR.ElreVia.DeviceCommunicationEditor." + stName)).First(t => t != null);

        private void AddTab(string stName, Control page)
        {
            var tab = new TabPage(stName);
            page.Dock = DockStyle.Fill;
            tab.Controls.Add(page);
            _tabs.TabPages.Add(tab);
        }

        public IPrintPainter CreatePrintPainter(long nPosition, int nLength) => _rightsPage.CreatePrintPainter();

        private void AddPage(Type type, IOnlineDevice11 online)
        {
            if (!type.IsClass || type.IsAbstract)
                return;
            MethodInfo invoke = type.GetMethod("Invoke", new[] { typeof(IOnlineDevice11), typeof(bool) });
            PropertyInfo control = type.GetProperty("Control", BindingFlags.Public | BindingFlags.Instance);
            if (invoke == null || control == null || !typeof(Control).IsAssignableFrom(control.PropertyType))
                return;
            object page = Core.ComponentModel.ComponentModel.Singleton.CreateInstance(type);
            invoke.Invoke(page, new object[] { online, false });
            if (!(control.GetValue(page) is Control pageControl))
                return;
            string stName = type.Name.EndsWith("Service") ? type.Name.Substring(0, type.Name.Length - "Service".Length) : type.Name;
            AddTab(stName, pageControl);
            _pages.Add(page);
        }

        private void Shutdown()
        {
            foreach (object page in _pages)
                page.GetType().GetMethod("Shutdown", Type.EmptyTypes)?.Invoke(page, null);
        }

        public IEditor Editor => _editor;

        public Control Control => _tabs;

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

        public void GetSelection(out long nPosition, out int nLength)
        {
            nPosition = 0;
            nLength = 0;
        }

        public void Select(long nPosition, int nLength)
        {
        }

        public int ComparePositions(long nPosition1, long nPosition2) => nPosition1.CompareTo(nPosition2);

        private class PageEditor : IEditor
        {
            public PageEditor(int nProjectHandle, Guid objectGuid)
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
