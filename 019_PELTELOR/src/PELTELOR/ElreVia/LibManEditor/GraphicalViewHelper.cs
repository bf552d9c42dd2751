/*
 * Shared drawing helpers for the graphical signature preview. They provide fixed text formats and
 * colours, a test that marks a variable as safety-typed by scanning its displayed type, and
 * helpers that pick the block fill, draw pin lines, build the name and initial-value text, and
 * filter out hidden variables. GraphicalViewPainter calls RemoveHiddenVariables before layout,
 * GetFillColor for the box background, GetVariableName when measuring and drawing inputs, and
 * DrawPin for every pin. The three StringFormat instances are built once in the static constructor
 * and shared by all callers.
 */
using PELTELOR.ElreVia.Core.LanguageModel;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.POUImage;
using PELTELOR.ElreVia.DeviceObject;

namespace PELTELOR.ElreVia.LibManEditor
{
    internal static class GraphicalViewHelper
    {
        /// <summary>
        /// Because of NoWrap and NoClip, a long label stays on one line and may run past the box
        /// instead of being cut.
        /// </summary>
        internal static readonly StringFormat SF_LEFT;
        internal static readonly StringFormat SF_CENTER;
        internal static readonly StringFormat SF_RIGHT;

        internal static readonly Color COLOR_STANDARDFILL = Color.FromArgb(226, 234, 247);
        internal static readonly Color COLOR_SAFETYFILL = Color.FromArgb(255, 255, 185);
        /// <summary>
        /// Centre line of a safety pin; DrawPin adds gold lines one pixel above and below it,
        /// giving a three-pixel band.
        /// </summary>
        internal static readonly Color COLOR_SAFETYLINE = Color.FromArgb(250, 250, 5);

        /// <summary>
        /// The three formats differ only in Alignment (Near, Center, Far); HotkeyPrefix None keeps
        /// an '&amp;' in a name from being treated as a mnemonic.
        /// </summary>
        static GraphicalViewHelper()
        {
            SF_LEFT = new StringFormat(StringFormat.GenericDefault);
            SF_LEFT.Alignment = StringAlignment.Near;
            SF_LEFT.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
            SF_LEFT.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
            SF_LEFT.LineAlignment = StringAlignment.Near;
            SF_LEFT.Trimming = StringTrimming.None;

            SF_CENTER = new StringFormat(StringFormat.GenericDefault);
            SF_CENTER.Alignment = StringAlignment.Center;
            SF_CENTER.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
            SF_CENTER.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
            SF_CENTER.LineAlignment = StringAlignment.Near;
            SF_CENTER.Trimming = StringTrimming.None;

            SF_RIGHT = new StringFormat(StringFormat.GenericDefault);
            SF_RIGHT.Alignment = StringAlignment.Far;
            SF_RIGHT.FormatFlags = StringFormatFlags.NoWrap | StringFormatFlags.NoClip;
            SF_RIGHT.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
            SF_RIGHT.LineAlignment = StringAlignment.Near;
            SF_RIGHT.Trimming = StringTrimming.None;
        }

        /// <summary>
        /// Scans the displayed type text and looks at the first token only. The variable is
        /// safety-typed if that token is an identifier whose operator lies in the range SFBool to
        /// SFLWordIEC61784, or is SFBitsToDWORD or SFBitsToLWORD. The range test depends on the
        /// declared order of the Operator values.
        /// </summary>
        internal static bool IsSafetyVariable(VariableInfo variableInfo)
        {
            string stType = variableInfo.DisplayType.ToString();

            IScanner scanner = APEnvironment.LanguageModelMgr.CreateScanner(stType, false, false, false, false);
            IToken tok;
            if (scanner.Match(TokenType.Identifier, false, out tok) > 0)
            {
                Operator id = scanner.GetOperator(tok);
                if (id >= Operator.SFBool && id <= Operator.SFLWordIEC61784
                    || id == Operator.SFBitsToDWORD
                    || id == Operator.SFBitsToLWORD)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Liste der Variablen analysieren (Standard, sicher, nicht sicher) und Farbe für den "Hintergrund" des SFB-Blocks zurückgeben
        /// </summary>
        internal static Color GetFillColor(IEnumerable<VariableInfo> variableInfos)
        {
            // Returns on the first safety-typed input, in-out or output, so one such pin turns the
            // whole block yellow. Variables with none of these flags are ignored, and an empty
            // list gives the standard fill.
            foreach (VariableInfo v in variableInfos)
            {
                if (v.Variable.GetFlag(VarFlag.Input) || v.Variable.GetFlag(VarFlag.InOut) || v.Variable.GetFlag(VarFlag.Output))
                {
                    if (IsSafetyVariable(v))
                    {
                        return COLOR_SAFETYFILL;
                    }
                }
            }
            return COLOR_STANDARDFILL;
        }

        internal static void DrawPin(Graphics g, int x1, int x2, int y, VariableInfo variableInfo)
        {
            // A safety pin is drawn as a yellow line between two gold lines at y-1 and y+1; any
            // other pin is a single black line.
            if (IsSafetyVariable(variableInfo))
            {
                using (Pen p = new Pen(COLOR_SAFETYLINE))
                {
                    g.DrawLine(p, x1, y, x2, y);
                }
                g.DrawLine(Pens.Gold, x1, y - 1, x2, y - 1);
                g.DrawLine(Pens.Gold, x1, y + 1, x2, y + 1);
            }
            else
            {
                g.DrawLine(Pens.Black, x1, y, x2, y);
            }
        }

        /// <summary>
        /// Drawing helper - get variable name from VariableInfo and calculate initial value if required
        /// </summary>
        /// <param name="variableInfo">VariableInfo object</param>
        /// <param name="stVariableName">out: name of variable</param>
        /// <param name="stInitialValue">out: initial value to be displayed (or empty string)</param>
        internal static void GetVariableName(VariableInfo variableInfo, out string stVariableName, out string stInitialValue)
        {
            stVariableName = variableInfo.Variable.OrgName;
            stInitialValue = string.Empty;
            if (variableInfo.Variable.GetFlag(VarFlag.Input)
                && variableInfo.ExpInitialValue != null
                && APEnvironment.CompilerVersionMgr.CompilerVersionGreaterEq(3, 5, 16, 0))
            {
                stVariableName = "[" + stVariableName;
                stInitialValue = string.Format(" := {0}]", variableInfo.ExpInitialValue.ToString());
            }
        }

        /// <summary>
        /// Variablen mit Hidden-Property aus der Liste rausnehmen
        /// </summary>
        internal static void RemoveHiddenVariables(IList<VariableInfo> list, ISignature signature)
        {
            // Walks from the end so that RemoveAt only shifts entries already visited. Every
            // hiding attribute except Level is checked.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (VisibilityUtil.IsHiddenVariable(signature, list[i].Variable, GUIHidingFlags.AllAttributes & ~GUIHidingFlags.Level))
                {
                    list.RemoveAt(i);
                }
            }
        }
    }
}
