// The main window's Options dialog (Tools > Options...): a page for every registered option editor
// that is visible (IOptionEditor2.IsVisible); OK saves every page through its editor and keeps the
// dialog open on a page that refuses.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Options;

namespace PELTELOR.ElreVia.HostProgram
{
    public class OptionsDialogExtension : IMainWindowExtension
    {
        public void Extend(MainWindow window)
        {
            var item = new ToolStripMenuItem("Options...");
            item.Click += (s, e) => window.Guarded(() => { using (Form dialog = CreateDialog()) dialog.ShowDialog(window); });
            window.GetMenu("Tools").DropDownItems.Add(item);
        }

        public static Form CreateDialog()
        {
            var model = ComponentModel.Singleton;
            var dialog = new Form { Text = "Options", Size = new System.Drawing.Size(560, 420), StartPosition = FormStartPosition.CenterParent };
            var tabs = new TabControl { Dock = DockStyle.Fill };
            var pages = new List<(IOptionEditor, Control, TabPage)>();
            foreach (Type type in model.FindImplementations(typeof(IOptionEditor)))
            {
                var editor = (IOptionEditor)model.CreateInstance(type);
                if (editor is IOptionEditor2 editor2 && !editor2.IsVisible())
                    continue;
                Control control = editor.CreateControl();
                control.Dock = DockStyle.Fill;
                var page = new TabPage(editor.Name) { ToolTipText = editor.Description };
                page.Controls.Add(control);
                tabs.TabPages.Add(page);
                pages.Add((editor, control, page));
            }
            var ok = new Button { Text = "OK", Dock = DockStyle.Right };
            var cancel = new Button { Text = "Cancel", Dock = DockStyle.Right, DialogResult = DialogResult.Cancel };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            ok.Click += (s, e) =>
            {
                foreach (var (editor, control, page) in pages)
                {
                    string message = null;
                    Control failed = null;
                    if (!editor.Save(control, ref message, ref failed))
                    {
                        tabs.SelectedTab = page;
                        failed?.Focus();
                        MessageBox.Show(dialog, message ?? "The page cannot be saved.", "Options");
                        return;
                    }
                }
                dialog.DialogResult = DialogResult.OK;
            };
            dialog.Controls.Add(tabs);
            dialog.Controls.Add(buttons);
            dialog.AcceptButton = ok;
            dialog.CancelButton = cancel;
            return dialog;
        }
    }
}
