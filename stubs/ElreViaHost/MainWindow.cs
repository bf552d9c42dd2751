// The stand-in frame window: a menu of every registered command grouped by its category (with
// the IDE's rules for visible and enabled, read when the menu opens), File > Save of the primary
// project, the Views menu from the view factories, the document tabs (the selected one is the
// frame's active view), the message view (each message the message storage keeps) and the status
// bar. Issues add panes and menus through IMainWindowExtension classes.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.HostProgram
{
    /// <summary>Adds to the main window once it is built.</summary>
    public interface IMainWindowExtension
    {
        void Extend(MainWindow window);
    }

    public class MainWindow : Form, IWinFormWrapper
    {
        public MenuStrip Menu { get; } = new MenuStrip();
        public StatusStrip StatusBar { get; } = new StatusStrip();
        public ListBox MessageView { get; } = new ListBox { Dock = DockStyle.Fill };
        public SplitContainer Split { get; } = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
        public TabControl Documents { get; } = new TabControl { Dock = DockStyle.Fill };
        public SplitContainer Sides { get; } = new SplitContainer { Dock = DockStyle.Fill };
        /// <summary>Ticks every half second while the window is open (monitoring, status fields).</summary>
        public Timer Timer { get; } = new Timer { Interval = 500 };

        public Form Form => this;

        public MainWindow()
        {
            Text = "ElreVia";
            Size = new Size(1024, 720);
            Sides.Panel2.Controls.Add(Documents);
            Split.Panel1.Controls.Add(Sides);
            Split.Panel2.Controls.Add(MessageView);
            Controls.Add(Split);
            Controls.Add(StatusBar);
            Controls.Add(Menu);
            MainMenuStrip = Menu;
            StatusBar.Items.Add(new ToolStripStatusLabel("Ready"));
            GetMenu("File").DropDownItems.Add(new ToolStripMenuItem("Save", null, (s, e) => Guarded(Save)) { ShortcutKeys = Keys.Control | Keys.S });
            BuildCommandMenus();
            BuildViewsMenu();
            Frame.ShowView = ShowView;
            Documents.SelectedIndexChanged += (s, e) =>
            {
                if (Engine.Instance.Frame is Frame frame && Documents.SelectedTab is TabPage page)
                    frame.ActiveView = frame.Views.LastOrDefault(v => v.Control != null && page.Contains(v.Control)) ?? frame.ActiveView;
            };
            MessageStorage.MessageAdded += OnMessageAdded;
            foreach (Type type in typeof(MainWindow).Assembly.GetTypes().Where(t => typeof(IMainWindowExtension).IsAssignableFrom(t) && !t.IsInterface))
                ((IMainWindowExtension)Activator.CreateInstance(type)).Extend(this);
            Timer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                MessageStorage.MessageAdded -= OnMessageAdded;
                if (Frame.ShowView == (Action<IView>)ShowView)
                    Frame.ShowView = null;
                Timer.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>Shows a stored message in the message view (on the window's thread).</summary>
        private void OnMessageAdded(IMessageCategory category, IMessage message)
        {
            if (InvokeRequired)
                BeginInvoke((Action)(() => OnMessageAdded(category, message)));
            else if (!IsDisposed)
                MessageView.Items.Add("[" + SafeGet(() => category.Text, "") + "] " + message.Severity + ": " + message.Text);
        }

        /// <summary>File > Save: writes the primary project to its file, as --save does.</summary>
        private void Save()
        {
            IProject project = Projects.RequirePrimary();
            project.Save();
            StatusBar.Items[0].Text = "Saved " + project.Path;
        }

        public static int ShowMainWindow()
        {
            Application.EnableVisualStyles();
            Core.MessageService.Interactive = true;
            using (var window = new MainWindow())
            {
                ComponentModel.Singleton.FrameForm = window;
                Application.Run(window);
            }
            return 0;
        }

        /// <summary>Finds or adds a top-level menu.</summary>
        public ToolStripMenuItem GetMenu(string text)
        {
            ToolStripMenuItem menu = Menu.Items.OfType<ToolStripMenuItem>().FirstOrDefault(m => m.Text == text);
            if (menu == null)
            {
                menu = new ToolStripMenuItem(text);
                Menu.Items.Add(menu);
            }
            return menu;
        }

        private void BuildCommandMenus()
        {
            var model = ComponentModel.Singleton;
            var commands = new List<IStandardCommand>();
            foreach (Type type in model.FindImplementations(typeof(IStandardCommand)))
            {
                try { commands.Add((IStandardCommand)model.CreateInstance(type)); }
                catch (Exception ex) { MessageView.Items.Add(type.Name + ": " + ex.Message); }
            }
            foreach (var group in commands.GroupBy(c => SafeGet(() => c.Category, Guid.Empty)))
            {
                Type categoryType = model.FindType(group.Key);
                string text = categoryType != null && typeof(ICommandCategory).IsAssignableFrom(categoryType)
                    ? SafeGet(() => ((ICommandCategory)model.CreateInstance(categoryType)).Text, categoryType.Name)
                    : "Commands";
                ToolStripMenuItem menu = GetMenu(text);
                foreach (IStandardCommand command in group)
                {
                    var item = new ToolStripMenuItem(SafeGet(() => command.Name, command.GetType().Name)) { Tag = command };
                    item.Click += (s, e) => Execute(command);
                    menu.DropDownItems.Add(item);
                    SafeGet(() => { command.AddedToUI(); return 0; }, 0);
                }
                menu.DropDownOpening += (s, e) =>
                {
                    foreach (ToolStripMenuItem item in menu.DropDownItems.OfType<ToolStripMenuItem>())
                        if (item.Tag is IStandardCommand c)
                        {
                            item.Visible = SafeGet(() => c.IsVisible(false), false);
                            item.Enabled = SafeGet(() => c.Enabled, false);
                        }
                };
            }
        }

        private void BuildViewsMenu()
        {
            var model = ComponentModel.Singleton;
            ToolStripMenuItem views = GetMenu("Views");
            foreach (Type type in model.FindImplementations(typeof(IViewFactory)))
            {
                var item = new ToolStripMenuItem(SafeGet(() => ((IViewFactory)model.CreateInstance(type)).Name, type.Name));
                item.Click += (s, e) => Guarded(() => ((Frame)Engine.Instance.Frame).AddView(((IViewFactory)model.CreateInstance(type)).Create()));
                views.DropDownItems.Add(item);
            }
        }

        /// <summary>Runs the command with the arguments it asks for; none (null) means the user cancelled.</summary>
        public void Execute(IStandardCommand command) => Guarded(() =>
        {
            string[] arguments = command.CreateBatchArguments();
            if (arguments != null)
                command.ExecuteBatch(arguments);
        });

        /// <summary>Runs an action of the window; an exception becomes an error message.</summary>
        public void Guarded(Action action)
        {
            try { action(); }
            catch (Exception ex) { Engine.Instance.MessageService.Error((ex.InnerException ?? ex).Message); }
        }

        /// <summary>Shows a view as a tab of the document area; a view already shown has its tab brought to the front.</summary>
        public void ShowView(IView view)
        {
            TabPage shown = Documents.TabPages.Cast<TabPage>().FirstOrDefault(p => view.Control != null && p.Contains(view.Control));
            if (shown != null)
            {
                Documents.SelectedTab = shown;
                return;
            }
            var page = new TabPage(SafeGet(() => view.Caption, view.GetType().Name));
            Control control = view.Control;
            control.Dock = DockStyle.Fill;
            page.Controls.Add(control);
            Documents.TabPages.Add(page);
            Documents.SelectedTab = page;
        }

        private static T SafeGet<T>(Func<T> get, T fallback)
        {
            try { return get(); }
            catch (Exception) { return fallback; }
        }
    }
}
