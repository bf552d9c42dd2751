/*
 * Paints a preview of a function block signature into a control. If the object supplies its own
 * preview provider, painting is handed to it entirely. Otherwise the painter collects the
 * signature's variables, orders them, drops hidden ones, and measures every label to size the box.
 * It then draws a drop shadow, the filled box, the bold title, input and in-out pins on the left,
 * output pins on the right, and the object's image in the middle if one exists. Layout is
 * recomputed on every Paint call; only the constructor arguments and the provider are kept.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PELTELOR.ElreVia.Core.LanguageModel;
using System.Drawing;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.POUImage;

namespace PELTELOR.ElreVia.LibManEditor
{
    internal class GraphicalViewPainter
    {
        private static readonly Guid GUID_POUIMAGEPROPERTY = new Guid("{BB741845-1EC5-4be9-BB0D-2CF7058AF574}");

        private readonly ISignature _signature;
        private readonly int _nProjectHandle;
        private readonly Guid _objectGuid;
        private readonly Guid _appGuid;
        /// <summary>
        /// Set only when the object read in the constructor implements IGraphicalPreviewProvider;
        /// when it is set, Paint ignores the signature.
        /// </summary>
        private readonly IGraphicalPreviewProvider _provider;

        internal GraphicalViewPainter(ISignature signature, int nProjectHandle, Guid objectGuid, Guid appGuid)
        {
            _signature = signature;
            _nProjectHandle = nProjectHandle;
            _objectGuid = objectGuid;
            _appGuid = appGuid;
            // If the object is not found, the provider stays null and Paint falls back to drawing
            // the signature.
            IMetaObject mo = APEnvironment.ObjectMgr.GetObjectToRead(nProjectHandle, objectGuid);
            if (mo != null)
            {
                _provider = mo.Object as IGraphicalPreviewProvider;
            }
        }

        internal void Paint(Control graphicalView, PaintEventArgs e)
        {
            // The clip area is cleared first, so each early return below still leaves a white
            // background.
            e.Graphics.FillRectangle(Brushes.White, e.ClipRectangle);

            if (_provider != null)
            {
                _provider.Paint(e.Graphics, e.ClipRectangle);
                return;
            }

            if (_signature == null)
            {
                return;
            }

            if (VisibilityUtil.IsHiddenSignature(_signature, GUIHidingFlags.AllAttributes & ~GUIHidingFlags.Level))
            {
                return;
            }

            int nMaxWidthIn = 0;
            int nMaxWidthOut = 0;
            // Fixed room for the 32x32 icon plus margin. It sets the minimum box height and the
            // gap between the left and right label columns.
            int nWidthIcon = 36;
            int nHeightIcon = 36;


            int nMaxHeight = 0;
            int nBoxWidth = 0;
            int nBoxHeight = 0;
            int nLine;

            IList<VariableInfo> AllList;
            IList<VariableInfo> inputValList;
            IList<VariableInfo> inOutList;
            IList<VariableInfo> outputValList;
            // The per-kind lists returned here are rebuilt below from AllList after ordering and
            // hiding, so the layout counts only visible variables.
            Common.GetAllVariables(APEnvironment.LMServiceProvider.PreCompileService.GetPrecompileSetOfSignature(_signature), _signature, _appGuid, out inputValList, out inOutList, out outputValList, out AllList);


            // Ordering runs before filtering so removal keeps the pin order; ToList gives
            // RemoveHiddenVariables a list it can shrink.
            AllList = GraphicalLanguagePinOrdering.OrderVariables(_signature, AllList).ToList();
            GraphicalViewHelper.RemoveHiddenVariables(AllList, _signature);


            // At first: measure strings
            List<VariableInfo> varInVal = System.Linq.Enumerable.ToList((System.Linq.Enumerable.Where<VariableInfo>((System.Collections.Generic.IEnumerable<VariableInfo>)AllList, (VariableInfo v) => v.Variable.GetFlag(VarFlag.Input))));
            List<VariableInfo> varInOut = System.Linq.Enumerable.ToList((System.Linq.Enumerable.Where<VariableInfo>((System.Collections.Generic.IEnumerable<VariableInfo>)AllList, (VariableInfo v) => v.Variable.GetFlag(VarFlag.InOut))));
            List<VariableInfo> varOutVal = System.Linq.Enumerable.ToList((System.Linq.Enumerable.Where<VariableInfo>((System.Collections.Generic.IEnumerable<VariableInfo>)AllList, (VariableInfo v) => v.Variable.GetFlag(VarFlag.Output))));

            SizeF size;
            Font boldFont = new Font(graphicalView.Font, FontStyle.Bold);
            Font italicFont = new Font(graphicalView.Font, FontStyle.Italic);

            foreach (VariableInfo variableInfo in varInVal)
            {
                string stVariableName;
                string stInitialValue;
                GraphicalViewHelper.GetVariableName(variableInfo, out stVariableName, out stInitialValue);
                // The input width includes the initial-value suffix from GetVariableName, so a
                // bracketed initial value widens the left column.
                string stText = string.Format(@"{0}: {1}{2}", stVariableName, variableInfo.DisplayType, stInitialValue);

                size = e.Graphics.MeasureString(stText, graphicalView.Font);
                nMaxWidthIn = Math.Max(nMaxWidthIn, (int)size.Width);
                nMaxHeight = Math.Max(nMaxHeight, (int)size.Height);
            }
            foreach (VariableInfo variableInfo in varInOut)
            {
                string stText = string.Format(@"{0}: {1}", variableInfo.Variable.OrgName, variableInfo.DisplayType.ToString());

                size = e.Graphics.MeasureString(stText, graphicalView.Font);
                nMaxWidthIn = Math.Max(nMaxWidthIn, (int)size.Width + 16);
                nMaxHeight = Math.Max(nMaxHeight, (int)size.Height);
            }
            foreach (VariableInfo variableInfo in varOutVal)
            {
                string stText = string.Format(@"{0}: {1}", variableInfo.Variable.OrgName, variableInfo.DisplayType.ToString());
                size = e.Graphics.MeasureString(stText, graphicalView.Font);
                nMaxWidthOut = Math.Max(nMaxWidthOut, (int)size.Width);
                nMaxHeight = Math.Max(nMaxHeight, (int)size.Height);
            }
            // Überschrift des SFB
            size = e.Graphics.MeasureString(_signature.OrgName, boldFont);
            int nWidthHeader = (int)size.Width;
            nMaxHeight = Math.Max(nMaxHeight, (int)size.Height);


            // Both label columns take the width of the wider side, with the icon between them; the
            // title can only widen the box. Example: inputs 80, outputs 60, title 120 gives
            // max(120, 2*80+36) = 196.
            nBoxWidth = Math.Max(nWidthHeader, 2 * Math.Max(nMaxWidthIn, nMaxWidthOut) + nWidthIcon);
            // Inputs and in-outs share the left column, so rows are the larger of their sum and
            // the output count, plus one line for the title. Example: 3 inputs, 1 in-out and 2
            // outputs at height 15 gives max(36, 4*15) + 15 = 75.
            nBoxHeight = Math.Max(nHeightIcon, Math.Max(varInVal.Count + varInOut.Count, varOutVal.Count) * nMaxHeight) + nMaxHeight;

            // The 16-pixel offset leaves room for input pins, which reach one line height left of
            // the box.
            Rectangle rect = new Rectangle(16, 16, nBoxWidth, nBoxHeight);

            // mit shadow
            Color standardFillColor;
            Color standardDarkColor;
            // DrawShadow also chooses the fill and border colours from the variables. The shadow
            // lies outside the rectangle, so the box drawn next does not cover it.
            rect = DrawShadow(e, AllList, rect, out standardFillColor, out standardDarkColor);
            DrawBox(e, rect, standardFillColor, standardDarkColor);

            // The title is centred on the box and fills its first line.
            e.Graphics.DrawString(_signature.OrgName, boldFont, Brushes.Black, rect.X + rect.Width / 2, rect.Y, GraphicalViewHelper.SF_CENTER);

            // Pin rows start one line below the top, under the title.
            nLine = rect.Y + nMaxHeight;

            // FB-Signatur - linke Seite: InVar*, InOut*
            DrawInputs(graphicalView, e, nMaxHeight, AllList, italicFont, rect, nLine);

            // Outputs start on the same first row as the inputs.
            nLine = rect.Y + nMaxHeight;
            // FB-Signatur - rechte Seite: OutVar*
            DrawOutputs(graphicalView, e, nMaxHeight, AllList, italicFont, rect, nLine);

            // Icon: nur, wenn vorhanden (aus dem Objekt)
            try
            {
                IMetaObject mo = APEnvironment.ObjectMgr.GetObjectToRead(_nProjectHandle, _objectGuid);
                Debug.Assert(mo != null);
                IPOUImageProperty propImage = mo.GetProperty(GUID_POUIMAGEPROPERTY) as IPOUImageProperty;
                if (propImage != null && propImage.RenderedImage != null)
                {
                    // Centres the 32x32 image horizontally and in the area below the title; each
                    // offset of 16 is half the image size.
                    e.Graphics.DrawImage(propImage.RenderedImage,
                                         rect.X + rect.Width / 2 - 16,
                                         rect.Y + nMaxHeight + (rect.Height - nMaxHeight) / 2 - 16,
                                         32,
                                         32);
                }
            }
            // kanonische Signatur, die noch nie compiliert wurde, hat evtl. noch keine IOPDs
            catch { }

            // Both fonts are created on each Paint call and released here.
            boldFont.Dispose();
            italicFont.Dispose();
        }

        /// <summary>
        /// Fills first and then outlines, so the darker border stays visible on top of the fill.
        /// </summary>
        private static void DrawBox(PaintEventArgs e, Rectangle rect, Color fillColor, Color darkColor)
        {
            using (Brush b = new SolidBrush(fillColor))
            {
                using (Pen p = new Pen(darkColor))
                {
                    e.Graphics.FillRectangle(b, rect);
                    e.Graphics.DrawRectangle(p, rect);
                }
            }
        }

        /// <summary>
        /// Create DropShadow with colors as known from OH3
        /// </summary>
        /// <returns>Original box rectangle</returns>
        private static Rectangle DrawShadow(PaintEventArgs e, IList<VariableInfo> allList, Rectangle rect, out Color fillColor, out Color darkColor)
        {
            fillColor = GraphicalViewHelper.GetFillColor(allList);
            darkColor = ControlPaint.Dark(fillColor);

            // Shadow
            for (int nColor = 0; nColor < 4; nColor++)
            {

                // Draws four lines along the bottom and right edges, each one pixel further out
                // and more transparent. For nColor 0 to 3 the integer alpha is 255, 192, 128 and
                // 64.
                using (Pen p = new Pen(Color.FromArgb(255 - (255 * nColor / 4), darkColor)))
                {
                    e.Graphics.DrawLine(p, rect.Left + nColor, rect.Bottom + nColor, rect.Right + nColor, rect.Bottom + nColor);
                    e.Graphics.DrawLine(p, rect.Right + nColor, rect.Top + nColor, rect.Right + nColor, rect.Bottom + nColor);
                }
            }

            // Returned unchanged; the shadow is drawn outside the rectangle.
            return rect;
        }

        /// <summary>
        /// Draws each input and in-out in list order, one row each. The name goes in black at the
        /// left edge, the type in grey italic after the name width plus 4, then any initial value
        /// after the type. The pin sits left of the box at mid-row.
        /// </summary>
        private static void DrawInputs(Control graphicalView, PaintEventArgs e, int nLineHeight, IList<VariableInfo> allList, Font italicFont, Rectangle rect, int y)
        {
            int nWidthType;
            int nWidthName;
            foreach (VariableInfo variableInfo in allList)
            {
                if (variableInfo.Variable.GetFlag(VarFlag.Input) || variableInfo.Variable.GetFlag(VarFlag.InOut))
                {
                    string stVariableName;
                    string stInitialValue;
                    GraphicalViewHelper.GetVariableName(variableInfo, out stVariableName, out stInitialValue);
                    nWidthName = (int)e.Graphics.MeasureString(stVariableName, graphicalView.Font).Width + 4;
                    nWidthType = (int)e.Graphics.MeasureString(variableInfo.DisplayType.ToString(), graphicalView.Font).Width;
                    e.Graphics.DrawString(stVariableName, graphicalView.Font, Brushes.Black, rect.X, y, GraphicalViewHelper.SF_LEFT);
                    e.Graphics.DrawString(variableInfo.DisplayType.ToString(), italicFont, Brushes.DarkGray, rect.X + nWidthName, y, GraphicalViewHelper.SF_LEFT);
                    if (!string.IsNullOrEmpty(stInitialValue))
                    {
                        e.Graphics.DrawString(stInitialValue, graphicalView.Font, Brushes.Black, rect.X + nWidthName + nWidthType, y, GraphicalViewHelper.SF_LEFT);
                    }
                    GraphicalViewHelper.DrawPin(e.Graphics, rect.X - nLineHeight, rect.X - 1, y + nLineHeight / 2, variableInfo);
                    y += nLineHeight;
                }
            }
        }

        /// <summary>
        /// Mirrors DrawInputs on the right edge with right-aligned text: the name ends at the box
        /// edge and the type ends 4 pixels left of the name. Outputs never show an initial value.
        /// </summary>
        private static void DrawOutputs(Control graphicalView, PaintEventArgs e, int nLineHeight, IList<VariableInfo> allList, Font italicFont, Rectangle rect, int y)
        {
            int nWidthName;
            foreach (VariableInfo variableInfo in allList)
            {
                if (variableInfo.Variable.GetFlag(VarFlag.Output))
                {
                    nWidthName = (int)e.Graphics.MeasureString(variableInfo.Variable.OrgName, graphicalView.Font).Width + 4;
                    e.Graphics.DrawString(variableInfo.Variable.OrgName, graphicalView.Font, Brushes.Black, rect.Right, y, GraphicalViewHelper.SF_RIGHT);
                    e.Graphics.DrawString(variableInfo.DisplayType.ToString(), italicFont, Brushes.DarkGray, rect.Right - nWidthName, y, GraphicalViewHelper.SF_RIGHT);
                    GraphicalViewHelper.DrawPin(e.Graphics, rect.Right + 1, rect.Right + nLineHeight, y + nLineHeight / 2, variableInfo);
                    y += nLineHeight;
                }
            }
        }
    }
}
