/*
 * Tests of the structured text editor's helpers: the reverse scanner that finds the instance path
 * ending at a token, the quick tip builder for a name, the editor's tooltip and inline watch
 * boxes, and the painting of a single WatchBox. The scanner tests build a bare SynEdControl and
 * ask the TokenMarker for the token at a marker's last character. The other tests use the project
 * of StProjectTestBase; they write values to the device through prepared values on an
 * OnlineVarRef, then clear them and read the values back. Each test that logs in logs out in a
 * finally block.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ElreVia.Tests.Part002;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.IECTextEditor;
using PELTELOR.ElreVia.OnlineUI;
using Xunit;

namespace ElreVia.Tests.Part018
{
    /// <summary>
    /// Each case puts the text in a SynEdControl and asks for the path that ends at a token,
    /// checking where the scanner stops while walking back.
    /// </summary>
    public class ReverseInstancePathScannerTests
    {
        /// <summary>The path that ends at the first occurrence of the marker text on the line.</summary>
        private static string PathAt(ReverseInstancePathScanner scanner, string stText, string stAt, bool bDeclPart = false)
        {
            // The control's lines are CRLF separated while the marker search splits on "\n", so
            // both count lines alike.
            using (var syned = new SynEdControl { Text = stText.Replace("\n", "\r\n") })
            {
                var marker = new TokenMarker();
                string[] lines = stText.Split('\n');
                int line = Array.FindIndex(lines, l => l.Contains(stAt));
                // The token is taken at the marker's last character; for "2).x" that is the x, so
                // the path must end after ".x".
                Token token = marker.GetTokenAt(syned, line, lines[line].IndexOf(stAt) + stAt.Length - 1);
                // The line index is passed along because the path can reach back over earlier
                // lines.
                return scanner.GetInstancePathAtPosition(syned, bDeclPart, token, line);
            }
        }

        [Fact]
        public void InstancePathUnderTheCursor()
        {
            var scanner = new ReverseInstancePathScanner(new TokenMarker());
            Assert.Equal("a.b[i]^.c", PathAt(scanner, "x := a.b[i]^.c + 1;", "a.b[i]^.c"));
        }

        [Fact]
        public void PathRules()
        {
            var scanner = new ReverseInstancePathScanner(new TokenMarker());
            // a call's argument list is taken as it is, across lines
            Assert.Equal("fb(1,2).x", PathAt(scanner, "y := fb(1,\n2).x;", "2).x"));
            // the same scanner again: a "(" around the path ends it
            Assert.Equal("a.b", PathAt(scanner, "y := (a.b);", "a.b"));
            Assert.Equal("fb(1).x", PathAt(scanner, "y := (fb(1).x);", "fb(1).x"));
            // comparisons and index brackets around the path end it, comments are skipped
            Assert.Equal("b.c", PathAt(scanner, "IF a < b.c THEN", "b.c"));
            Assert.Equal("b.c", PathAt(scanner, "IF a > b.c THEN", "b.c"));
            // The marker "[k" ends at k, so the path starts after the opening bracket and is just
            // "k".
            Assert.Equal("k", PathAt(scanner, "z := arr[k];", "[k"));
            Assert.Equal("THIS^.x", PathAt(scanner, "THIS^.(* c *)x := 1;", "*)x"));
            // in a declaration the initial value is the start of the path
            Assert.Equal("c.d", PathAt(scanner, "v : INT := c.d;", "c.d", true));
            // With no token there is no path: the result is null, not an empty string.
            Assert.Null(scanner.GetInstancePathAtPosition(new SynEdControl(), false, null, 0));
        }
    }

    /// <summary>
    /// Quick tips and watch boxes on the project of StProjectTestBase, which has Prg calling an
    /// instance fbMotor of FB_Motor.
    /// </summary>
    public class QuickTipAndWatchBoxTests : StProjectTestBase
    {
        [Fact]
        public void QuickTipOfAnFBInstance()
        {
            CreateProject();
            // The name is looked up from Prg; sign returns the signature found, which the tip is
            // built from.
            QuickTipData tip = QuickTipBuilder.Instance.GetQuickTipData(Prg, "fbMotor", out ISignature sign);

            Assert.Equal("FB_Motor", sign.OrgName);
            Assert.Equal(new[] { "FUNCTION_BLOCK FB_Motor", "Drives the motor." }, tip.HeaderLines.Select(h => h.Text));
            Assert.Equal(FontStyle.Italic, tip.HeaderLines[1].FontStyle);
            // Each parameter row is section, name, type with any initial value, and comment, in
            // declaration order.
            Assert.Equal(new[] { "VAR_INPUT|bStart|BOOL|start command", "VAR_INPUT|nSpeed|INT := 50;|set speed", "VAR_OUTPUT|bRunning|BOOL|running" },
                tip.ParameterLines.Select(l => string.Join("|", l.Cells.Select(c => c.Text))));
            Assert.Equal(FontStyle.Bold, tip.ParameterLines[0].Cells[1].FontStyle);
        }

        [Fact]
        public void QuickTipOfAFunctionHasItsReturnRow()
        {
            CreateProject();
            // Turning FB_Motor into a function with a result type and no comment on its input
            // shows how the header carries the return type and how an empty comment cell is kept.
            SetTexts(Fb, "FUNCTION FB_Motor : INT // the result\nVAR_INPUT\n\tn : INT;\nEND_VAR\n", "");
            QuickTipData tip = QuickTipBuilder.Instance.GetQuickTipData(Prg, "FB_Motor", out ISignature sign);

            Assert.Equal("FUNCTION FB_Motor: INT", tip.HeaderLines[0].Text);
            Assert.Equal("VAR_INPUT|n|INT|", string.Join("|", tip.ParameterLines[0].Cells.Select(c => c.Text)));
            // An unknown name gives no tip at all rather than an empty one.
            Assert.Null(QuickTipBuilder.Instance.GetQuickTipData(Prg, "nothing", out sign));
        }

        /// <summary>
        /// Reads a private instance field by name from the object's runtime type; it throws if the
        /// field is missing.
        /// </summary>
        private static T Field<T>(object obj, string stName) => (T)obj.GetType().GetField(stName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(obj);

        [Fact]
        public void TheTextEditorShowsTheQuickTipUnderTheMouseAndWhileLoggedInTheValuesOfItsVariables()
        {
            CreateProject(true);
            var online = (IOnlineManager)ComponentModel.Singleton.Resolve(typeof(IOnlineManager), true, false);
            IOnlineApplication application = online.GetApplication(Project.ActiveApplication);
            var form = new Form();
            // ShowView is replaced so that the editor's control is docked in a shown form, which
            // gives it a real layout for mouse positions and painting; the old delegate is
            // restored in finally.
            Action<IView> savedShowView = Frame.ShowView;
            Frame.ShowView = view => { view.Control.Dock = DockStyle.Fill; form.Controls.Add(view.Control); form.Show(); Application.DoEvents(); };
            try
            {
                StandInTextEditorView editor = OpenEditor(Prg);
                // the mouse on fbMotor in "fbMotor(bStart := xIn);"
                SynEdControl text = editor.ImplementationEditor;
                Point at = text.GetPositionFromCharIndex(text.GetCharIndex(0, 3));
                typeof(Control).GetMethod("OnMouseMove", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(text, new object[] { new MouseEventArgs(MouseButtons.None, 0, at.X + 1, at.Y + 1, 0) });
                // The tooltip text begins with the header lines, then the parameter rows with
                // their cells joined by " | ".
                Assert.StartsWith("FUNCTION_BLOCK FB_Motor\nDrives the motor.\nVAR_INPUT | bStart", Field<ToolTip>(editor, "_quickTip").GetToolTip(text));

                // logged in: a box for xIn (line 1) and fbMotor.nSpeed (line 2), painted with the device's values
                application.Login();
                // Setting an online state with the logged-in application makes the editor create
                // its inline boxes; lines are 0-based here, so 0 and 1.
                editor.OnlineState = new OnlineState { OnlineApplication = Project.ActiveApplication, InstancePath = string.Empty };
                IInlineTextBox[] boxes = Field<IInlineTextBox[]>(editor, "_inlineTextBoxes");
                Assert.Equal(new[] { 0, 1 }, boxes.Select(b => b.Line));
                var speed = (PELTELOR.ElreVia.OnlineManager.OnlineVarRef)((WatchBox)boxes[1]).OnlineVarRef;
                // The value is written through prepared values and then they are cleared, so the
                // value read afterwards comes from the device, not from what was prepared.
                speed.PreparedValue = (short)7;
                speed.PreparedRawValue = BitConverter.GetBytes((short)7);
                ((IOnlineApplication18)application).WriteVariables(new IMonitoringExpression[] { speed });
                speed.PreparedValue = null;
                speed.PreparedRawValue = null;
                ((IOnlineApplication18)application).UpdateMonitoringValues();
                Assert.Equal("7", ((WatchBox)boxes[1]).GetValueString());
                Panel panel = Field<Panel>(editor, "_monitoringPanel");
                using (var bitmap = new Bitmap(panel.Width, panel.Height))
                {
                    panel.DrawToBitmap(bitmap, new Rectangle(Point.Empty, bitmap.Size));
                    // The row 1.5 font heights down crosses the second line, where the box for
                    // fbMotor.nSpeed sits; a pixel there that differs from the background shows
                    // the box was painted.
                    Assert.Contains(Enumerable.Range(0, bitmap.Width), x => bitmap.GetPixel(x, text.Font.Height * 3 / 2).ToArgb() != panel.BackColor.ToArgb());
                }
                // An empty online state releases every box and empties the array, so no box keeps
                // monitoring after logout.
                editor.OnlineState = new OnlineState();
                Assert.All(boxes, b => Assert.True(b.IsReleased()));
                Assert.Empty(Field<IInlineTextBox[]>(editor, "_inlineTextBoxes"));

                // an empty pane has no tip
                text.Text = string.Empty;
                typeof(Control).GetMethod("OnMouseMove", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(text, new object[] { new MouseEventArgs(MouseButtons.None, 0, 5, 5, 0) });
                Assert.Equal(string.Empty, Field<ToolTip>(editor, "_quickTip").GetToolTip(text));
            }
            finally
            {
                // Logging out and restoring ShowView in finally keeps a failed assertion from
                // leaving the application online or the frame's delegate replaced.
                application.Logout();
                Frame.ShowView = savedShowView;
                form.Dispose();
            }
        }

        [Fact]
        public void WatchBoxPaintsTheValueFromTheDevice()
        {
            CreateProject(true);
            var lmm = (ILanguageModelManager)ComponentModel.Singleton.Resolve(typeof(ILanguageModelManager), true, false);
            var online = (IOnlineManager)ComponentModel.Singleton.Resolve(typeof(IOnlineManager), true, false);
            Guid app = Project.ActiveApplication;
            IOnlineApplication application = online.GetApplication(app);
            application.Login();
            try
            {
                var monitoring = new InlineMonitoring();
                WatchBox box = monitoring.AddWatchBox(3, lmm.GetVarReference(app, "PLC_PRG.fbMotor.nSpeed"), false);
                var onlineVarRef = (PELTELOR.ElreVia.OnlineManager.OnlineVarRef)box.OnlineVarRef;
                onlineVarRef.PreparedValue = (short)50;
                onlineVarRef.PreparedRawValue = BitConverter.GetBytes((short)50);
                ((IOnlineApplication18)application).WriteVariables(new IMonitoringExpression[] { onlineVarRef });
                onlineVarRef.PreparedValue = null;
                onlineVarRef.PreparedRawValue = null;
                ((IOnlineApplication18)application).UpdateMonitoringValues();

                Assert.Equal("50", box.GetValueString());
                using (var bitmap = new Bitmap(300, 30))
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    // The width is taken before painting; its middle column is then checked to
                    // differ from the white background.
                    int width = box.CalculateWidth(g);
                    Assert.True(width > 0);
                    box.Paint(g, 0, 0, 20, Color.White);
                    Assert.NotEqual(Color.White.ToArgb(), bitmap.GetPixel(width / 2, 10).ToArgb());
                    // A forced variable with a prepared value takes more width than the plain
                    // value, and the box is painted again over the same area.
                    onlineVarRef.Forced = true;
                    onlineVarRef.PreparedValue = (short)7;
                    Assert.True(box.CalculateWidth(g) > width);
                    box.Paint(g, 0, 0, 20, Color.White);
                    // the "F" marker: a dark red circle at the left
                    Assert.Equal(Color.DarkRed.ToArgb(), bitmap.GetPixel(3, 10).ToArgb());
                }
            }
            finally
            {
                application.Logout();
            }
        }
    }
}
