/*
 * Implements "go to definition" for the current selection, both from the context menu and as the
 * batch command "browse gotodefinition". ExecuteBatchWithoutOpen resolves the selection to an
 * identifier and its signature. It then runs a chain of use-case handlers that share a
 * bUsecaseProcessed flag, so the first handler that claims the selection wins and the later ones
 * do nothing. These handlers can rewrite the signature for THIS/SUPER or work out an online
 * instance path when the active application is online. OpenEditor then picks the object to show,
 * preselects that instance path as the online state if there is one, and opens or reuses an editor
 * that highlights the variable. For compiled libraries with no editor, it falls back to the
 * library manager editor.
 */
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.LibManEditor;
using PELTELOR.ElreVia.OnlineUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;

namespace PELTELOR.ElreVia.BrowserCommands
{
    [TypeGuid("{d19a9182-fc62-4ea5-bd01-cad58e092281}")]
    [AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_goto_definition.htm")]
    [AssociatedOnlineHelpTopic("core.BrowserCommands.BrowseProject.chm::/go_to_definition_crossref.htm")]
    public class GoToDefinitionCommand 
        : AbstractGoToCommand
        , IStandardCommand
    {
        /// <summary>
        /// The batch command is addressed by these two words in this order.
        /// </summary>
        private static readonly string[] BATCH_COMMAND = new string[] { "browse", "gotodefinition" };

        #region IStandardCommand - realization
        public string Name { get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "GoToDefinitionCommandName"); } }
        public override string Description { get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "GoToDefinitionCommandDescription"); } }
        public override string ToolTipText { get { return Name; } }
        public override Icon SmallIcon { get { return APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "PELTELOR.ElreVia.BrowserCommands.Resources.GoToDefinitionSmall.ico"); } }
        /// <summary>
        /// Enabled always uses the stricter context-menu checks, whatever menu the command is shown
        /// in.
        /// </summary>
        public override bool Enabled { get { return IsVisible(true); } }

        /// <summary>
        /// Outside a context menu the command is always visible. In a context menu it needs a
        /// primary project, a frame, an active view, and a selection that gives an instance path, a
        /// non-empty object GUID and a precompile context.
        /// </summary>
        public override bool IsVisible(bool bContextMenu)
        {
            bool bVisible = true;
            if (bContextMenu)
            {
                if (APEnvironment.Engine.Projects.PrimaryProject != null && APEnvironment.Engine.Frame != null && APEnvironment.Engine.Frame.ActiveView != null)
                {
                    string stSelectedObjectInstancePath;
                    IExpression6 primarySelection;
                    Guid objectGuid;
                    IPreCompileContext preCompRefContext;
                    GetSelection(out primarySelection, out stSelectedObjectInstancePath, out objectGuid, out preCompRefContext);
                    bVisible = !(string.IsNullOrEmpty(stSelectedObjectInstancePath) || objectGuid == Guid.Empty || preCompRefContext == null);
                }
                else
                    bVisible = false;
            }
            return bVisible;
        }
        #endregion

        #region IBatchableCommand implementation
        public string[] BatchCommand { get { return BATCH_COMMAND; } }

        /// <summary>
        /// Resolution and opening are split, so ExecuteBatchWithoutOpen can also be called on its
        /// own to get the target without opening anything.
        /// </summary>
        public void ExecuteBatch(string[] arguments)
        {
            Guid selectionObjectGuid;
            string stInstancePath;
            IIdentifierInfo identinfo;
            ISignature sign;

            if (ExecuteBatchWithoutOpen(arguments, out selectionObjectGuid, out stInstancePath, out identinfo, out sign))
                OpenEditor(selectionObjectGuid, stInstancePath, identinfo, sign);
        }

        /// <summary>
        /// Returns false when the selection cannot be resolved to an identifier, and true
        /// otherwise, even if no use case produced an instance path. No arguments are accepted, and
        /// a frame is required, because the command works on the interactive selection.
        /// </summary>
        public bool ExecuteBatchWithoutOpen(string[] arguments, out Guid selectedObjectGuid, out string stInstancePath, out IIdentifierInfo identinfo, out ISignature sign)
        {
            if (arguments == null)
                throw new ArgumentNullException("arguments");
            if (arguments.Length != 0)
                throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);
            if (APEnvironment.Engine.Frame == null)
                throw new BatchInteractiveException(BatchCommand);

            string stSelectedObjectInstancePath;
            IPreCompileContext preCompRefContext;
            IExpression6 primarySelection;
            string stLastFoundCompleteInstancePath=null;
            // This overload also reports the last complete instance path found for the selection,
            // which the final fallback use case may use.
            GetSelection(out primarySelection, out stSelectedObjectInstancePath, out selectedObjectGuid, out preCompRefContext, out stLastFoundCompleteInstancePath);
            // The outputs are set before the early returns, so a false result always comes with an
            // empty path and a null identifier and signature.
            stInstancePath = "";
            identinfo = null;
            sign = null;
            if (string.IsNullOrEmpty(stSelectedObjectInstancePath) || selectedObjectGuid == Guid.Empty || preCompRefContext == null)
            {
                return false;
            }

            // Identifier info comes from the selected expression if there is one. Otherwise the
            // first match is looked up in the precompile context by object GUID and path.
            if (primarySelection != null)
                identinfo = primarySelection.IdentifierInfo;
            if (identinfo == null)
                identinfo = preCompRefContext.GetIdentifierInfo(selectedObjectGuid, stSelectedObjectInstancePath)?.FirstOrDefault();
            if (identinfo == null)
            {
                return false;
            }

            var bUsecaseProcessed = false;
            // A null signature here is what lets the THIS/SUPER handler below take part, because
            // it only runs when sign is null.
            sign = identinfo.Signature;

            // THIS^/SUPER^
            ProcessUsecaseThisSuper(ref bUsecaseProcessed, stSelectedObjectInstancePath, selectedObjectGuid, ref sign);

            // IO-Mapping, which can be found at declaration ref context, but references a signature in application or library
            if (identinfo.Variable != null)
                ProcessUsecaseIOMappingOnline(ref bUsecaseProcessed, stSelectedObjectInstancePath, sign, ref stInstancePath);

            // instance variable/task variable/global variable
            if (identinfo.Variable != null || identinfo.Signature?.POUType == Operator.FunctionBlock)
                ProcessUsecaseInstanceMemberOnline(ref bUsecaseProcessed, stSelectedObjectInstancePath, selectedObjectGuid, ref stInstancePath);

            // complete instance path available
            ProcessUsecaseCompleteInstancePathAvilable(ref bUsecaseProcessed, stLastFoundCompleteInstancePath, ref stInstancePath);

            return true;
        }
        #endregion

        /// <summary>
        /// Does nothing when no signature was resolved, or when no object stub could be found for
        /// it.
        /// </summary>
        private void OpenEditor(Guid selectionObjectGuid, string stInstancePath, IIdentifierInfo identinfo, ISignature sign)
        {
            if (sign != null)
            {
                var proj = Helper.GetProjectByLibraryId(sign.LibraryPath);
                var moToShow = DetermineMetaObjectStubForEditorToOpen(sign, identinfo, proj);
                if (moToShow != null)
                {
                    try
                    {
                        // Begin and End of the preselected online state are paired with the same
                        // non-empty check, and End sits in finally, so the state is released even
                        // if opening the editor throws.
                        if (!string.IsNullOrEmpty(stInstancePath))
                        {
                            var onlineState = new OnlineState() { OnlineApplication = ActiveApplication, InstancePath = stInstancePath };
                            APEnvironment.OnlineUIMgr.BeginPreselectOnlineState(onlineState);
                        }
                        OpenEditor(selectionObjectGuid, identinfo, proj, moToShow);
                    }
                    finally
                    {
                        if (!string.IsNullOrEmpty(stInstancePath))
                            APEnvironment.OnlineUIMgr.EndPreselectOnlineState();
                    }
                }
            }
        }

        /// <summary>
        /// Looks in the project the signature's library path maps to, or in the primary project if
        /// there is none. It prefers the signature's own object. For a variable carrying the
        /// property attribute, or when that object does not exist, it uses the object that holds
        /// the variable's source position instead. It returns null when neither exists.
        /// </summary>
        private IMetaObjectStub DetermineMetaObjectStubForEditorToOpen(ISignature sign, IIdentifierInfo identinfo, IProject proj)
        {
            int iproject = APEnvironment.Engine.Projects.PrimaryProject.Handle;
            if (proj != null)
                iproject = proj.Handle;

            IMetaObjectStub moToShow = null;
            if (!(identinfo.Variable != null && identinfo.Variable.HasAttribute(CompileAttributes.ATTRIBUTE_PROPERTY)) &&
                APEnvironment.ObjectMgr.ExistsObject(iproject, sign.ObjectGuid))
                moToShow = APEnvironment.ObjectMgr.GetMetaObjectStub(iproject, sign.ObjectGuid);

            else if (identinfo.Variable != null && APEnvironment.ObjectMgr.ExistsObject(iproject, identinfo.Variable.SourcePosition.ObjectGuid))
                moToShow = APEnvironment.ObjectMgr.GetMetaObjectStub(iproject, identinfo.Variable.SourcePosition.ObjectGuid);
            return moToShow;
        }

        /// <summary>
        /// Rewrites the signature when the whole selected expression is THIS, THIS^, SUPER or
        /// SUPER^, compared without regard to case. The signature of the selected object is swapped
        /// for its precompile parent when it is not a configuration and its parent id is not
        /// negative. THIS then maps to that signature and SUPER to its base signature. For SUPER
        /// with a negative base id, the flag is still set but sign stays null, so OpenEditor opens
        /// nothing.
        /// </summary>
        private void ProcessUsecaseThisSuper(ref bool bUsecaseProcessed, string stExpression, Guid objectGuid, ref ISignature sign)
        {
            if (sign == null && !bUsecaseProcessed)
            {
                IPreCompileContext dummy = null;
                var signExec = APEnvironment.LanguageModelMgr.FindSignature(objectGuid, out dummy) as ISignature6;
                if (signExec != null)
                {
                    if (signExec.POUType != Operator.Configuration)
                    {
                        var iIdExecSignPreCompID = signExec.PrecompileParentId;
                        // handle executed signatures without parent
                        if (iIdExecSignPreCompID >= 0)
                            signExec = (ISignature6)APEnvironment.LanguageModelMgr.GetSignatureForPrecompileID(iIdExecSignPreCompID);
                    }
                    // THIS/THIS^
                    if (stExpression.Equals("THIS", StringComparison.InvariantCultureIgnoreCase) || stExpression.Equals("THIS^", StringComparison.InvariantCultureIgnoreCase))
                    {
                        bUsecaseProcessed = true;
                        sign = signExec;
                    }
                    // SUPER/SUPER^
                    else if (stExpression.Equals("SUPER", StringComparison.InvariantCultureIgnoreCase) || stExpression.Equals("SUPER^", StringComparison.InvariantCultureIgnoreCase))
                    {
                        bUsecaseProcessed = true;
                        var iIdBaseSignExecPrecompID = signExec.PrecompileBaseSignatureId;
                        if (iIdBaseSignExecPrecompID >= 0)
                            sign = APEnvironment.LanguageModelMgr.GetSignatureForPrecompileID(iIdBaseSignExecPrecompID);
                    }
                }
            }
        }

        /// <summary>
        /// For a selected variable while the application is online, it parses the expression
        /// without a declaring signature id (-1). It then sets the instance path to the qualified
        /// application name plus the right-most declaring signature path. It claims the use case
        /// whenever a reference context exists and parsing succeeds. Because it runs before the
        /// instance-member handler, that handler only sees variables when this one returns early.
        /// </summary>
        private void ProcessUsecaseIOMappingOnline(ref bool bUsecaseProcessed, string stExpression, ISignature declaringSign, ref string stInstancePath)
        {
            // Application is online
            if (ApplicationIsOnline() && ActiveApplication != Guid.Empty && !bUsecaseProcessed)
            {
                var compileCtx = APEnvironment.LanguageModelMgr.GetReferenceContextIfAvailable(ActiveApplication);
                if (compileCtx != null)
                {
                    // parse expression and get identifier of the right most expression operand
                    IEnumerable<IMessage> parseAndTypifyErrors;
                    var exp = APEnvironment.LanguageModelUtilities.CompileUtils.ParseAndTypifyExpression(ActiveApplication, stExpression, -1, out parseAndTypifyErrors);
                    if (exp == null)
                        return;

                    var upperDeclaringSign = RightMostDeclaringSignatureFinder.Instance.GetRightMostDeclaringSignatureInstancePath(exp, declaringSign, compileCtx);
                    stInstancePath = QualifiedApplicationName + "." + upperDeclaringSign;//  we don't want to change stExpression - needed for variable watch
                    bUsecaseProcessed = true;
                }
            }
        }

        /// <summary>
        /// Builds an online instance path for an instance member, task variable or global variable,
        /// or a function block, while the application is online. The base path comes from the
        /// active view's online state, or from the declaring signature's name when the view has no
        /// online mode. If the expression names a variable instance, the right-most declaring path
        /// is appended to it.
        /// </summary>
        private void ProcessUsecaseInstanceMemberOnline(ref bool bUsecaseProcessed, string stExpression, Guid objectGuid, ref string stInstancePath)
        {
            if (ApplicationIsOnline() && ActiveApplication != Guid.Empty && !bUsecaseProcessed)
            {
                // THIS^. and SUPER^. prefixes are dropped, so the expression can be parsed as a
                // plain path within the declaring signature's scope.
                RemoveThisAndSuperIfNeeded(ref stExpression);
                var compileCtx = APEnvironment.LanguageModelMgr.GetReferenceContextIfAvailable(ActiveApplication);
                if (compileCtx != null)
                {
                    bool isVariableInstancePath = false;
                    var declaringSign = compileCtx.GetSignature(objectGuid);
                    if (declaringSign != null)
                    {
                        // parse expression and get identifier of the right most expression operand
                        IEnumerable<IMessage> parseAndTypifyErrors;
                        var exp = APEnvironment.LanguageModelUtilities.CompileUtils.ParseAndTypifyExpression(ActiveApplication, stExpression, declaringSign.Id, out parseAndTypifyErrors);
                        var scope = APEnvironment.LanguageModelMgr.CreateScope(declaringSign, ActiveApplication);
                        // Returns without claiming the use case when the expression is not a plain
                        // access path, so the complete-instance-path fallback can still run.
                        if (!IsValidInstancePath(exp, scope))
                            return;
                        if (exp != null)
                        {
                            var upperDeclaringSign = RightMostDeclaringSignatureFinder.Instance.GetRightMostDeclaringSignatureInstancePath(exp, declaringSign, compileCtx);
                            // A shorter right-most declaring path means the expression reaches
                            // past a declaring instance into one of its members, so it is treated
                            // as a variable instance path.
                            var hasDiff = upperDeclaringSign.Length < stExpression.Length;
                            stExpression = upperDeclaringSign;
                            if (!isVariableInstancePath)
                                isVariableInstancePath = hasDiff;

                            if (!isVariableInstancePath)
                            {
                                // When the path is not shorter, it still counts as an instance
                                // path if the expression's user-defined type is declared by a
                                // function block or program signature.
                                isVariableInstancePath = exp.Type != null && exp.Type is IUserdefType;
                                if (isVariableInstancePath)
                                {
                                    var type = (IUserdefType)exp.Type;
                                    var expDeclSign = compileCtx.GetSignatureById(type.SignatureId);
                                    if (expDeclSign != null)
                                        isVariableInstancePath = Operator.FunctionBlock == expDeclSign.POUType || Operator.Program == expDeclSign.POUType;
                                }
                            }
                        }

                        // find online instance path
                        var appName = QualifiedApplicationName;
                        var onlineModeView = APEnvironment.Engine.Frame.ActiveView as IHasOnlineMode;
                        if (onlineModeView == null)
                            // means: the active view is not implemeting IHasOnlineMode --> take namespace path as instance path
                            stInstancePath = appName + "." + declaringSign.OrgName;     // best guess to find same declaring sign in online mode
                        else
                        {
                            stInstancePath = onlineModeView.OnlineState.InstancePath;
                            // The application-name prefix and the separator are cut off before
                            // parsing. For example, with appName "App" and an online path
                            // "App.PLC_PRG.fb", Substring(4) gives "PLC_PRG.fb". The Length check
                            // keeps the Substring start within range.
                            if (stInstancePath != null && stInstancePath.StartsWith(appName) && stInstancePath.Length > appName.Length)
                            {
                                var stIPathWithoutApplicationName = stInstancePath.Substring(appName.Length + 1);

                                // parse online path and get identifier for right most expression operand
                                IEnumerable<IMessage> parseAndTypifyErrorsOnlinePath;
                                var expOnlinePath = APEnvironment.LanguageModelUtilities.CompileUtils.ParseAndTypifyExpression(ActiveApplication, stIPathWithoutApplicationName, -1, out parseAndTypifyErrorsOnlinePath);

                                // When the online path cannot be parsed, the raw online state path
                                // is kept as it is.
                                if (expOnlinePath != null)
                                    stInstancePath = appName + "." + RightMostDeclaringSignatureFinder.Instance.GetRightMostDeclaringSignatureInstancePath(expOnlinePath, declaringSign, compileCtx, true);
                                
                            }
                        }

                        // The member path is appended only for variable instance paths. Otherwise
                        // the instance path stops at the declaring instance.
                        if (isVariableInstancePath)
                            stInstancePath = stInstancePath + "." + stExpression;
                        
                        // The use case is claimed whenever a declaring signature was found, even
                        // if no online path was built.
                        bUsecaseProcessed = true;
                    }
                }
            }
        }

        /// <summary>
        /// Last fallback: it is used only when no earlier handler claimed the selection and none of
        /// them set an instance path.
        /// </summary>
        private void ProcessUsecaseCompleteInstancePathAvilable(ref bool bUsecaseProcessed, string stLastFoundCompleteInstancePath, ref string stInstancePath)
        {
            if (!bUsecaseProcessed && !string.IsNullOrEmpty(stLastFoundCompleteInstancePath) && string.IsNullOrEmpty(stInstancePath))
            {
                stInstancePath = stLastFoundCompleteInstancePath;
                bUsecaseProcessed = true;
            }
        }

        /// <summary>
        /// Accepts only access paths built from component accesses, index accesses, base or THIS
        /// expressions, and variables. Every index must evaluate in scope to an integer literal, so
        /// "a.b[2]" is accepted while an index that is not a constant is rejected. A null or any
        /// other expression gives false.
        /// </summary>
        private bool IsValidInstancePath(IExpression exp, IScope scope)
        {
            if (exp is ICompoAccessExpression compAccExp)
                return IsValidInstancePath(compAccExp.Left, scope) && IsValidInstancePath(compAccExp.Right, scope);
            else if (exp is IIndexAccessExpression idxAccExp)
            {
                if (!IsValidInstancePath(idxAccExp.Var, scope))
                    return false;
                
                foreach (var acces in idxAccExp.Accesses)
                {
                    var literalValue = acces.Literal(scope);
                    if (!( literalValue != null && literalValue.GetInt(out var _)))
                        return false;
                }
                return true;
            }
            else if (exp is IBaseExpression || exp is IThisExpression)
                return true;
            else if (exp is IVariableExpression)
                return true;
            return false;
        }

        /// <summary>
        /// Every occurrence is removed, not just a leading one, and the match is case-sensitive, so
        /// lowercase "this^." is left in place.
        /// </summary>
        private void RemoveThisAndSuperIfNeeded(ref string stExpression)
        {
            // remove THIS^ and SUPER^
            if (stExpression.Contains("THIS^."))
                stExpression = stExpression.Replace("THIS^.", string.Empty);
            if (stExpression.Contains("SUPER^."))
                stExpression = stExpression.Replace("SUPER^.", string.Empty);
        }

        /// <summary>
        /// Reuses the active view only when the object to show is the selected object itself.
        /// Otherwise it opens an editor for the object. When an editor is available, the variable's
        /// name is selected at its declared source position, with the selection as long as the
        /// name.
        /// </summary>
        private void OpenEditor(Guid objectGuid, IIdentifierInfo identinfo, IProject proj, IMetaObjectStub moToShow)
        {
            IEditorView ev = null;
            if (moToShow.ObjectGuid == objectGuid)
                ev = APEnvironment.Engine.Frame.ActiveView as IEditorView;

            if (ev == null)
                ev = APEnvironment.Engine.Frame.OpenEditorView(moToShow, Guid.Empty, null);

            if (ev != null)
            {
                if (identinfo.Variable != null)
                {
                    var srcPos = identinfo.Variable.SourcePosition;
                    ev.Select(srcPos.PositionCombination, identinfo.Variable.OrgName.Length);
                }
            }
            else if (proj != null && proj.HasAttribute(ProjectAttributes.CompiledLibrary))
            {
                var primaryProjectHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;
                Guid libmanGuid = Guid.Empty;
                // When the selected object also exists in the primary project, the library manager
                // is searched first with false. A search with true is the fallback for both cases.
                var isProjectLibrary = APEnvironment.ObjectMgr.ExistsObject(primaryProjectHandle, objectGuid);
                if (isProjectLibrary)
                    libmanGuid = LibManHelper.FindLibMan(proj, false);

                if (libmanGuid == Guid.Empty)
                    libmanGuid = LibManHelper.FindLibMan(proj, true);
                if (libmanGuid != Guid.Empty)
                {
                    var mo = APEnvironment.ObjectMgr.GetMetaObjectStub(primaryProjectHandle, libmanGuid);
                    if (mo != null)
                    {
                        var libManEditor = APEnvironment.Engine.Frame.OpenEditorView(mo, Guid.Empty, null) as ILibManEditor;
                        // ILibManEditor3 can also select the variable by name. ILibManEditor2 only
                        // selects the object.
                        if (libManEditor is ILibManEditor3 && identinfo.Variable != null)
                        {
                            ((ILibManEditor3)libManEditor).SelectObject(moToShow.ProjectHandle, moToShow.ObjectGuid, identinfo.Variable.OrgName);
                        }
                        else if (libManEditor is ILibManEditor2)
                        {
                            ((ILibManEditor2)libManEditor).SelectObject(moToShow.ProjectHandle, moToShow.ObjectGuid);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Changes to the temporary variable of an online variable reference need no handling for
        /// this command.
        /// </summary>
        protected override void OnOnlineVarRefTempVarChanged(IOnlineVarRef onlineVarRef)
        {
        }

        /// <summary>
        /// Always reports the current selection as not valid.
        /// </summary>
        protected override bool CurrentSelectionIsValid()
        {
            return false;
        }
    }
}
