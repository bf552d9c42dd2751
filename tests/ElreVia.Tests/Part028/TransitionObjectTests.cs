/*
 * Tests for transition objects placed under the POU "SFC" in folder "F": they check how a
 * transition keeps, builds and edits its ST condition. NewProject runs the host to create the
 * project, folder and POU, then adds one transition per body through the object manager. Read and
 * Body fetch a transition, or the body of its language model, back out of the open project. Tests
 * cover saving and reopening, the host's add/st/build command line, the text editor, the language
 * model under a set compiler version, name checks, and find/replace both directly and through the
 * generic XML interface.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using ElreVia.Tests.Part022;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.ImplementationObject;
using PELTELOR.ElreVia.STObject;
using PELTELOR.ElreVia.TransitionObject;
using Xunit;

namespace ElreVia.Tests.Part028
{
    public class TransitionObjectTests : ProjectTestBase
    {
        /// <summary>
        /// Cast to the concrete manager because the tests write its CompilerVersion property, which
        /// the interface is not used for here.
        /// </summary>
        private static CompilerVersionManager CompilerVersion => (CompilerVersionManager)ComponentModel.Singleton.Resolve(typeof(ICompilerVersionManager), true, false);

        public override void Dispose()
        {
            // Clears the version one test sets, so a later test on the shared engine builds with
            // the default again.
            CompilerVersion.CompilerVersion = null;
            base.Dispose();
        }

        /// <summary>A new project with the POU "SFC" (in folder "F") and a transition of each body under it (T1, T2 ...).</summary>
        private IProject NewProject(string stFile, params string[] bodies)
        {
            // On a non-zero exit code the host's error text becomes the assertion message.
            var (rc, _, error) = RunHost("--project", PathOf(stFile), "--add", "Folder", "", "F", "--add", "POU", "F", "SFC", "--list-objects");
            Assert.True(rc == 0, error);
            // The host runs in this process, so the project it created stays open and is picked up
            // from the engine.
            IProject project = Engine.Instance.Projects.PrimaryProject;
            for (int i = 0; i < bodies.Length; i++)
            {
                var transition = new TransitionObject();
                transition.SetImplementation(new STImplementationObject(bodies[i]));
                // Names are 1-based, so bodies "a" and "b" become T1 and T2, each a direct child
                // of F.SFC with a fresh guid.
                ObjectMgr.AddObject(project.Handle, Find(project, "F.SFC"), Guid.NewGuid(), transition, "T" + (i + 1), -1);
            }
            return project;
        }

        /// <summary>
        /// Throws InvalidCastException if the object at the path is not an ITransitionObject2.
        /// </summary>
        private static ITransitionObject2 Read(IProject project, string stName)
            => (ITransitionObject2)ObjectMgr.GetObjectToRead(project.Handle, Find(project, "F.SFC." + stName)).Object;

        /// <summary>The body of the language model (XML gives its line ends as \n).</summary>
        private static string Body(ITransitionObject transition) => XElement.Parse(transition.GetLanguageModel()).Element("method").Element("body").Value;

        [Fact]
        public void TransitionSavedAndReopenedKeepsItsConditionAndLanguageModel()
        {
            IProject project = NewProject("t.project", "x > 5");
            IMetaObject meta = ObjectMgr.GetObjectToModify(project.Handle, Find(project, "F.SFC.T1"));
            // Monitoring by call is stored as a property before saving; after the reopen it must
            // show up as the 'monitoring' attribute in the implicit declaration.
            meta.AddProperty(new TransitionMonitoringProperty { EnableMonitoring = true, MonitoringByCall = true });
            ObjectMgr.SetObject(meta, true);
            project.Save();
            // Closing every project makes the next host run load the transition from the saved
            // file rather than from memory.
            CloseAll();

            var (rc, _, error) = RunHost("--project", PathOf("t.project"), "--list-objects");
            Assert.True(rc == 0, error);
            project = Engine.Instance.Projects.PrimaryProject;
            ITransitionObject2 transition = Read(project, "T1");
            Assert.Equal("x > 5", ((ISTImplementationObject)transition.Implementation).TextDocument.Text);
            // After loading, the implementation points back at the transition that owns it.
            Assert.Same(transition, transition.Implementation.OwnerObject);

            XElement method = XElement.Parse(transition.GetLanguageModel()).Element("method");
            // The generated method is "__get" plus the transition name, and its pou-id is the guid
            // of the SFC above it.
            Assert.Equal("__getT1", method.Attribute("name").Value);
            Assert.Equal(Find(project, "F.SFC"), new Guid(method.Attribute("pou-id").Value));
            string stInterface = method.Element("interface").Value;
            Assert.Contains("METHOD __getT1 : BOOL", stInterface);
            Assert.Contains("T1 : BOOL;", stInterface);
            string stBody = method.Element("body").Value;
            Assert.Contains("T1 := x > 5;", stBody);
            Assert.Contains("__getT1 := T1;", stBody);
            Assert.Contains("__AnalyzeExpression(InputExp := x > 5,", stBody);
            string stDeclaration = transition.GetImplicitDeclarationSnippet();
            Assert.Contains("{attribute 'monitoring' := 'call'}", stDeclaration);
            // The implicit declaration keeps \r\n, whereas the language model body read through
            // XML has \n.
            Assert.Contains("T1 : BOOL;\r\nEND_VAR", stDeclaration);
        }

        [Fact]
        public void AddedTransitionHasAnStConditionThatStSetsAndTheBuildTakes()
        {
            string stCondition = PathOf("condition.st");
            File.WriteAllText(stCondition, "x > 5");
            var (rc, output, error) = RunHost("--project", PathOf("a.project"), "--add", "Folder", "", "F", "--add", "POU", "F", "SFC",
                "--add", "TransitionObject", "F.SFC", "T1", "--st", "F.SFC.T1", "-", stCondition, "--run", "build", "--", "--dump-lm");
            Assert.True(rc == 0, error);
            Assert.Contains("METHOD __getT1 : BOOL", output);
            // The dumped language model is XML, so the condition's ">" appears escaped as "&gt;".
            Assert.Contains("T1 := x &gt; 5;", output);
            Assert.Contains("Build: 0 error(s)", output);
            Assert.Equal("x > 5", ((ISTImplementationObject)Read(Engine.Instance.Projects.PrimaryProject, "T1").Implementation).TextDocument.Text);

            (rc, _, error) = RunHost("--project", PathOf("a.project"), "--st", "F.SFC.T1", stCondition, "-");
            Assert.Equal(1, rc);
            Assert.Contains("F.SFC.T1 has no declaration", error);
        }

        [Fact]
        public void TextEditorOfATransitionEditsItsCondition()
        {
            IProject project = NewProject("e.project", "x > 5");
            var frame = (Frame)Engine.Instance.Frame;
            var view = (StandInTextEditorView)frame.OpenEditorView(ObjectMgr.GetMetaObjectStub(project.Handle, Find(project, "F.SFC.T1")), Guid.Empty, null);
            try
            {
                Assert.Equal("x > 5", view.ImplementationEditor.Text);
                // Setting the editor text writes straight into the stored object, so reading it
                // again already shows the new body.
                view.ImplementationEditor.Text = "y AND z";
                Assert.Contains("T1 := y AND z;", Body(Read(project, "T1")));
            }
            finally
            {
                // Closing in finally leaves no open view on the shared frame for later tests.
                frame.CloseView(view);
            }
        }

        [Fact]
        public void NewLanguageModelWrapsABareExpressionAndRequiresAnAssignmentForSeveralStatements()
        {
            CompilerVersion.CompilerVersion = new Version(3, 5, 20, 10);
            IProject project = NewProject("n.project", "x > 5", "x > 5;", "a;\r\nb;", "T4 := a AND b;\r\nc := 1;", "{attribute 'hide'}\r\ny OR z");

            Assert.Contains("T1 := x > 5\n;\n", Body(Read(project, "T1")));
            Assert.Contains("IF SFCCurrentStep = SFCErrorStep AND NOT __getT1 THEN\n__AnalyzeExpression(InputExp := x > 5,", Body(Read(project, "T1")));
            string stBody2 = Body(Read(project, "T2"));
            Assert.Contains("T2 := x > 5;\n", stBody2);
            Assert.DoesNotContain(";\n;", stBody2);
            string stBody3 = Body(Read(project, "T3"));
            Assert.Contains("{error 'A transition with several statements", stBody3);
            // The generated "__getT3 := T3" is removed first, so only an assignment to T3 coming
            // from the condition itself would match.
            Assert.DoesNotContain("T3 :=", stBody3.Replace("__getT3 := T3", ""));
            Assert.DoesNotContain("__AnalyzeExpression", stBody3);
            string stBody4 = Body(Read(project, "T4"));
            Assert.DoesNotContain("{error", stBody4);
            Assert.Contains("\nT4 := a AND b;\nc := 1;{implicit on}", stBody4);
            ITransitionObject2 t5 = Read(project, "T5");
            Assert.Contains("{p 6}{attribute 'hide'}", Body(t5));
            Assert.Contains("T5 := {attribute 'hide'}\ny OR z\n;", Body(t5));
            Assert.Contains("{attribute 'transition'}\n{attribute 'hide'}", XElement.Parse(t5.GetLanguageModel()).Element("method").Element("interface").Value);
            Assert.Contains("{attribute 'hide'}\r\n{implicit on}", t5.GetImplicitDeclarationSnippet());
        }

        [Fact]
        public void NameCheckAcceptsIdentifiersOnly()
        {
            Assert.True(TransitionObject.CheckIdentifier("Trans_1"));
            // A leading digit fails, the keyword IF fails, and CheckName rejects an empty name.
            Assert.False(TransitionObject.CheckIdentifier("1abc"));
            Assert.False(TransitionObject.CheckIdentifier("IF"));
            Assert.False(new TransitionObject().CheckName(""));
        }

        [Fact]
        public void FindAndReplaceReachTheImplementationText()
        {
            var transition = new TransitionObject();
            var impl = new STImplementationObject("a := 1;\nx > 5");
            transition.SetImplementation(impl);
            SearchableTextBlock block = transition.GetSearchableTextBlocks().Single();
            Assert.Equal("a := 1;\nx > 5", block.Text);
            int nIndex = block.Text.IndexOf('5');
            // The block maps each character index to a position id and offset; combining those for
            // the index of '5' gives the position that search and replace take.
            long nPosition = PELTELOR.ElreVia.Utilities.PositionHelper.CombinePosition(block.PositionIds[nIndex], (short)block.PositionOffsets[nIndex]);
            // Asking for length 1 at that position returns just "5".
            Assert.Equal("5", transition.GetSearchableTextBlocks(nPosition, 1).Single().Text);
            // Replacing through the transition changes the implementation's text document itself.
            transition.Replace(nPosition, 1, "7");
            Assert.Equal("a := 1;\nx > 7", impl.TextDocument.Text);

            // The same blocks through the generic XML interface, both as caller and as callee.
            var viaXml = new TransitionObject();
            // The wrapper exposes the first transition only through IsFunctionAvailable and
            // CallFunction, so the second transition must fetch blocks through XML calls and
            // rebuild ids and offsets equal to the direct ones.
            viaXml.SetImplementation(new XmlOnlyImplementation(transition));
            SearchableTextBlock copy = viaXml.GetSearchableTextBlocks(0, -1).Single();
            Assert.Equal(impl.TextDocument.Text, copy.Text);
            Assert.Equal(block.PositionIds, copy.PositionIds);
            Assert.Equal(block.PositionOffsets, copy.PositionOffsets);
            // A function name the transition does not handle returns a document whose root has no
            // children.
            Assert.Empty(viaXml.CallFunction("Other", new XmlDocument()).DocumentElement.ChildNodes);
            // A transition without an implementation has no blocks and returns null.
            Assert.Null(new TransitionObject().GetSearchableTextBlocks());
        }

        /// <summary>An implementation that offers its blocks only through the generic XML interface.</summary>
        private sealed class XmlOnlyImplementation : IImplementationObject, IGenericInterfaceExtensionProvider
        {
            /// <summary>
            /// The transition whose generic functions answer every call made on this
            /// implementation.
            /// </summary>
            private readonly TransitionObject _inner;
            public XmlOnlyImplementation(TransitionObject inner) { _inner = inner; }
            public IObject OwnerObject { get; set; }
            public string GetImplementationSnippet() => null;
            public string GetDeclarationSnippet() => null;
            public string GetPositionText(long nPosition) => null;
            public string GetContentString(ref long nPosition, ref int nLength, bool bWord) => null;
            public void RaiseEvent(string stEvent, XmlDocument eventData) { }
            public void AttachToEvent(string stEvent, GenericEventDelegate callback) { }
            public void DetachFromEvent(string stEvent, GenericEventDelegate callback) { }
            /// <summary>
            /// Both generic members forward to the wrapped transition; all other members return
            /// null or do nothing.
            /// </summary>
            public bool IsFunctionAvailable(string stFunction) => _inner.IsFunctionAvailable(stFunction);
            public XmlDocument CallFunction(string stFunction, XmlDocument functionData) => _inner.CallFunction(stFunction, functionData);
        }
    }
}
