// Stand-in for the IDE's File / Extract Project Archive: the project file of the archive into a
// folder, its items back through their categories (ProjectArchive); an item that exists already
// is overwritten when the prompt says yes, kept for no, and cancel stops extracting. Batch: file
// extractprojectarchive -- ARCHIVE FOLDER. The menu asks for the archive and the folder.
using System;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Common;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.ProjectArchive
{
    [TypeGuid("{5B7E2D90-4A13-4C68-8F25-1D9B6E3A7C05}")]
    public class ExtractProjectArchiveCommand : IStandardCommand, IExtractProjectArchiveNotifyHandler
    {
        public Guid Category => FileCommandCategory.TypeGuid;
        public string Name => "Extract Project Archive...";
        public string Description => "Extracts the project of a project archive into a folder and gives its items (e.g. libraries) back to their categories.";
        public string ToolTipText => Description;
        public Icon SmallIcon => null;
        public Icon LargeIcon => null;
        public bool Enabled => true;
        public string[] BatchCommand => new[] { "file", "extractprojectarchive" };
        public void AddedToUI() { }
        public void RemovedFromUI() { }
        public bool IsVisible(bool bContextMenu) => !bContextMenu;

        public string[] CreateBatchArguments()
        {
            string[] files;
            using (var dialog = new OpenFileDialog { Filter = "Project archive (*." + ProjectArchive.FileExtension + ")|*." + ProjectArchive.FileExtension })
                files = dialog.ShowFileDialog(Core.ComponentModel.ComponentModel.Singleton.FrameForm);
            if (files.Length != 1)
                return null;
            using (var dialog = new FolderBrowserDialog { Description = "Folder of the extracted project" })
                return dialog.ShowDialog(Core.ComponentModel.ComponentModel.Singleton.FrameForm) == DialogResult.OK ? new[] { files[0], dialog.SelectedPath } : null;
        }

        public void ExecuteBatch(string[] arguments)
        {
            if (arguments == null || arguments.Length < 2)
                throw new BatchTooFewArgumentsException(BatchCommand, arguments?.Length ?? 0, 2);
            if (arguments.Length > 2)
                throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 2);
            string stProjectPath = ProjectArchive.Extract(arguments[0], arguments[1], this);
            Engine.Instance.MessageService.Information("Extracted the project archive to " + stProjectPath);
        }

        public PromptOverwriteResult PromptOverwrite(string stItem, string stDetails)
        {
            switch (Engine.Instance.MessageService.Prompt("'" + stItem + "' exists already. Overwrite it?", PromptChoice.YesNoCancel, PromptResult.No))
            {
                case PromptResult.Yes: return PromptOverwriteResult.ContinueOverwrite;
                case PromptResult.No: return PromptOverwriteResult.StopOverwrite;
                default: return PromptOverwriteResult.Abort;
            }
        }
    }
}
