/*
 * Base class for tests that need a project holding FB_Motor and PLC_PRG. CreateProject runs the
 * host program with options that create the objects, finds both by dotted path, and writes the
 * declaration and implementation constants into each through the object manager. The other helpers
 * read a declaration back, open an object in the editor as the active view, and build editor
 * positions. Project, Fb and Prg are set only by CreateProject, so tests call it first.
 */
using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.POUObject;
using PELTELOR.ElreVia.Utilities;
using Xunit;

namespace ElreVia.Tests.Part002
{
    /// <summary>A project (folder F) with the function block FB_Motor and the program PLC_PRG, which
    /// uses an instance of it and the undeclared nResult; optionally under an application.</summary>
    public abstract class StProjectTestBase : Part022.ProjectTestBase
    {
        protected const string FbDeclaration = "FUNCTION_BLOCK FB_Motor\n// Drives the motor.\nVAR_INPUT\n\tbStart : BOOL; // start command\n\tnSpeed : INT := 50; // set speed\nEND_VAR\nVAR_OUTPUT\n\tbRunning : BOOL; // running\nEND_VAR\nVAR\n\tnCount : INT;\nEND_VAR\n";
        protected const string FbImplementation = "bRunning := bStart;\nnCount := nCount + 1;\n";
        /// <summary>
        /// AutoDeclareTests expects exactly this text with nResult added before END_VAR, so a
        /// change here must also change that expected string.
        /// </summary>
        protected const string PrgDeclaration = "PROGRAM PLC_PRG\nVAR\n\tfbMotor : FB_Motor;\n\taValues : ARRAY [0..9] OF INT;\n\txIn AT %IX0.0 : BOOL; // input\nEND_VAR\n";
        protected const string PrgImplementation = "fbMotor(bStart := xIn);\nnResult := fbMotor.nSpeed;\naValues[1] := nResult;\n";

        protected IProject Project { get; private set; }
        protected Guid Fb { get; private set; }
        protected Guid Prg { get; private set; }

        protected void CreateProject(bool bWithApplication = false)
        {
            // Paths are object names joined by dots, so "Plc Logic" keeps its space inside one
            // path segment.
            string parent = bWithApplication ? "PLC.Plc Logic.App" : "F";
            var (rc, _, error) = bWithApplication
                ? RunHost("--project", PathOf("p.project"), "--add", "Device", "", "PLC", "--add", "PlcLogic", "PLC", "Plc Logic",
                    "--add", "ApplicationObject", "PLC.Plc Logic", "App", "--add", "POU", parent, "FB_Motor", "--add", "POU", parent, "PLC_PRG", "--list-objects")
                : RunHost("--project", PathOf("p.project"), "--add", "Folder", "", "F", "--add", "POU", "F", "FB_Motor", "--add", "POU", "F", "PLC_PRG", "--list-objects");
            // The host's error output becomes the failure message when the exit code is not 0.
            Assert.True(rc == 0, error);
            // The host run created the project, so it is taken from the engine afterwards.
            Project = Engine.Instance.Projects.PrimaryProject;
            Fb = Find(Project, parent + ".FB_Motor");
            Prg = Find(Project, parent + ".PLC_PRG");
            SetTexts(Fb, FbDeclaration, FbImplementation);
            SetTexts(Prg, PrgDeclaration, PrgImplementation);
        }

        protected void SetTexts(Guid objectGuid, string stDeclaration, string stImplementation)
        {
            // Both texts are written between GetObjectToModify and SetObject(mo, true), as one
            // modification.
            var mo = ObjectMgr.GetObjectToModify(Project.Handle, objectGuid);
            var pou = (POU)mo.Object;
            pou.Declaration = stDeclaration;
            pou.ImplementationText = stImplementation;
            ObjectMgr.SetObject(mo, true);
        }

        /// <summary>
        /// The cast to POU throws for an object that is not a POU.
        /// </summary>
        protected string Declaration(Guid objectGuid) => ((POU)ObjectMgr.GetObjectToRead(Project.Handle, objectGuid).Object).Declaration;

        /// <summary>The object opened in the stand-in text editor, the view in front.</summary>
        protected StandInTextEditorView OpenEditor(Guid objectGuid)
        {
            // AutoDeclareTests reads the active view's DeclarationEditor, so the opened view is
            // made the active one here.
            var view = (StandInTextEditorView)Engine.Instance.Frame.OpenEditorView(ObjectMgr.GetMetaObjectStub(Project.Handle, objectGuid), Guid.Empty, null);
            ((Frame)Engine.Instance.Frame).ActiveView = view;
            return view;
        }

        /// <summary>A position of the stand-in editor: line and column of the declaration or the implementation.</summary>
        protected static long Position(bool bImplementation, int nLine, int nColumn)
            => PositionHelper.CombinePosition((bImplementation ? LanguageModelManager.ImplementationPositionBase : 0) + nLine, (short)nColumn);
    }
}
