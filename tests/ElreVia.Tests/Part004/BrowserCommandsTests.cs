/*
 * Tests of the browser commands against the ST project that CreateProject builds:
 * go-to-definition, reading the selection with and without an online instance path, and finding
 * the right-most declaring instance of an expression. Each test moves the cursor in an editor,
 * runs the command or helper, and reads the result from the frame's active view or from out
 * parameters.
 */
using System;
using ElreVia.Tests.Part002;
using PELTELOR.ElreVia.BrowserCommands;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.OnlineUI;
using Xunit;

namespace ElreVia.Tests.Part004
{
    public class BrowserCommandsTests : StProjectTestBase
    {
        /// <summary>
        /// The helper is resolved under IBrowserCommandHelper3 and then cast to
        /// IBrowserCommandHelper4, so the registered object must implement both, or the cast throws
        /// InvalidCastException.
        /// </summary>
        private static IBrowserCommandHelper4 SelectionHelper => (IBrowserCommandHelper4)ComponentModel.Singleton.Resolve(typeof(IBrowserCommandHelper3), true, false);

        [Fact]
        public void GoToDefinitionOpensTheDeclaringEditorAtTheDeclaration()
        {
            CreateProject(true);
            // the cursor on nSpeed in "nResult := fbMotor.nSpeed;"
            OpenEditor(Prg).Select(Position(true, 1, 21), 0);

            // The command reads the active editor's cursor rather than arguments, which is why it
            // gets an empty array.
            new GoToDefinitionCommand().ExecuteBatch(new string[0]);

            var fbEditor = (StandInTextEditorView)Engine.Instance.Frame.ActiveView;
            Assert.Equal(Fb, fbEditor.Editor.ObjectGuid);
            fbEditor.GetSelection(out long position, out int length);
            Assert.Equal(Position(false, 4, 1), position);
            // The length is 6 because the selection covers exactly "nSpeed" at its declaration,
            // not the whole declaration line.
            Assert.Equal(6, length);

            // on the instance itself: its declaration in the program
            OpenEditor(Prg).Select(Position(true, 0, 2), 0);
            new GoToDefinitionCommand().ExecuteBatch(new string[0]);
            ((IEditorView)Engine.Instance.Frame.ActiveView).GetSelection(out position, out length);
            Assert.Equal(Prg, ((IEditorView)Engine.Instance.Frame.ActiveView).Editor.ObjectGuid);
            Assert.Equal(Position(false, 2, 1), position);

            // on a formal parameter of a call: the input's declaration in the function block
            OpenEditor(Prg).Select(Position(true, 0, 10), 0);
            new GoToDefinitionCommand().ExecuteBatch(new string[0]);
            ((IEditorView)Engine.Instance.Frame.ActiveView).GetSelection(out position, out length);
            Assert.Equal(Fb, ((IEditorView)Engine.Instance.Frame.ActiveView).Editor.ObjectGuid);
            Assert.Equal(Position(false, 3, 1), position);
            // Go to definition takes no batch arguments; even one argument makes ExecuteBatch
            // throw instead of ignoring it.
            Assert.Throws<PELTELOR.ElreVia.Core.Commands.BatchTooManyArgumentsException>(() => new GoToDefinitionCommand().ExecuteBatch(new[] { "x" }));
        }

        [Fact]
        public void TheSelectionWithItsOnlineInstancePath()
        {
            CreateProject(true);
            StandInTextEditorView editor = OpenEditor(Prg);
            editor.Select(Position(true, 2, 14), 0);

            SelectionHelper.GetCurrentSelectionWithInstancePath(WhatToFind.PreferredExpression, out IExpression6 exp, out string stExpression, out Guid objectGuid, out IPreCompileContext pcc, out string stPath);
            Assert.Equal("nResult", stExpression);
            Assert.Equal(Prg, objectGuid);
            // While the editor has no OnlineState there is no instance to name, so the path comes
            // back null even though the expression and object are found.
            Assert.Null(stPath);

            editor.OnlineState = new OnlineState { OnlineApplication = Project.ActiveApplication, InstancePath = "PLC.App.PLC_PRG" };
            editor.Select(Position(true, 0, 2), 0);
            // With an InstancePath set, the returned path is that instance path plus the selected
            // expression: "PLC.App.PLC_PRG" and "fbMotor" give "PLC.App.PLC_PRG.fbMotor".
            SelectionHelper.GetCurrentSelectionWithInstancePath(WhatToFind.PreferredExpression, out exp, out stExpression, out objectGuid, out pcc, out stPath);
            Assert.Equal("fbMotor", stExpression);
            Assert.Equal("PLC.App.PLC_PRG.fbMotor", stPath);
            Assert.Equal("FB_Motor", SelectionHelper.GetSelectedType(new SourcePosition(Project.Handle, Prg, LanguageModelManager.ImplementationPositionBase, 2, 0), editor.OnlineState));

            // "handle;guid;position;length"; a backward selection ends at the position
            SelectionHelper.GetSelectionFromSelectionString(Project.Handle + ";" + Prg + ";" + Position(true, 1, 27) + ";-6", out string stSelected, out int handle, out Guid guid, out pcc);
            // Only six characters are selected, yet the result is the whole expression
            // "fbMotor.nSpeed" around them.
            Assert.Equal("fbMotor.nSpeed", stSelected);
            SelectionHelper.GetSelectionFromSelectionString("1;no guid", out stSelected, out handle, out guid, out pcc);
            // A string without the four parts, or with an unreadable guid, gives a null selection
            // rather than an exception.
            Assert.Null(stSelected);
        }

        [Fact]
        public void RightMostDeclaringInstanceRule()
        {
            CreateProject(true);
            var lmm = (ILanguageModelManager)ComponentModel.Singleton.Resolve(typeof(ILanguageModelManager), true, false);
            ICompileContext ctx = lmm.GetCompileContext(Project.ActiveApplication);
            var utils = (PELTELOR.ElreVia.LanguageModelUtilities.ICompileUtils)lmm;
            int prg = ctx.GetSignature(Prg).Id;
            // Path parses and typifies the text in the scope of PLC_PRG's signature, then asks the
            // finder for the instance path; the finder gets null as its second argument.
            string Path(string st) => RightMostDeclaringSignatureFinder.Instance.GetRightMostDeclaringSignatureInstancePath(
                utils.ParseAndTypifyExpression(Project.ActiveApplication, st, prg, out _), null, ctx);
            Assert.Equal("fbMotor", Path("fbMotor.nSpeed"));
            Assert.Equal("aValues[1]", Path("aValues[1]"));
            // The rule cuts off the last member: "fbMotor.nSpeed" gives "fbMotor" and
            // "PLC_PRG.fbMotor.bStart" gives "PLC_PRG.fbMotor", while "aValues[1]" has no member
            // to cut off and comes back whole.
            Assert.Equal("PLC_PRG.fbMotor", Path("PLC_PRG.fbMotor.bStart"));
        }
    }
}
