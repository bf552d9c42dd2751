/*
 * Modal dialog that shows which variable and type are being initialized and lets the user edit the
 * initial value. ShowDialogAndStoreState creates it, fills it through Initialize, reapplies the
 * size kept from the last closing, and on close stores the size again. It returns the trimmed new
 * value on OK and the old value on any other result.
 */
namespace PELTELOR.ElreVia.AutoDeclare
{
  using System.Collections.Generic;
  using System.Drawing;
  using System.Linq;
  using System.Windows.Forms;
  using PELTELOR.ElreVia.Core.Objects;
  using PELTELOR.ElreVia.LanguageModelUtilities;

  /// <summary>
  /// Asks for the initial value of a variable. The size of the dialog is kept for the next time.
  /// </summary>
  public class InitValueDialog : Form
  {
    /// <summary>
    /// Shared by all instances: null until a dialog has closed once, then the size of the last
    /// closed dialog.
    /// </summary>
    private static Size? s_storedSize;

    private readonly Label _label = new Label();
    private readonly TextBox _initValueTextBox = new TextBox();
    private readonly Button _okButton = new Button();
    private readonly Button _cancelButton = new Button();

    public InitValueDialog()
    {
      Text = Strings.Get("InitValueDialogTitle");
      FormBorderStyle = FormBorderStyle.SizableToolWindow;
      StartPosition = FormStartPosition.CenterParent;
      ShowInTaskbar = false;
      // The controls below are placed for this 360x96 client area and anchored so that the label
      // and text box stay full width and the buttons keep to the bottom right when resized.
      ClientSize = new Size(360, 96);
      MinimumSize = new Size(260, 130);
      _label.SetBounds(8, 8, 344, 20);
      _label.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
      _initValueTextBox.SetBounds(8, 32, 344, 22);
      _initValueTextBox.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
      _okButton.Text = Strings.Get("OK");
      _okButton.DialogResult = DialogResult.OK;
      _okButton.SetBounds(196, 64, 75, 24);
      _okButton.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
      _cancelButton.Text = Strings.Get("Cancel");
      _cancelButton.DialogResult = DialogResult.Cancel;
      _cancelButton.SetBounds(277, 64, 75, 24);
      _cancelButton.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
      Controls.AddRange(new Control[] { _label, _initValueTextBox, _okButton, _cancelButton });
      // Enter and Escape press OK and Cancel, and each button's DialogResult closes the dialog.
      AcceptButton = _okButton;
      CancelButton = _cancelButton;
    }

    /// <summary>
    /// The initial value as entered.
    /// </summary>
    public string InitValue
    {
      // Read back trimmed, so " 5 " gives "5".
      get { return _initValueTextBox.Text.Trim(); }
      // Null is shown as an empty box.
      set { _initValueTextBox.Text = value ?? string.Empty; }
    }

    internal void Initialize(string stVariable, string stType, string stInitValue)
    {
      // The variable and type fill the first and second placeholders of the localized format.
      _label.Text = string.Format(Strings.Get("InitValueOf"), stVariable, stType);
      InitValue = stInitValue;
    }

    /// <summary>
    /// Shows the dialog; with OK the new initial value is returned, otherwise the old one. The
    /// stand-in lists no FB_init parameters, so none are returned.
    /// </summary>
    public static DialogResult ShowDialogAndStoreState(IWin32Window owner, string stVariable, string stType, string stInitValue,
      IEnumerable<IAdditionalFBInitParameter> exceptNamesInitParams, IMetaObjectStub invokedBy, bool bShowFBInitParameters,
      out string stNewInitValue, out IEnumerable<IAdditionalFBInitParameter> fbInitParams)
    {
      // No FB_init parameters are collected, so the out list is always empty.
      fbInitParams = Enumerable.Empty<IAdditionalFBInitParameter>();
      using (var dlg = new InitValueDialog())
      {
        dlg.Initialize(stVariable, stType, stInitValue);
        // The size is only restored once an earlier dialog has closed.
        if (s_storedSize.HasValue)
          dlg.Size = s_storedSize.Value;
        // Without an owner the dialog is shown modal with no parent window.
        DialogResult result = owner != null ? dlg.ShowDialog(owner) : dlg.ShowDialog();
        // The size is kept whatever the result, OK or Cancel.
        s_storedSize = dlg.Size;
        // Any result other than OK keeps the value passed in.
        stNewInitValue = result == DialogResult.OK ? dlg.InitValue : stInitValue;
        return result;
      }
    }
  }
}
