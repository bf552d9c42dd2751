/*
 * Tests of cross references: searching by name, pattern and address into the message storage, the
 * search dialog and view in a window, cancelling a running search, and the rules for a result
 * row's snippet, filter and POU column. Searches run through FindCrossReferencesCommand or
 * directly through the search agent or the cross reference service. The tests share the static
 * TextualCodeSnippetProvider.Instance and the frame's ShowView and FrameForm, and restore each in
 * a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ElreVia.Tests.Part002;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.CrossReferenceView;
using PELTELOR.ElreVia.LanguageModelUtilities;
using Xunit;

namespace ElreVia.Tests.Part006
{
    public class CrossReferenceTests : StProjectTestBase
    {
        private static IMessageStorage Storage => (IMessageStorage)ComponentModel.Singleton.Resolve(typeof(IMessageStorage), true, false);

        /// <summary>
        /// The search results are read back from the cross reference message category.
        /// Find("FB_Motor.nSpeed") later returns three lines after earlier searches, so each
        /// search's messages replace the previous ones.
        /// </summary>
        private static string[] Find(string stSearch)
        {
            new FindCrossReferencesCommand().ExecuteBatch(new[] { stSearch });
            return Storage.GetMessages(CrossRefMessageCategory.Instance).Select(m => m.Text).ToArray();
        }

        [Fact]
        public void SearchesOfAVariableAPatternAndAnAddressGoToTheMessages()
        {
            CreateProject(true);

            string[] places = Find("fbMotor");
            Assert.Equal(new[]
            {
                "PLC_PRG.fbMotor | PLC_PRG | Declaration | FB_Motor |  | fbMotor : FB_Motor; | Line 3 (Decl)",
                "PLC_PRG.fbMotor | PLC_PRG | Call | FB_Motor |  | fbMotor(bStart := xIn); | Line 1 (Impl)",
                "PLC_PRG.fbMotor | PLC_PRG | Read | FB_Motor |  | nResult := fbMotor.nSpeed; | Line 2 (Impl)",
                "3 places found for 'fbMotor'."
            }, places);
            Assert.Equal("Cross references", CrossRefMessageCategory.Instance.Text);

            places = Find("b*");
            // "b*" is a pattern, so one search finds places of bStart and bRunning in both
            // FB_Motor and PLC_PRG.
            Assert.Contains(places, p => p.StartsWith("FB_Motor.bStart | FB_Motor | Declaration | BOOL"));
            Assert.Contains(places, p => p.StartsWith("FB_Motor.bRunning | FB_Motor | Write | BOOL"));
            Assert.Contains(places, p => p.StartsWith("FB_Motor.bStart | PLC_PRG | Write | BOOL"));

            places = Find("%IX0.0");
            // Searching by address finds the variable mapped to %IX0.0 and fills the address
            // column.
            Assert.Equal("PLC_PRG.xIn | PLC_PRG | Declaration | BOOL | %IX0.0 | xIn AT %IX0.0 : BOOL; // input | Line 5 (Decl)", places[0]);

            places = Find("FB_Motor.nSpeed");
            Assert.Equal(3, places.Length);
            // Two places plus the summary line make three; only the first two are places of
            // FB_Motor.nSpeed.
            Assert.All(places.Take(2), p => Assert.StartsWith("FB_Motor.nSpeed", p));
        }

        /// <summary>
        /// The form wraps itself, so that it can be set as the frame form that results are
        /// delivered through.
        /// </summary>
        private sealed class FrameWindow : Form, IWinFormWrapper
        {
            public Form Form => this;
        }

        [Fact]
        public void InTheWindowTheSearchTextIsAskedWithTheWordAtTheCursorAndThePlacesShowInTheView()
        {
            CreateProject(true);
            // the frame shows the views in a window, whose thread the search's results reach
            var window = new FrameWindow();
            Action<IView> savedShowView = Frame.ShowView;
            Frame.ShowView = view => { view.Control.Dock = DockStyle.Fill; window.Controls.Add(view.Control); window.Show(); };
            ComponentModel.Singleton.FrameForm = window;
            try
            {
                // the cursor in "fbMotor(bStart := xIn);"
                OpenEditor(Prg).Select(Position(true, 0, 3), 0);
                var command = new FindCrossReferencesCommand();
                string offered = null;
                // Application.Idle fires inside the modal dialog's message loop, so this handler
                // can answer the dialog that CreateBatchArguments shows. It unsubscribes before
                // doing anything else, so it answers only once, and then records the text the
                // dialog offered before closing it with OK.
                void Answer(object sender, EventArgs e)
                {
                    FindCrossReferencesDialog dialog = Application.OpenForms.OfType<FindCrossReferencesDialog>().FirstOrDefault(f => f.Visible);
                    if (dialog == null)
                        return;
                    Application.Idle -= Answer;
                    offered = dialog.SearchText;
                    dialog.DialogResult = DialogResult.OK;
                }
                Application.Idle += Answer;
                // This call blocks until the dialog closes, so by the next line the handler has
                // run.
                string[] arguments = command.CreateBatchArguments();
                Assert.Equal("fbMotor", offered);

                command.ExecuteBatch(arguments);
                var tree = (TreeTableView)Engine.Instance.Frame.GetViews().OfType<CrossRefView>().Single().Control;
                // The results reach the view through the window's message queue, so messages are
                // pumped for up to 200 × 50 ms, 10 seconds, until the first rows appear.
                for (int i = 0; i < 200 && tree.VisibleRowCount == 0; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                }
                string[] rows = Enumerable.Range(0, tree.VisibleRowCount).Select(i => (string)tree.GetNodeAtRow(i).CellValues[(int)Common.COLUMN_INDEXES.ACCESS]).ToArray();
                Assert.Equal(new[] { "Declaration", "Call", "Read" }, rows);
            }
            finally
            {
                ComponentModel.Singleton.FrameForm = null;
                Frame.ShowView = savedShowView;
                window.Dispose();
            }
        }

        private class Listener
        {
            /// <summary>
            /// Finished is set by both outcomes, so a test can wait on it without knowing whether
            /// the search finished or was cancelled.
            /// </summary>
            public readonly ManualResetEventSlim Finished = new ManualResetEventSlim();
            public bool Cancelled;
            public CrossRefNode[] Nodes;
            public void OnDone(CrossRefNode[] nodes) { Nodes = nodes; Finished.Set(); }
            public void OnCancelled() { Cancelled = true; Finished.Set(); }
        }

        [Fact]
        public void ASearchCanBeCancelled()
        {
            CreateProject(true);
            var agent = new CrossReferenceSearchAgent();
            var listener = new Listener();
            agent.Done += listener.OnDone;
            agent.Cancelled += listener.OnCancelled;
            var started = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            // The iterator is lazy: the agent reaches started.Set only when it begins reading
            // symbols, and then blocks on release. This holds the search running while it is
            // cancelled.
            IEnumerable<SearchEntry> Symbols()
            {
                started.Set();
                release.Wait();
                yield return new SearchEntry(CrossRefCommon.Contexts.First(), "fbMotor");
            }

            agent.SearchCrossReferencesForSymbols("fbMotor", Symbols());
            Assert.True(started.Wait(10000));
            Assert.True(agent.Progress.Running);
            agent.CancelSearch();
            // The symbols are released only after the cancel, so the search cannot finish before
            // the cancel is seen.
            release.Set();

            Assert.True(listener.Finished.Wait(10000));
            Assert.True(listener.Cancelled);
            Assert.False(agent.Progress.Running);
            // Keeps the listener reachable until after the checks on it.
            GC.KeepAlive(listener);
        }

        [Fact]
        public void RowsFilterAndSnippetRules()
        {
            CreateProject(true);
            var service = (ICrossReferenceService)ComponentModel.Singleton.Resolve(typeof(ICrossReferenceService), true, false);
            // Of the places of nSpeed, only the one whose access is "Read" is taken, and Single
            // fails if there is not exactly one.
            ICrossReferenceNode read = service.FindCrossReferences(CrossRefCommon.Contexts.First(), "nSpeed").Single(n => n.AccessText == "Read");
            var row = new CrossRefNode(read);

            // the snippet: the line with the match in bold
            FormattedString snippet = row.ContextOfOccurrence;
            Assert.Equal("nResult := fbMotor.nSpeed;", snippet.PlainString);
            // The line is split into the text before the match, the match and the text after it;
            // the second FontStyleToken is the one that makes the match bold.
            Assert.Equal(new[] { "nResult := fbMotor.", "nSpeed", ";" }, snippet.Tokens.OfType<StringToken>().Select(t => t.Text));
            Assert.Equal(System.Drawing.FontStyle.Bold, snippet.Tokens.OfType<FontStyleToken>().ElementAt(1).Style);

            // the filter searches the chosen columns only, ignoring case
            Assert.True(row.MatchesFilter("plc_", ECrossRefTextualFilter.POU));
            // "plc_" matches the POU "PLC_PRG" when the POU column is chosen, but not when only
            // the symbol and type columns are searched. An empty text with no columns chosen
            // matches every row.
            Assert.False(row.MatchesFilter("plc_", ECrossRefTextualFilter.Symbol | ECrossRefTextualFilter.Type));
            Assert.True(row.MatchesFilter("", ECrossRefTextualFilter.None));
            // Passing true as the second argument gives the access column in upper case, "READ"
            // rather than "Read".
            Assert.Equal("READ", row.GetStringValue((int)Common.COLUMN_INDEXES.ACCESS, true));

            // long lines are cut to the width around the match
            TextualCodeSnippetProvider.Instance.MaxWidth = 20;
            try
            {
                SetTexts(Prg, PrgDeclaration, "aValues[1] := fbMotor.nSpeed + aValues[2] + aValues[3] + aValues[4];\n");
                ICrossReferenceNode node = service.FindCrossReferences(CrossRefCommon.Contexts.First(), "nSpeed").Single(n => n.AccessText == "Read");
                // With a width of 20, the snippet keeps the text around the match and marks both
                // cut ends: "…", "Motor.nSpeed + aVa" and "…" make 1 + 18 + 1 = 20 characters.
                Assert.Equal("…Motor.nSpeed + aVa…", TextualCodeSnippetProvider.Instance.GetCodeSnippet(node).PlainString);
            }
            finally
            {
                // MaxWidth belongs to a shared instance, so it is set back to 40 for the other
                // tests.
                TextualCodeSnippetProvider.Instance.MaxWidth = 40;
            }
        }

        [Fact]
        public void ARowWhosePouWasDeletedHasAnEmptyPouColumn()
        {
            CreateProject(true);
            var service = (ICrossReferenceService)ComponentModel.Singleton.Resolve(typeof(ICrossReferenceService), true, false);
            // The row is built before its POU is removed, and afterwards its POU column reads as
            // an empty string instead of failing.
            var row = new CrossRefNode(service.FindCrossReferences(CrossRefCommon.Contexts.First(), "nSpeed").Single(n => n.AccessText == "Read"));
            ObjectMgr.RemoveObject(Project.Handle, Prg);

            Assert.Equal(string.Empty, row.GetStringValue((int)Common.COLUMN_INDEXES.POU, false));
        }

        /// <summary>The precompile contexts that the view searches.</summary>
        private static class CrossRefCommon
        {
            /// <summary>
            /// The tests search the first of these contexts.
            /// </summary>
            public static IEnumerable<IPreCompileContext> Contexts => Common.GetPrecompileContexts();
        }
    }
}
