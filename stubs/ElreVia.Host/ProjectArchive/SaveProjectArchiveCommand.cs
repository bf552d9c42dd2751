// Stand-in for the IDE's File / Save Project Archive: the primary project with the items of the
// archive categories into a project archive (ProjectArchive). Batch: file saveprojectarchive --
// ARCHIVE [CATEGORY...] (the categories by name; without any, those selected by default). The menu
// asks for the file and the categories.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Common;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.ProjectArchive
{
    [TypeGuid("{5B7E2D90-4A13-4C68-8F25-1D9B6E3A7C04}")]
    public class SaveProjectArchiveCommand : IStandardCommand
    {
        public Guid Category => FileCommandCategory.TypeGuid;
        public string Name => "Save Project Archive...";
        public string Description => "Saves the project with the items of the archive categories (e.g. its libraries) into a project archive.";
        public string ToolTipText => Description;
        public Icon SmallIcon => null;
        public Icon LargeIcon => null;
        public bool Enabled => Engine.Instance.Projects.PrimaryProject != null;
        public string[] BatchCommand => new[] { "file", "saveprojectarchive" };
        public void AddedToUI() { }
        public void RemovedFromUI() { }
        public bool IsVisible(bool bContextMenu) => !bContextMenu;

        public string[] CreateBatchArguments()
        {
            IProject project = Engine.Instance.Projects.PrimaryProject;
            if (project == null)
                return null;
            string[] files;
            using (var dialog = new SaveFileDialog { Filter = "Project archive (*." + ProjectArchive.FileExtension + ")|*." + ProjectArchive.FileExtension,
                FileName = System.IO.Path.GetFileNameWithoutExtension(project.Path) + "." + ProjectArchive.FileExtension })
                files = dialog.ShowFileDialog(Core.ComponentModel.ComponentModel.Singleton.FrameForm);
            if (files.Length != 1)
                return null;
            IProjectArchiveCategory[] categories = ProjectArchive.Categories;
            using (var form = new Form { Text = "Project archive: categories", Size = new Size(420, 320), StartPosition = FormStartPosition.CenterParent })
            {
                var list = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };
                foreach (IProjectArchiveCategory category in categories)
                    list.Items.Add(category.Name, category.SelectByDefault);
                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                form.Controls.Add(list);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                if (form.ShowDialog(Core.ComponentModel.ComponentModel.Singleton.FrameForm) != DialogResult.OK)
                    return null;
                return files.Concat(list.CheckedItems.Cast<string>()).ToArray();
            }
        }

        public void ExecuteBatch(string[] arguments)
        {
            if (arguments == null || arguments.Length < 1)
                throw new BatchTooFewArgumentsException(BatchCommand, arguments?.Length ?? 0, 1);
            IProject project = Engine.Instance.Projects.PrimaryProject ?? throw new InvalidOperationException("No project is open.");
            IProjectArchiveCategory[] categories = ProjectArchive.Categories;
            string[] names = arguments.Skip(1).ToArray();
            foreach (string stName in names.Where(n => !categories.Any(c => Named(c, n))))
                throw new ArgumentException("There is no archive category '" + stName + "'.");
            string[] attention = ProjectArchive.Save(project, arguments[0], categories.Where(c => names.Length == 0 ? c.SelectByDefault : names.Any(n => Named(c, n))));
            Engine.Instance.MessageService.Information(string.Join(Environment.NewLine, new[] { "Saved the project archive " + arguments[0] }.Concat(attention)));
        }

        private static bool Named(IProjectArchiveCategory category, string stName)
            => string.Equals(category.Name, stName, StringComparison.OrdinalIgnoreCase) || string.Equals(category.GetType().Name, stName, StringComparison.OrdinalIgnoreCase);
    }
}
