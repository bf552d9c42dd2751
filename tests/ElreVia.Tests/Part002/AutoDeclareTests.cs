/*
 * Tests automatic declaration on the project built by StProjectTestBase. It covers the command run
 * in batch at the editor cursor, the dialog that asks for an initial value, the text rules for
 * inserting and formatting declaration lines, and the parser that lists unknown identifiers with a
 * proposed type.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.AutoDeclare;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.LanguageModelUtilities;
using Xunit;

namespace ElreVia.Tests.Part002
{
    public class AutoDeclareTests : StProjectTestBase
    {
        [Fact]
        public void AutoDeclareDeclaresTheIdentifierAtTheCursorAndIsDisabledOnline()
        {
            CreateProject(true);
            // The cursor points into nResult, the identifier of the implementation that PLC_PRG
            // does not declare.
            OpenEditor(Prg).Select(Position(true, 1, 3), 0);
            var command = new AutoDeclareCommand();
            Assert.True(command.Enabled);

            // The new line is appended to PLC_PRG's VAR block with type INT, the type of
            // fbMotor.nSpeed, which is assigned to it.
            command.ExecuteBatch(new[] { "" });

            Assert.Equal("PROGRAM PLC_PRG\nVAR\n\tfbMotor : FB_Motor;\n\taValues : ARRAY [0..9] OF INT;\n\txIn AT %IX0.0 : BOOL; // input\n\tnResult : INT;\nEND_VAR\n", Declaration(Prg));
            // the editor shows the new declaration
            Assert.Contains("nResult : INT;", ((PELTELOR.ElreVia.Core.Views.StandInTextEditorView)Engine.Instance.Frame.ActiveView).DeclarationEditor.Text);

            // The command's Enabled is read while the application is logged in. Logout runs in
            // finally so later tests do not find the application online.
            var online = (IOnlineManager)ComponentModel.Singleton.Resolve(typeof(IOnlineManager), true, false);
            IOnlineApplication app = online.GetApplication(Project.ActiveApplication);
            app.Login();
            try
            {
                Assert.False(command.Enabled);
            }
            finally
            {
                app.Logout();
            }
        }

        [Fact]
        public void TheInitValueDialogReturnsTheValue()
        {
            // Invoke shows the dialog modally and blocks, so the answer comes from
            // Application.Idle. Until the dialog exists the handler returns; once it finds the
            // dialog, it unsubscribes, sets the value and closes the dialog with OK.
            void Answer(object sender, EventArgs e)
            {
                InitValueDialog dlg = Application.OpenForms.OfType<InitValueDialog>().FirstOrDefault();
                if (dlg == null)
                    return;
                Application.Idle -= Answer;
                dlg.InitValue = "42";
                dlg.DialogResult = DialogResult.OK;
            }
            Application.Idle += Answer;
            IInitValueDialogService service = new InitValueDialogService();
            Assert.Equal("42", service.Invoke(null, "nResult", "INT", "0", null));
        }

        [Fact]
        public void DeclarationRules()
        {
            // the line goes to the end of the first block of the scope, not into a CONSTANT block
            Assert.Equal("VAR CONSTANT\n\tc : INT := 1;\nEND_VAR\nVAR\n\ta : INT;\n\tb : BOOL;\nEND_VAR",
                AutoDeclareService.InsertDeclaration("VAR CONSTANT\n\tc : INT := 1;\nEND_VAR\nVAR\n\ta : INT;\nEND_VAR", "VAR", "b : BOOL;"));
            // The scope has no VAR_OUTPUT block, so a new block is appended after the last
            // END_VAR, keeping the trailing newline.
            Assert.Equal("FUNCTION_BLOCK F\nVAR_INPUT\n\ti : INT;\nEND_VAR\nVAR_OUTPUT\n\to : BOOL;\nEND_VAR\n",
                AutoDeclareService.InsertDeclaration("FUNCTION_BLOCK F\nVAR_INPUT\n\ti : INT;\nEND_VAR\n", "VAR_OUTPUT", "o : BOOL;"));
            // The format is name, type and ":= value", then a tab and the comment after "//".
            Assert.Equal("x : REAL := 1.5;\t// speed", AutoDeclareService.FormatDeclaration(
                new AutoDeclareService.Proposal { Name = "x", Type = "REAL", InitValue = "1.5", Comment = "speed" }));

            // 20 lines or more are not parsed
            Assert.False(Common.PlausabilityCheckFails(string.Join("\n", Enumerable.Repeat("a", 19))));
            // 19 lines pass the check and 20 fail it.
            Assert.True(Common.PlausabilityCheckFails(string.Join("\n", Enumerable.Repeat("a", 20))));
        }

        [Fact]
        public void UnknownIdentifiersAndTheProposedTypes()
        {
            CreateProject();
            var lmm = (ILanguageModelManager)ComponentModel.Singleton.Resolve(typeof(ILanguageModelManager), true, false);
            IPreCompileContext pcc = lmm.GetPrecompileContext(Guid.Empty);
            IDeclarationInfo[] infos = pcc.ParseForUnknownIdentifiers(
                "a := 5; b := 2.5; c := T#1s; d := fbMotor.nSpeed; fbMotor.bStart := e; f := 'x'; xIn := FB_Motor.g; h", "PLC_PRG", "");
            // The proposed types follow usage: an integer literal gives INT, 2.5 gives REAL, T#1s
            // gives TIME, a read of fbMotor.nSpeed gives its INT, assigning to the BOOL input
            // gives BOOL, a quoted text gives STRING, and a lone h gives BOOL. xIn and g are not
            // listed.
            Assert.Equal(new[] { "a:INT", "b:REAL", "c:TIME", "d:INT", "e:BOOL", "f:STRING", "h:BOOL" }, infos.Select(i => i.Name + ":" + i.ProposedType));
        }
    }
}
