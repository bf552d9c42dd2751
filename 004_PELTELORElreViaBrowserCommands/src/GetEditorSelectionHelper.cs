/*
 * Works out what the user currently has selected for browser commands and returns it as expression
 * text, parsed expression, object GUID, precompile context and, when online, an instance path.
 * GetCurrentSelection_Unsafe tries four sources in a fixed order, and the first non-null Selection
 * wins: the active view as an IBrowserCommandsTarget, the active navigator control's first
 * selected node, the first focused UI element, and finally the editor's selected source range. The
 * public entry points wrap that chain so that any exception yields null or empty outputs.
 * GetSelectionFromSelectionString does a similar lookup from a serialized selection instead of the
 * live UI, and OnlineInstancePreselectionHelper builds the instance paths.
 */
namespace PELTELOR.ElreVia.BrowserCommands
{
    using PELTELOR.ElreVia.Core.Components;
    using PELTELOR.ElreVia.Core.LanguageModel;
    using PELTELOR.ElreVia.Core.Objects;
    using PELTELOR.ElreVia.Core.Views;
    using PELTELOR.ElreVia.NavigatorControl;
    using PELTELOR.ElreVia.OnlineUI;
    using PELTELOR.ElreVia.Utilities;
    using System;
    using System.Diagnostics;

    /// <summary>
    /// The two GetCurrentSelection overloads only forward to GetCurrentSelectionWithInstancePath
    /// and discard the outputs they don't expose.
    /// </summary>
    [TypeGuid("{301CBE34-6A17-4DE8-B9A3-3E03E8C4CB9C}")]
    class GetEditorSelectionHelper : IBrowserCommandHelper4
    {
        /// <summary>
        /// Immutable result of one selection lookup; the four-argument constructor leaves
        /// FullInstancePath null, which callers receive as a null instance path.
        /// </summary>
        private class Selection
        {
            public Selection(IExpression6 expFound, string expression, Guid objectGuid, IPreCompileContext pcc)
            {
                this.ExpFound = expFound;
                this.Expression = expression;
                this.ObjectGuid = objectGuid;
                this.Pcc = pcc;
            }

            public Selection(IExpression6 expFound, string expression, Guid objectGuid, IPreCompileContext pcc, string fullInstancePath)
            {
                this.ExpFound = expFound;
                this.Expression = expression;
                this.ObjectGuid = objectGuid;
                this.Pcc = pcc;
                this.FullInstancePath = fullInstancePath;
            }

            public IExpression6 ExpFound { get; }
            public string Expression { get; }
            public Guid ObjectGuid { get; }
            public IPreCompileContext Pcc { get; }
            public string FullInstancePath { get; }
        }

        /// <summary>
        /// Parses a string of the form handle;guid;position;length, ignoring any extra fields,
        /// finds the expression at that source range and returns its text. Outputs are preset to
        /// null, -1 and Guid.Empty, and any parse or lookup exception is swallowed. Outputs
        /// assigned before a failure keep their values: a bad position field leaves the parsed
        /// handle and GUID with a null expression.
        /// </summary>
        public void GetSelectionFromSelectionString(string selectionString, out string expression, out int projectHandle, out Guid objectGuid, out IPreCompileContext pcc)
        {
            expression = null;
            projectHandle = -1;
            objectGuid = Guid.Empty;
            pcc = null;

            if (!String.IsNullOrWhiteSpace(selectionString))
            {
                try
                {
                    string[] splitted = selectionString.Split(';');

                    projectHandle = int.Parse(splitted[0]);
                    objectGuid = new Guid(splitted[1]);

                    // The position packs a position id and a short offset, which PositionHelper
                    // splits and recombines.
                    long pos = long.Parse(splitted[2]);
                    int length = int.Parse(splitted[3]);

                    // handle backward selection
                    if (length < 0)
                    {
                        // A negative length means the selection was made right to left, so the
                        // start is moved back by the length: offset 10 with length -3 becomes
                        // offset 7 with length 3, and the position id is kept.
                        length = -length;

                        long lpos;
                        short sPos;
                        PositionHelper.SplitPosition(pos, out lpos, out sPos);

                        sPos = (short)(sPos - length);

                        pos = PositionHelper.CombinePosition(lpos, sPos);
                    }

                    long posId;
                    short posOffset;
                    PositionHelper.SplitPosition(pos, out posId, out posOffset);

                    var srcPos = new SourcePosition(projectHandle, objectGuid, posId, posOffset, (short)length);

                    IExprement exp = APEnvironment.LanguageModelMgr.FindExpressionAtSourcePosition(srcPos, WhatToFind.DefaultSetting, out pcc);
                    if (exp != null)
                    {
                        expression = exp.ToString();
                    }
                    else
                    {
                        // Fallback when no expression is found at the range: the selected
                        // characters themselves are read from the object, so expression can be any
                        // source text, and pcc keeps whatever the lookup returned.
                        var metaObject = APEnvironment.ObjectMgr.GetObjectToRead(projectHandle, objectGuid);
                        Debug.Assert(metaObject != null);
                        IObject obj = metaObject.Object;
                        Debug.Assert(obj != null);

                        expression = obj.GetContentString(ref pos, ref length, true);
                    }
                }
                catch
                {
                    // nothing
                }
            }
        }

        /// <summary>
        /// Runs the source chain and copies the Selection into the outputs. When the chain throws
        /// or finds nothing, every output is reset to null or Guid.Empty, so callers check for null
        /// instead of catching.
        /// </summary>
        public void GetCurrentSelectionWithInstancePath(WhatToFind expressionTypeToFind, out IExpression6 expFound, out string stExpression, out Guid objectGuid, out IPreCompileContext pcc, out string fullInstancePath)
        {
            Selection selection;

            try
            {
                selection = GetCurrentSelection_Unsafe(expressionTypeToFind);
            }
            catch
            {
                selection = null;
            }

            if (selection != null)
            {
                expFound = selection.ExpFound;
                stExpression = selection.Expression;
                objectGuid = selection.ObjectGuid;
                pcc = selection.Pcc;
                fullInstancePath = selection.FullInstancePath;
            }
            else
            {
                expFound = null;
                stExpression = null;
                objectGuid = Guid.Empty;
                pcc = null;
                fullInstancePath = null;
            }
        }

        public void GetCurrentSelection(WhatToFind expressionTypeToFind, out string stExpression, out Guid objectGuid, out IPreCompileContext pcc)
        {
            IExpression6 expFound;
            this.GetCurrentSelection(expressionTypeToFind, out expFound, out stExpression, out objectGuid, out pcc);
        }

        public void GetCurrentSelection(WhatToFind expressionTypeToFind, out IExpression6 expFound, out string stExpression, out Guid objectGuid, out IPreCompileContext pcc)
        {
            string fullInstancePath;
            this.GetCurrentSelectionWithInstancePath(expressionTypeToFind, out expFound, out stExpression, out objectGuid, out pcc, out fullInstancePath);
        }

        /// <summary>
        /// Lets exceptions escape; its only caller wraps it in a try. A view or focused element
        /// that supplies its own selection takes precedence over the editor text, and
        /// expressionTypeToFind is used only by the last, editor-based step.
        /// </summary>
        private Selection GetCurrentSelection_Unsafe(WhatToFind expressionTypeToFind)
        {
            Selection selection;

            selection = TryGetCurrentSelection_BrowserCommandTarget_ActiveView();
            if (selection != null)
                return selection;

            selection = TryGetCurrentSelection_ActiveNavControlNode();
            if (selection != null)
                return selection;

            var editorView = Helper.GetActiveEditorView();
            // The editor view is passed only as its online-mode facet, which may be null; the
            // focused element is still queried then, just without an instance path.
            selection = TryGetCurrentSelection_BrowseCommandTarget_UiElement(editorView as IHasOnlineMode);
            if (selection != null)
                return selection;

            if (editorView == null)
                return null;

            return GetCurrentSelection_FromObject(editorView, expressionTypeToFind);
        }

        private Selection TryGetCurrentSelection_BrowserCommandTarget_ActiveView()
        {
            // When Frame is null the null-conditional yields null and this source is skipped.
            // Selections from here carry no parsed expression and no instance path.
            var browserCommandsTarget = APEnvironment.Engine.Frame?.ActiveView as IBrowserCommandsTarget;
            if (browserCommandsTarget != null &&
                browserCommandsTarget.GetSelectionForBrowserCommands(out var expression, out var objectGuid, out var pcc))
            {
                return new Selection(null, expression, objectGuid, pcc);
            }

            return null;
        }

        private Selection TryGetCurrentSelection_ActiveNavControlNode()
        {
            var navigatorControl = APEnvironment.Engine.Frame?.ActiveView as INavigatorControl;
            if (navigatorControl != null)
            {
                var svNodes = navigatorControl.SelectedSVNodes;
                // Only the first selected node counts, and a node with an empty GUID is skipped.
                // The selection becomes the original name of the node's signature; when no
                // ISignature6 is found, the next source is tried.
                if (svNodes != null && svNodes.Length > 0 && svNodes[0].ObjectGuid != Guid.Empty)
                {
                    var objectGuid = svNodes[0].ObjectGuid;
                    if (APEnvironment.LanguageModelMgr.FindSignature(svNodes[0].ObjectGuid, out var pcc) is ISignature6 sig)
                    {
                        return new Selection(null, sig.OrgName, objectGuid, pcc);
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Reads the editor's selected range, looks up the expression of the requested kind there,
        /// falls back to the selected text via FindExpression, and then may add an online instance
        /// path. Returns null when the editor has no readable object.
        /// </summary>
        private Selection GetCurrentSelection_FromObject(IEditorView editorView, WhatToFind expressionTypeToFind)
        {
            long nPosition, positionid;
            short sPositionOffset;
            int nLength;
            GetSelectedSourceRange(editorView, out nPosition, out positionid, out sPositionOffset, out nLength);

            IMetaObject metaObj = editorView.Editor.GetObjectToRead();
            if (metaObj == null)
                return null;

            IObject obj = metaObj.Object;
            if (obj == null)
                return null;

            Guid objectGuid = metaObj.ObjectGuid;

            ISourcePosition sourcepos = new SourcePosition(metaObj.ProjectHandle, objectGuid, positionid, sPositionOffset, (short)nLength);
            IPreCompileContext pcc;

            var expFound = APEnvironment.LanguageModelMgr.FindExpressionAtSourcePosition(sourcepos, expressionTypeToFind, out pcc) as IExpression6;

            string stExpression;
            if (expFound == null)
            {
                stExpression = FindExpression(nPosition, nLength, obj, objectGuid, sourcepos, ref pcc, ref expFound);
            }
            else
            {
                stExpression = expFound.ToString();
            }

            var current = new Selection(expFound, stExpression, objectGuid, pcc);

            return TryGetInstancePath(sourcepos, current, expressionTypeToFind, editorView);
        }

        /// <summary>
        /// Reads the selected text. If it is non-empty, a missing precompile context is filled
        /// first from the object's signature and then from the application containing the object,
        /// and the text is parsed into expFound. An empty selection leaves pcc and expFound
        /// untouched.
        /// </summary>
        private static string FindExpression(long nPosition, int nLength, IObject obj, Guid objectGuid, ISourcePosition sourcepos, ref IPreCompileContext pcc, ref IExpression6 expFound)
        {
            string stExpression = obj.GetContentString(ref nPosition, ref nLength, true);
            if (!String.IsNullOrEmpty(stExpression))
            {
                // if pcc is null, there was no signature for the object
                // -> maybe an attempt of calling actions or methods of app / lib with a selection handler like DoUserCommand
                if (pcc == null)
                {
                    APEnvironment.LanguageModelMgr.FindSignature(objectGuid, out pcc);
                }
                if (pcc == null)
                {
                    // last try: maybe we work on a DUT or some other obj which is in no signature, try to find precompile context anyway:
                    Guid app = Helper.FindApplicationForObject(sourcepos.ProjectHandle, objectGuid);
                    if (app != Guid.Empty)
                        pcc = APEnvironment.LanguageModelMgr.GetPrecompileContext(app);
                }

                // The parse result replaces expFound even when it is not an IExpression6, in which
                // case expFound becomes null.
                expFound = ((APEnvironment.LanguageModelMgr.CreateLanguageModelBuilder() as ILanguageModelBuilder11)
                            .ParseExpression(stExpression)) as IExpression6;
            }

            return stExpression;
        }

        /// <summary>
        /// Adds an instance path only when the request is for PreferredExpression, an expression
        /// and context were found, and the editor is online with a non-empty instance path.
        /// Otherwise, or when the helper yields an empty path, the same Selection is returned
        /// unchanged.
        /// </summary>
        private Selection TryGetInstancePath(ISourcePosition sourcePosition, Selection current, WhatToFind expressionTypeToFind, IEditorView editorView)
        {
            if (current.Pcc != null && current.ExpFound != null && expressionTypeToFind == WhatToFind.PreferredExpression)
            {
                var uiElementOnLiveMode = editorView as IHasOnlineMode;
                if (uiElementOnLiveMode != null && !string.IsNullOrEmpty(uiElementOnLiveMode.OnlineState.InstancePath))
                {
                    OnlineInstancePreselectionHelper.GetOnlinePreselection(sourcePosition, current.ExpFound, current.Pcc, uiElementOnLiveMode.OnlineState,
                        out string stPreselectedType, out string instancePath);
                    if (!string.IsNullOrEmpty(instancePath))
                    {
                        return new Selection(current.ExpFound, current.Expression, current.ObjectGuid, current.Pcc, instancePath);
                    }
                }
            }

            return current;
        }

        /// <summary>
        /// Returns null when no builder is available, when parsing produces an IErrorExpression, or
        /// when the result is not an IExpression6.
        /// </summary>
        private IExpression6 ParseExpression(string expressionText)
        {
            var langModelBuilder = (ILanguageModelBuilder11)APEnvironment.LanguageModelMgr.CreateLanguageModelBuilder();
            IExpression6 expFound = null;
            if (langModelBuilder != null)
            {
                var expr = langModelBuilder.ParseExpression(expressionText) as IExpression;
                if (!(expr is IErrorExpression))
                {
                    expFound = expr as IExpression6;
                }
            }
            return expFound;
        }


        /// <summary>
        /// The richer IBrowserCommandsTarget2 form is used only when online mode is available and
        /// the element reports a real instance path. Otherwise the plain form is used, and the
        /// instance path is built by appending the expression to the online instance path.
        /// </summary>
        private Selection TryGetCurrentSelection_BrowseCommandTarget_UiElement(IHasOnlineMode onlineMode)
        {
            var browserCommandsTarget = UIHelper.GetFirstFocusedUiElement<IBrowserCommandsTarget>();
            if (browserCommandsTarget == null)
                return null;

            var browserCommandsTargetExt = browserCommandsTarget as IBrowserCommandsTarget2;
            if (browserCommandsTargetExt != null &&
                onlineMode != null &&
                browserCommandsTargetExt.GetSelectionForBrowserCommands(onlineMode.OnlineState.OnlineApplication, out var selection) &&
                EInstancePathDescription.InstancePath == selection.InstancePathDescription)
            {
                return new Selection(ParseExpression(selection.Expression), selection.Expression, selection.ObjectGuid, selection.PreCompileContext, selection.InstancePath);
            }

            if (!browserCommandsTarget.GetSelectionForBrowserCommands(out var stExpression, out var objectGuid, out var pcc))
                return null;

            var expFound = ParseExpression(stExpression);

            // InstancePath
            string instancePath = null;
            if (onlineMode != null)
            {
                // Avoids a doubled dot: with online path "A.B", both the expression "x" and the
                // expression ".x" give "A.B.x".
                string dot = stExpression.StartsWith(".") ? string.Empty : ".";
                instancePath = onlineMode.OnlineState.InstancePath + dot + stExpression;
            }

            return new Selection(expFound, stExpression, objectGuid, pcc, instancePath);
        }

        /// <summary>
        /// Returns the selection start both as the packed position and split into id and offset,
        /// with the length made non-negative the same way as in GetSelectionFromSelectionString.
        /// </summary>
        private void GetSelectedSourceRange(IEditorView editorView, out long nPosition, out long lPositionId, out short sPositionOffset, out int nLength)
        {
            editorView.GetSelection(out nPosition, out nLength);

            // handle backward selection
            if (nLength < 0)
            {
                nLength = -nLength;

                PositionHelper.SplitPosition(nPosition, out lPositionId, out sPositionOffset);

                sPositionOffset = (short)(sPositionOffset - nLength);

                nPosition = PositionHelper.CombinePosition(lPositionId, sPositionOffset);
            }

            // Split again after normalizing, so the id and offset describe the start of the range.
            PositionHelper.SplitPosition(nPosition, out lPositionId, out sPositionOffset);
        }

        /// <summary>
        /// Both lookups run the full preselection helper and keep one of its outputs; they return
        /// an empty string when the online state has no instance path or nothing is found.
        /// </summary>
        public string GetSelectedInstancePath(ISourcePosition sourcePosition, OnlineState onlineState)
        {
            OnlineInstancePreselectionHelper.GetOnlinePreselection(sourcePosition, onlineState, out _, out string instancePath);
            return instancePath;
        }

        public string GetSelectedType(ISourcePosition sourcePosition, OnlineState onlineState)
        {
            OnlineInstancePreselectionHelper.GetOnlinePreselection(sourcePosition, onlineState, out string stPreselectedType, out string instancePath);
            return stPreselectedType;
        }
    }
}
