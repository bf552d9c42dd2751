/*
 * Exercises export and import of object subtrees between the source project Src and the
 * destination project Dst. Each test first exports subtrees with ExportCommand.PerformExport. It
 * then either inspects the written files or reads them back through ImportCommand2 or the older
 * ImportCommand. Dialogs and prompts are answered through DialogDriver and the MessageService
 * batch hooks. Results are checked by comparing descriptions of both trees, and by reading the
 * shown texts and the messages stored under the export/import category. A batch answer assigned in
 * a test stays in force for every later call in that test until it is reassigned, so the order of
 * assignments matters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ObjectCommands;
using Xunit;

namespace ElreVia.Tests.Part012
{
    public class ExportImportTests : ExportImportTestBase
    {
        /// <summary>
        /// The first test expects the StructuredView element at the head of an exported file to
        /// carry this Guid, written in braced "B" format.
        /// </summary>
        private static readonly Guid DefaultView = new Guid("{21AF5390-2942-461a-BF89-951AAF6999F1}");

        /// <summary>
        /// Flattens the subtrees of all named top objects into one list and exports them into the
        /// single file objects.export. It returns that path, so repeated calls within a test target
        /// the same file. With false as the second argument one file is written for everything, as
        /// the single-file assertion in the first test confirms.
        /// </summary>
        private string Export(params string[] tops)
        {
            string file = PathOf("objects.export");
            ExportCommand.PerformExport(tops.SelectMany(t => Subtree(Src, t)).ToList(), false, file, null, null, new ArchiveReporter(), ErrorHandling.LogError | ErrorHandling.Rethrow);
            return file;
        }

        /// <summary>
        /// Resolves the message storage from the component model on each access and returns only
        /// the messages of the export/import category. Tests check the severity and text of these
        /// after a partial or failing import.
        /// </summary>
        private static IMessage[] Messages
            => ((IMessageStorage)ComponentModel.Singleton.Resolve(typeof(IMessageStorage), true, false)).GetMessages(ExportImportMessageCategory.Singleton);

        [Fact]
        public void ExportWritesOneFilePerSubtreeOrOneFileAndKeepsAnExistingFileOnNo()
        {
            string folder = PathOf("out");
            Directory.CreateDirectory(folder);
            // With true the destination is a folder, and each top object gets its own file named
            // after it: F1.export and F2.export.
            ExportCommand.PerformExport(Subtree(Src, "F1").Concat(Subtree(Src, "F2")).ToList(), true, folder, null, null, new ArchiveReporter(), ErrorHandling.LogError | ErrorHandling.Rethrow);
            Assert.Equal(new[] { "F1.export", "F2.export" }, Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n));
            byte[] bytes = File.ReadAllBytes(Path.Combine(folder, "F1.export"));
            string text = Encoding.UTF8.GetString(bytes);
            // The first byte must be '<', so the UTF-8 file starts directly with the XML and
            // carries no byte order mark.
            Assert.Equal((byte)'<', bytes[0]);
            Assert.StartsWith("<ExportFile>" + Environment.NewLine + "  <StructuredView Guid=\"" + DefaultView.ToString("B") + "\">", text);
            Assert.EndsWith("  </StructuredView>" + Environment.NewLine + "</ExportFile>" + Environment.NewLine, text);

            // Exporting both subtrees into one file leaves exactly one .export in the test folder,
            // and that file is larger than the F1-only file.
            string file = Export("F1", "F2");
            Assert.Single(Directory.GetFiles(Folder, "*.export"));
            Assert.True(new FileInfo(file).Length > bytes.Length);

            // Overwrites the export with plain text and answers No to the prompt; the later export
            // must leave the text untouched.
            File.WriteAllText(file, "old");
            MessageService.BatchAnswer = (message, choice) => PromptResult.No;
            Export("F1");
            Assert.Equal("old", File.ReadAllText(file));
        }

        [Fact]
        public void ImportThroughTheEntryDialogRecreatesTheObjectsUnderTheChosenTarget()
        {
            string file = Export("F1");
            Guid target = Find(Dst, Guid.Empty, "Target");
            DialogDriver.OpenInFolderOf(file);
            // The callback returns true only after it has handled the ImportDialog. It selects the
            // Target node under the first root of the target tree and clicks OK.
            using (var driver = new DialogDriver(DialogDriver.OpenFile(file), form =>
            {
                if (!(form is ImportDialog dialog))
                    return false;
                // The target tree is looked up as the only TreeView in the second panel of the
                // dialog's single SplitContainer, so changing that layout breaks this lookup.
                TreeView targets = dialog.Controls.OfType<SplitContainer>().Single().Panel2.Controls.OfType<TreeView>().Single();
                targets.SelectedNode = targets.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Target");
                dialog.Controls.OfType<Panel>().Single().Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                return true;
            }))
            {
                ((ImportCommand2)ComponentModel.Singleton.CreateInstance(typeof(ImportCommand2))).ExecuteBatch(new string[0]);
                Assert.True(driver.Done);
            }
            // The objects imported under Target must describe exactly like F1 in the source.
            Assert.Equal(DescribeObject(Src, Find(Src, Guid.Empty, "F1")), Describe(Dst, target));
            Assert.Contains("Information: " + Strings.NoErrorsDuringImport, Shown);
        }

        [Fact]
        public void ImportReportsConflictsAsAnsweredAndSkipsObjectsThatCannotBeAdded()
        {
            IPSObjectStreamEntry[] entries = ImportCommand2.ReadEntries(Dst.Handle, new[] { Export("F1") });
            IPSNode target = ObjectMgr.GetProjectStructure(Dst.Handle).FindNode(Find(Dst, Guid.Empty, "Target"), true);
            // The first import into the empty Target returns Success_ChangesInSrcProject.
            Assert.Equal(NativeXmlImportResult.Success_ChangesInSrcProject, ImportCommand2.DoImport(Dst.Handle, target, entries));

            // Importing the same entries again raises a prompt. Answering No imports nothing and
            // returns plain Success.
            MessageService.BatchAnswer = (message, choice) => PromptResult.No;
            Assert.Equal(NativeXmlImportResult.Success, ImportCommand2.DoImport(Dst.Handle, target, entries));
            // Answering Yes but deselecting the one offered item still returns
            // Success_ChangesInSrcProject.
            MessageService.BatchAnswer = (message, choice) => PromptResult.Yes;
            MessageService.BatchSelection = (message, items) => new[] { false };
            Assert.Equal(NativeXmlImportResult.Success_ChangesInSrcProject, ImportCommand2.DoImport(Dst.Handle, target, entries));
            // Selecting the item imports a second copy, which gets the name F1_1 beside F1.
            MessageService.BatchSelection = (message, items) => new[] { true };
            ImportCommand2.DoImport(Dst.Handle, target, entries);
            Assert.Equal(new[] { "F1", "F1_1" }, ObjectMgr.GetMetaObjectStub(Dst.Handle, target.ObjectGuid).SubObjectGuids.Select(g => ObjectMgr.GetMetaObjectStub(Dst.Handle, g).Name).OrderBy(n => n));

            IPSObjectStreamEntry pou = entries.Single(e => e.MetaObject.Name == "P1");
            // Importing P1 alone with no target node skips it. The result is
            // SuccessButSkippedObjects, a warning naming P1 is logged, and no P1 exists anywhere
            // in Dst.
            Assert.Equal(NativeXmlImportResult.SuccessButSkippedObjects, ImportCommand2.DoImport(Dst.Handle, null, new[] { pou }));
            Assert.Contains(Messages, m => m.Severity == Severity.Warning && m.Text.Contains("P1"));
            Assert.Equal(Guid.Empty, Find(Dst, Guid.Empty, "P1"));
        }

        [Fact]
        public void OldImportPastesIntoTheStructuredViewAndReportsAFileThatIsNoExport()
        {
            string file = Export("F1", "F2");
            DialogDriver.OpenInFolderOf(file);
            using (var driver = new DialogDriver(DialogDriver.OpenFile(file)))
                new ImportCommand().ExecuteBatch(new[] { "false" });
            // The old import pastes all exported objects at the destination root after the
            // existing empty Target, so the description is "Target{}," followed by the source
            // root's description.
            Assert.Equal("Target{}," + Describe(Src, Guid.Empty), Describe(Dst, Guid.Empty));

            string other = PathOf("other.export");
            File.WriteAllText(other, "this is no export file");
            // Clears earlier texts so only the failed import's summary is compared.
            Shown.Clear();
            using (var driver = new DialogDriver(DialogDriver.OpenFile(other)))
                new ImportCommand().ExecuteBatch(new[] { "false" });
            Assert.Equal(new[] { "Warning: " + Strings.ErrorsDuringImport }, Shown);
            // The error message for the unreadable file begins with its full path.
            Assert.Contains(Messages, m => m.Severity == Severity.Error && m.Text.StartsWith(other));
        }
    }
}
