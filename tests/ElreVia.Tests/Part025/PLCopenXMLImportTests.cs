/*
 * Reads a small PLCopen XML project (one struct data type, one program, one function) through the
 * import dialog, its object model and the host import command, and adds those objects under a
 * folder of a freshly built project. Each test first runs NewProject, whose folder F already holds
 * a POU with the same name as the file's program, so importing into F gives that object a name
 * conflict. Dialog tests call private handlers by reflection and simulate mouse clicks by sending
 * window messages to the inner tree control. Command tests check the resulting names, declarations
 * and implementation texts, the Rename, Replace and Skip rules, and that a failed placement or
 * name adds nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using ElreVia.Tests.Part022;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.DUTObject;
using PELTELOR.ElreVia.PLCopenXML;
using PELTELOR.ElreVia.POUObject;
using Xunit;

namespace ElreVia.Tests.Part025
{
    public class PLCopenXMLImportTests : ProjectTestBase
    {
        /// <summary>
        /// The file has two POUs and one data type, which gives three dialog rows and "Imported 3
        /// object(s)". Prog1 matches the POU that NewProject puts in F, and the header has no
        /// company URL, which the dialog shows as "(not specified)".
        /// </summary>
        private const string Sample = @"<?xml version=""1.0"" encoding=""utf-8""?>
<project xmlns=""http://www.plcopen.org/xml/tc6_0200"">
  <fileHeader companyName=""ACME"" productName=""Editor"" productVersion=""1.0"" creationDateTime=""2024-03-01T10:30:00"" />
  <contentHeader name=""Sample"" version=""2"" organization=""Lab"" author=""Ann""><Comment>Two POUs and a type</Comment></contentHeader>
  <types>
    <dataTypes>
      <dataType name=""ST_Point""><baseType><struct>
        <variable name=""X""><type><INT /></type></variable>
        <variable name=""Y""><type><INT /></type><initialValue><simpleValue value=""1"" /></initialValue></variable>
      </struct></baseType></dataType>
    </dataTypes>
    <pous>
      <pou name=""Prog1"" pouType=""program"">
        <interface><localVars><variable name=""n""><type><DINT /></type></variable></localVars></interface>
        <body><ST><xhtml xmlns=""http://www.w3.org/1999/xhtml"">n := n + 1;</xhtml></ST></body>
      </pou>
      <pou name=""Scale"" pouType=""function"">
        <interface><returnType><REAL /></returnType>
          <inputVars><variable name=""a""><type><array><dimension lower=""0"" upper=""3"" /><baseType><string length=""20"" /></baseType></array></type></variable></inputVars>
        </interface>
        <body><ST><xhtml xmlns=""http://www.w3.org/1999/xhtml"">Scale := 2.0;</xhtml></ST></body>
      </pou>
    </pous>
  </types>
</project>";

        /// <summary>
        /// Writes the sample under the test's path and returns that path; every call overwrites the
        /// same file, so the tests can call it as often as they need.
        /// </summary>
        private string WriteSample()
        {
            string stPath = PathOf("sample.xml");
            File.WriteAllText(stPath, Sample);
            return stPath;
        }

        /// <summary>A project with the folder F holding the POU Prog1 (whose name the file uses too).</summary>
        private IProject NewProject()
        {
            // The empty parent adds folder F at the top of the project, and the second --add puts
            // Prog1 inside F. A nonzero exit code fails the test with the host's error text, and
            // the engine's primary project is then returned for the test to read.
            var (rc, _, error) = RunHost("--project", PathOf("p.project"), "--add", "Folder", "", "F", "--add", "POU", "F", "Prog1", "--list-objects");
            Assert.True(rc == 0, error);
            return Engine.Instance.Projects.PrimaryProject;
        }

        /// <summary>
        /// Searches the whole control tree of the form by name; Single throws when the name is
        /// missing or found twice, so a renamed dialog field fails the test here.
        /// </summary>
        private static T Find<T>(Control form, string stName) where T : Control => (T)form.Controls.Find(stName, true).Single();

        /// <summary>
        /// Calls a private handler of the dialog as a click of a menu item would, with the item's
        /// Tag carrying the argument (a category name, a ConflictResolve value or null). A wrong
        /// handler name makes GetMethod return null and the call throw.
        /// </summary>
        private static void Invoke(ImportDialog dialog, string stHandler, object tag)
            => typeof(ImportDialog).GetMethod(stHandler, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(dialog, new object[] { new ToolStripMenuItem { Tag = tag }, EventArgs.Empty });

        [Fact]
        public void DialogShowsTheHeadersAndObjectsAndTheCheckedObjectsEnableOk()
        {
            IProject project = NewProject();
            Guid folder = Find(project, "F");
            using (var dialog = new ImportDialog())
            {
                // Initialize must come before Show so the labels and rows are filled when the form
                // is first laid out.
                dialog.Initialize(PLCopenXMLFile.Read(WriteSample()));
                dialog.Show();
                // Lets the shown form process its pending messages so texts and layout are in
                // place before they are read.
                Application.DoEvents();
                Assert.Equal("ACME", Find<Label>(dialog, "_companyNameLabel").Text);
                Assert.Equal("(not specified)", Find<Label>(dialog, "_companyURLLabel").Text);
                Assert.Contains("2024", Find<Label>(dialog, "_creationDateTimeLabel").Text);
                Assert.Equal("Ann", Find<Label>(dialog, "_authorLabel").Text);
                Assert.Equal("Two POUs and a type", Find<TextBox>(dialog, "_commentTextBox").Text);
                Assert.Equal(3, Find<TreeTableView>(dialog, "_treeTableView").Nodes.Count);
                // No project node is selected yet, so the target is the project's top.
                Assert.Equal("(top of the project)", Find<Label>(dialog, "_targetObjectLabel").Text);
                Button ok = Find<Button>(dialog, "_okButton");
                // The rows start checked, so OK is enabled; the deselect handler below clears
                // every check and disables it.
                Assert.True(ok.Enabled);

                Invoke(dialog, "OnDeselectMenuItemClick", null);
                Assert.False(ok.Enabled);
                // Selecting by category checks only the matching rows: "Program" checks Prog1,
                // "Data type" then adds ST_Point, and the function Scale stays unchecked. The
                // result follows file order, so ST_Point comes first even though Prog1 was checked
                // first.
                Invoke(dialog, "OnSelectMenuItemClick", "Program");
                Assert.True(ok.Enabled);
                Invoke(dialog, "OnSelectMenuItemClick", "Data type");
                Assert.Equal(new[] { "ST_Point", "Prog1" }, dialog.GetSelectedObjects().Select(o => o.Name));

                // Choosing F as target makes Prog1 a conflict, which the rule resolves.
                project.SelectedSVNodes = new ISVNode[] { new Target(project.Handle, folder) };
                // Setting the project's selection alone moves the dialog's target, and its label
                // shows the folder's full name.
                Assert.Equal(folder, dialog.SelectedTargetObjectGuid);
                Assert.Equal(ObjectMgr.GetFullName(project.Handle, folder), Find<Label>(dialog, "_targetObjectLabel").Text);
                // F already holds a Prog1, so the imported Prog1 is marked as a conflict with Skip
                // as its starting rule.
                var prog = (PLCopenXMLImportObjectNode)dialog.GetSelectedObjects().Single(o => o.Name == "Prog1");
                Assert.True(prog.HasConflict);
                Assert.Equal(ConflictResolve.Skip, prog.Resolve);
                // With Rename, the name becomes the first free suffixed form, Prog1_1, while
                // ST_Point has no conflict and keeps its own name.
                Invoke(dialog, "OnConflictButtonMenuItemClick", ConflictResolve.Rename);
                Assert.Equal("Prog1_1", prog.ImportName);
                Assert.Equal("ST_Point", ((PLCopenXMLImportObjectNode)dialog.GetSelectedObjects().First()).ImportName);
                dialog.Close();
            }
        }

        /// <summary>A left click of the user at a point of the tree table (the messages its tree gets).</summary>
        private static void Click(TreeTableView view, Point point)
        {
            // The first child of the tree table is the tree that takes mouse input. Its WndProc is
            // protected, so it is reached by reflection.
            Control tree = view.Controls[0];
            MethodInfo wndProc = tree.GetType().GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
            // Sends the left button's down message and then its up message. wParam 1 marks the
            // left button as held, and lParam packs Y in the high word and X in the low word; for
            // example, point (5, 40) gives 40 * 65536 + 5 = 2621445.
            foreach (int nMessage in new[] { 0x0201, 0x0202 })
                wndProc.Invoke(tree, new object[] { Message.Create(tree.Handle, nMessage, (IntPtr)1, (IntPtr)((point.Y << 16) | point.X)) });
            Application.DoEvents();
        }

        /// <summary>
        /// Aims 3 pixels in from the left edge at half the height; bounds (10, 20, 100, 16) give
        /// (13, 28). On cell 0 this hits the check area, and on a text cell it opens the editor.
        /// </summary>
        private static Point Inside(Rectangle bounds) => new Point(bounds.X + 3, bounds.Y + bounds.Height / 2);

        [Fact]
        public void ClickedChecksAndTypedNamesOfTheDialogAreWhatIsImported()
        {
            IProject project = NewProject();
            Guid folder = Find(project, "F");
            // The target is set before Initialize, so the rows are filled with F as the target.
            project.SelectedSVNodes = new ISVNode[] { new Target(project.Handle, folder) };
            using (var dialog = new ImportDialog())
            {
                dialog.Initialize(PLCopenXMLFile.Read(WriteSample()));
                dialog.Show();
                Application.DoEvents();
                var view = Find<TreeTableView>(dialog, "_treeTableView");
                // Finds the view row whose model node has the given name; Single fails if no row
                // or more than one row has it.
                TreeTableViewNode Row(string stName) => view.Nodes.Single(n => ((PLCopenXMLImportObjectNode)view.GetModelNode(n)).Name == stName);
                // A click on the check area of a selected row sets the check of every selected row.
                Row("Prog1").Selected = true;
                // With both Prog1 and Scale selected, the click on Scale's check area unchecks
                // both, leaving only ST_Point checked.
                Row("Scale").Selected = true;
                Click(view, Inside(Row("Scale").GetBounds(0, CellBoundsPortion.CellEntire)));
                Assert.Equal(new[] { "ST_Point" }, dialog.GetSelectedObjects().Select(o => o.Name));

                TreeTableViewNode point = Row("ST_Point");
                // A click into the text of column 1, the name column, opens an inline editor
                // TextBox inside the tree.
                Click(view, Inside(point.GetBounds(1, CellBoundsPortion.CellText)));
                TextBox box = view.Controls[0].Controls.OfType<TextBox>().Single();
                Assert.Equal("ST_Point", box.Text);
                box.Text = "ST_Pos";
                // Moving focus to OK ends the edit, which writes the typed text into the row's
                // import name.
                Find<Button>(dialog, "_okButton").Focus();
                Application.DoEvents();
                Assert.Equal("ST_Pos", ((PLCopenXMLImportObjectNode)dialog.GetSelectedObjects().First()).ImportName);

                // Prog1 is unchecked, so only ST_Pos is added. It follows the existing Prog1 in
                // F's child list.
                ImportPLCopenXMLCommand.Import(dialog.GetSelectedObjects(), project.Handle, dialog.SelectedTargetObjectGuid);
                Assert.Equal(new[] { "Prog1", "ST_Pos" }, ObjectMgr.GetMetaObjectStub(project.Handle, folder).SubObjectGuids.Select(g => ObjectMgr.GetMetaObjectStub(project.Handle, g).Name));
                dialog.Close();
            }
        }

        [Fact]
        public void ImportCommandAddsTheObjectsWithTheirTextsByTheConflictRule()
        {
            IProject project = NewProject();
            string stFile = WriteSample();
            // The arguments after "--" are the file, the target path and the conflict rule.
            var (rc, output, error) = RunHost("--run", "plcopenxml", "import", "--", stFile, "F", "Rename");
            Assert.True(rc == 0, error);
            Assert.Contains("Imported 3 object(s)", output);
            IMetaObjectStub[] children = ObjectMgr.GetMetaObjectStub(project.Handle, Find(project, "F")).SubObjectGuids
                .Select(g => ObjectMgr.GetMetaObjectStub(project.Handle, g)).ToArray();
            // The existing Prog1 stays first, and the file's objects follow in file order, with
            // the conflicting program added under its renamed name.
            Assert.Equal(new[] { "Prog1", "ST_Point", "Prog1_1", "Scale" }, children.Select(c => c.Name));
            var copy = (POU)ObjectMgr.GetObjectToRead(project.Handle, Find(project, "F.Prog1_1")).Object;
            // The declaration is built from the interface with four-space indents and "\n" line
            // ends, and the implementation is the ST body text as written in the file.
            Assert.Equal("PROGRAM Prog1\nVAR\n    n : DINT;\nEND_VAR\n", copy.Declaration);
            Assert.Equal("n := n + 1;", copy.ImplementationText);
            var scale = (POU)ObjectMgr.GetObjectToRead(project.Handle, Find(project, "F.Scale")).Object;
            // The array dimension's lower and upper bounds become [0..3] and the string length
            // becomes STRING(20). Only the start is compared, so any later text of the declaration
            // is not checked.
            Assert.StartsWith("FUNCTION Scale : REAL\nVAR_INPUT\n    a : ARRAY[0..3] OF STRING(20);\nEND_VAR", scale.Declaration);
            var point = (DUT)ObjectMgr.GetObjectToRead(project.Handle, Find(project, "F.ST_Point")).Object;
            // The variable's simpleValue initial value becomes " := 1" after its type.
            Assert.Equal("TYPE ST_Point :\nSTRUCT\n    X : INT;\n    Y : INT := 1;\nEND_STRUCT\nEND_TYPE\n", point.Declaration);

            // Replace puts the file's object in place of the existing one; Skip (the default) adds nothing.
            (rc, output, error) = RunHost("--run", "plcopenxml", "import", "--", stFile, "F", "Replace", "Scale");
            Assert.True(rc == 0, error);
            // After Replace, F holds exactly one Scale, so the file's object took the existing
            // one's place instead of being added beside it.
            Assert.Single(ObjectMgr.GetMetaObjectStub(project.Handle, Find(project, "F")).SubObjectGuids, g => ObjectMgr.GetMetaObjectStub(project.Handle, g).Name == "Scale");
            (rc, output, error) = RunHost("--run", "plcopenxml", "import", "--", stFile, "F");
            Assert.True(rc == 0, error);
            // Under the default Skip, every object of the file now conflicts in F, so none is
            // added.
            Assert.Contains("Imported 0 object(s)", output);
        }

        [Fact]
        public void ImportThatCannotPlaceAnObjectOrNameAddsNone()
        {
            IProject project = NewProject();
            string stFile = WriteSample();
            // An empty target means the project's top. Prog1 cannot be placed there, so the
            // command exits with code 1.
            var (rc, _, error) = RunHost("--run", "plcopenxml", "import", "--", stFile, "");
            Assert.Equal(1, rc);
            Assert.Contains("Nothing was imported: 'Prog1' cannot be placed at the target.", error);
            // The project structure still holds only F, so the objects that could have been placed
            // were not added either.
            Assert.Equal(new[] { Find(project, "F") }, ObjectMgr.GetProjectStructure(project.Handle).Nodes.Select(n => n.ObjectGuid));

            // A name typed in the dialog that an object has there already.
            Guid folder = Find(project, "F");
            // Refill computes the rows and conflicts against F, as the dialog does when F is the
            // target.
            var model = new PLCopenXMLImportObjectsModel(PLCopenXMLFile.Read(stFile), true);
            model.Refill(project.Handle, folder);
            // Types "prog1" as Scale's name in column 1. It differs from the existing Prog1 only
            // by case and is still refused as taken.
            model.Nodes.Single(n => n.Name == "Scale").SetValue(1, "prog1");
            var ex = Assert.Throws<InvalidOperationException>(() => ImportPLCopenXMLCommand.Import(model.GetCheckedObjects(), project.Handle, folder));
            Assert.Equal("Nothing was imported: the name 'prog1' is not valid or taken at the target.", ex.Message);
            // F still holds only its original Prog1, so the refusal left nothing behind.
            Assert.Single(ObjectMgr.GetMetaObjectStub(project.Handle, folder).SubObjectGuids);
        }

        [Fact]
        public void CancelledFileDialogOfTheMenuShowsNoMessage()
        {
            NewProject();
            var command = new ImportPLCopenXMLCommand();
            var shown = new List<string>();
            Action<string, string> onShown = (caption, text) => shown.Add(caption + ": " + text);
            // Every 200 ms the timer closes any modal form, which stands in for the user closing
            // the file dialog.
            var timer = new Timer { Interval = 200 };
            // The user closes the file dialog once it is shown.
            timer.Tick += (s, e) =>
            {
                // ToList copies the list first, because closing a form changes
                // Application.OpenForms while it is being walked.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    timer.Stop();
                    form.Close();
                }
            };
            // Records every caption and text sent through MessageService while the command runs.
            MessageService.MessageShown += onShown;
            try
            {
                timer.Start();
                // The file dialog runs modally here, and its message loop is what delivers the
                // timer's ticks.
                command.ExecuteBatch(command.CreateBatchArguments());
            }
            finally
            {
                // The static event is unsubscribed in finally so the handler does not outlive this
                // test.
                MessageService.MessageShown -= onShown;
                timer.Dispose();
            }
            Assert.Empty(shown);
        }

        [Fact]
        public void FileThatIsNoPLCopenProjectIsRefused()
        {
            string stPath = PathOf("other.xml");
            File.WriteAllText(stPath, "<root/>");
            // XML whose root is not a PLCopen project is refused with InvalidDataException, and so
            // is text that is not XML at all.
            Assert.Throws<InvalidDataException>(() => PLCopenXMLFile.Read(stPath));
            File.WriteAllText(stPath, "no xml");
            Assert.Throws<InvalidDataException>(() => PLCopenXMLFile.Read(stPath));
        }

        /// <summary>The selected project tree node: only its project and object are read.</summary>
        private sealed class Target : ISVNode
        {
            public Target(int nProjectHandle, Guid objectGuid) { ProjectHandle = nProjectHandle; ObjectGuid = objectGuid; }
            public int ProjectHandle { get; }
            public Guid ObjectGuid { get; }
            /// <summary>
            /// Every member other than the project handle and object GUID throws, so any use of
            /// them by the dialog fails the test.
            /// </summary>
            public string Name => throw new NotSupportedException();
            public Type ObjectType => throw new NotSupportedException();
            public ISVNode Parent => throw new NotSupportedException();
            public int Index => throw new NotSupportedException();
            public bool IsFolder => throw new NotSupportedException();
            public ISVNode[] Children => throw new NotSupportedException();
            public int ChildCount => throw new NotSupportedException();
            public IStructuredView StructuredView => throw new NotSupportedException();
            public IMetaObjectStub GetMetaObjectStub() => throw new NotSupportedException();
            public IMetaObject GetObjectToRead() => throw new NotSupportedException();
            public IMetaObject GetObjectToModify() => throw new NotSupportedException();
        }
    }
}
