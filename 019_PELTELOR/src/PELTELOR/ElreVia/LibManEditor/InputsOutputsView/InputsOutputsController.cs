/*
 * Fills an inputs/outputs view for a signature through the model listener: a hint when an object
 * has no signature, otherwise a table of variables grouped into inputs, in/outs and outputs, plus
 * a caption. The caption lists the signature's name and then, as links, the distinct variable
 * types that the language model resolves to signatures. A click on a link asks the Navigator, if
 * one is set, to go to that signature. Initialize can focus one variable by name and hands back
 * the control that got the focus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.LibManEditor.InputsOutputsView
{
    /// <summary>
    /// Shows the inputs, in/outs and outputs of a signature (hidden variables left out; a hint for an
    /// object without one, nothing without an object) with the
    /// signature as caption; the types of its variables that are signatures are links of the caption,
    /// and a click navigates to that signature through the navigator.
    /// </summary>
    internal class InputsOutputsController : IInputsOutputsViewListener
    {
        /// <summary>
        /// Every result of Initialize goes to this listener: hint, visibility, caption, table and
        /// focus.
        /// </summary>
        private readonly IInputsOutputsModelListener _modelListener;

        internal InputsOutputsController(IInputsOutputsModelListener modelListener)
        {
            _modelListener = modelListener;
        }

        /// <summary>
        /// Settable from outside and read only by Caption; while it is null, clicks on links do
        /// nothing.
        /// </summary>
        public INavigator Navigator { private get; set; }

        public void Initialize(SignatureOrPropertyInfo signOrPropInfo, string variableToSelect, Guid appGuid, out Control variableControlToFocus)
        {
            // Stays null unless a variable to select is found in the table.
            variableControlToFocus = null;
            ISignature signature = signOrPropInfo?.Signature;
            // The hint is shown only when an object is given but has no signature; with no object
            // at all the view is cleared with no hint.
            _modelListener.SetVisible(EEditorPosition.Hint, signOrPropInfo != null && signature == null);
            if (signature == null)
            {
                _modelListener.SetHint(Strings.HintNoSignature);
                _modelListener.SetCaption(null);
                _modelListener.SetTableModel(null);
                return;
            }
            // GetAllVariables uses neither the precompile set nor the application guid, so null is
            // passed; the lists it returns are separate lists.
            Common.GetAllVariables(null, signature, appGuid, out IList<VariableInfo> inputs, out IList<VariableInfo> inOuts, out IList<VariableInfo> outputs, out IList<VariableInfo> all);
            foreach (IList<VariableInfo> list in new[] { inputs, inOuts, outputs })
                GraphicalViewHelper.RemoveHiddenVariables(list, signature);
            var model = new InputsOutputsTreeTableModel(inputs, inOuts, outputs);
            _modelListener.SetTableModel(model);
            // The caption looks at the variables left after hidden ones are taken out, in the
            // order inputs, in/outs, outputs.
            _modelListener.SetCaption(new Caption(this, signature, inputs.Concat(inOuts).Concat(outputs)));
            // The lookup ignores case; a name not in the table leaves nothing focused.
            InputsOutputsTreeTableNode node = variableToSelect != null ? model.FindNode(variableToSelect) : null;
            if (node != null)
                variableControlToFocus = _modelListener.FocusNode(node);
        }

        /// <summary>
        /// The signature's name, then the types of its variables that the language model knows as
        /// signatures, each a link.
        /// </summary>
        private class Caption : ILinkLabelControlContentProvider
        {
            private readonly InputsOutputsController _controller;
            /// <summary>
            /// Kept in step with _links: the link at index i opens the target at index i.
            /// </summary>
            private readonly List<ISignature> _targets = new List<ISignature>();
            private readonly List<LinkArea> _links = new List<LinkArea>();

            internal Caption(InputsOutputsController controller, ISignature signature, IEnumerable<VariableInfo> variables)
            {
                _controller = controller;
                Text = signature.OrgName;
                // Finds the signature's precompile context; with no context there is no scope, and
                // the caption is just the name without links.
                APEnvironment.LanguageModelMgr.FindSignature(signature.ObjectGuid, out IPreCompileContext pcc);
                IPrecompileScope scope = pcc?.CreatePrecompileScope(signature.ObjectGuid);
                foreach (VariableInfo variable in variables)
                {
                    // Prefers a user-defined type's name expression and falls back to the type's
                    // text.
                    string stType = (variable.DisplayType as IUserdefType2)?.NameExpression ?? variable.DisplayType?.ToString();
                    // The type name is upper-cased before the global lookup.
                    ISignature target = stType != null ? scope?.FindSignatureGlobal(stType.ToUpperInvariant()) : null;
                    // Each signature is linked once, even if several variables use it as their
                    // type.
                    if (target == null || _targets.Any(t => t.ObjectGuid == target.ObjectGuid))
                        continue;
                    // The first link follows four spaces and the types label; later links follow
                    // ", ".
                    Text += (_targets.Count == 0 ? "    " + Strings.CaptionTypes + " " : ", ");
                    // The link starts at the current text length, before the name is appended, so
                    // it covers the name exactly: with 20 characters so far and a 5-character
                    // name, the link is (20, 5).
                    _links.Add(new LinkArea(Text.Length, target.OrgName.Length));
                    _targets.Add(target);
                    Text += target.OrgName;
                }
            }

            public string Text { get; }

            public LinkArea[] Links => _links.ToArray();

            public void LinkClicked(int nLinkIndex)
            {
                _controller.Navigator?.NavigateTo(new NavigatorSignature(_targets[nLinkIndex]));
            }
        }
    }
}
