using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ElreVia.Tests.Part002;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.CrossReferenceView;
using PELTELOR.ElreVia.LanguageModelUtilities;
using Xunit;

namespace ElreVia.Tests.Part006
{
    public class CrossReferenceTests : StProjectTestBase
    {
        private static IMessageStorage Storage => (IMessageStorage)ComponentModel.Singleton.Resolve(typeof(IMessageStorage), true, false);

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
            Assert.Contains(places, p => p.StartsWith("FB_Motor.bStart | FB_Motor | Declaration | BOOL"));
            Assert.Contains(places, p => p.StartsWith("FB_Motor.bRunning | FB_Motor | Write | BOOL"));
            Assert.Contains(places, p => p.StartsWith("FB_Motor.bStart | PLC_PRG | Write | BOOL"));

            places = Find("%IX0.0");
            Assert.Equal("PLC_PRG.xIn | PLC_PRG | Declaration | BOOL | %IX0.0 | xIn AT %IX0.0 : BOOL; // input | Line 5 (Decl)", places[0]);

            places = Find("FB_Motor.nSpeed");
            Assert.Equal(3, places.Length);
            Assert.All(places.Take(2), p => Assert.StartsWith("FB_Motor.nSpeed", p));
        }

        private class Listener
        {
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
            release.Set();

            Assert.True(listener.Finished.Wait(10000));
            Assert.True(listener.Cancelled);
            Assert.False(agent.Progress.Running);
            GC.KeepAlive(listener);
        }

        [Fact]
        public void RowsFilterAndSnippetRules()
        {
            CreateProject(true);
            var service = (ICrossReferenceService)ComponentModel.Singleton.Resolve(typeof(ICrossReferenceService), true, false);
            ICrossReferenceNode read = service.FindCrossReferences(CrossRefCommon.Contexts.First(), "nSpeed").Single(n => n.AccessText == "Read");
            var row = new CrossRefNode(read);

            // the snippet: the line with the match in bold
            FormattedString snippet = row.ContextOfOccurrence;
            Assert.Equal("nResult := fbMotor.nSpeed;", snippet.PlainString);
            Assert.Equal(new[] { "nResult := fbMotor.", "nSpeed", ";" }, snippet.Tokens.OfType<StringToken>().Select(t => t.Text));
            Assert.Equal(System.Drawing.FontStyle.Bold, snippet.Tokens.OfType<FontStyleToken>().ElementAt(1).Style);

            // the filter searches the chosen columns only, ignoring case
            Assert.True(row.MatchesFilter("plc_", ECrossRefTextualFilter.POU));
            Assert.False(row.MatchesFilter("plc_", ECrossRefTextualFilter.Symbol | ECrossRefTextualFilter.Type));
            Assert.True(row.MatchesFilter("", ECrossRefTextualFilter.None));
            Assert.Equal("READ", row.GetStringValue((int)Common.COLUMN_INDEXES.ACCESS, true));

            // long lines are cut to the width around the match
            TextualCodeSnippetProvider.Instance.MaxWidth = 20;
            try
            {
                SetTexts(Prg, PrgDeclaration, "aValues[1] := fbMotor.nSpeed + aValues[2] + aValues[3] + aValues[4];\n");
                ICrossReferenceNode node = service.FindCrossReferences(CrossRefCommon.Contexts.First(), "nSpeed").Single(n => n.AccessText == "Read");
                Assert.Equal("…Motor.nSpeed + aVa…", TextualCodeSnippetProvider.Instance.GetCodeSnippet(node).PlainString);
            }
            finally
            {
                TextualCodeSnippetProvider.Instance.MaxWidth = 40;
            }
        }

        /// <summary>The precompile contexts that the view searches.</summary>
        private static class CrossRefCommon
        {
            public static IEnumerable<IPreCompileContext> Contexts => Common.GetPrecompileContexts();
        }
    }
}
