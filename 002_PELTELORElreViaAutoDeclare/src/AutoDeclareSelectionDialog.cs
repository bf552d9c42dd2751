/*
 * Lays out a fixed-size form of labelled rows at absolute coordinates and exposes each field as a
 * property. The caller sets the properties and calls SetObjects before ShowDialog, then reads the
 * properties back after OK. The text getters trim, so values read back have no surrounding
 * whitespace. The button beside the initial value opens the init-value dialog with the current
 * name, type and value, and writes the result back into that field.
 */
namespace PELTELOR.ElreVia.AutoDeclare
{
  using System.Collections.Generic;
  using System.Drawing;
  using System.Windows.Forms;

  /// <summary>
  /// Shows the proposed declaration (scope, name, type, object, initial value, comment) for the
  /// user to change before it is written.
  /// </summary>
  public class AutoDeclareSelectionDialog : Form
  {
    /// <summary>
    /// The scope choices. Because the box is a drop-down list, setting Scope to a value not in this
    /// list selects nothing, and Scope then reads null.
    /// </summary>
    internal static readonly string[] SCOPES = { "VAR", "VAR_INPUT", "VAR_OUTPUT", "VAR_IN_OUT", "VAR_GLOBAL", "VAR_TEMP", "VAR_STAT" };

    private readonly ComboBox _scopeComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
    private readonly TextBox _nameTextBox = new TextBox();
    private readonly TextBox _typeTextBox = new TextBox();
    private readonly ComboBox _objectComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
    private readonly TextBox _initTextBox = new TextBox();
    private readonly Button _initButton = new Button { Text = "..." };
    private readonly TextBox _commentTextBox = new TextBox();
    private readonly Button _okButton = new Button { DialogResult = DialogResult.OK };
    private readonly Button _cancelButton = new Button { DialogResult = DialogResult.Cancel };

    public AutoDeclareSelectionDialog()
    {
      Text = Strings.Get("AutoDeclareDialogTitle");
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MaximizeBox = MinimizeBox = false;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
      ClientSize = new Size(420, 230);
      _scopeComboBox.Items.AddRange(SCOPES);
      AddRow(0, "Scope", _scopeComboBox);
      AddRow(1, "VariableName", _nameTextBox);
      AddRow(2, "VariableType", _typeTextBox);
      AddRow(3, "Object", _objectComboBox);
      AddRow(4, "Initialization", _initTextBox);
      // Narrows the box by 32 to make room for the 28-wide button plus a 4-pixel gap: the width
      // goes from 300 to 268, and the button starts at Right + 4.
      _initTextBox.Width -= 32;
      _initButton.SetBounds(_initTextBox.Right + 4, _initTextBox.Top, 28, 22);
      Controls.Add(_initButton);
      AddRow(5, "Comment", _commentTextBox);
      _okButton.Text = Strings.Get("OK");
      _okButton.SetBounds(256, 196, 75, 24);
      _cancelButton.Text = Strings.Get("Cancel");
      _cancelButton.SetBounds(337, 196, 75, 24);
      Controls.AddRange(new Control[] { _okButton, _cancelButton });
      AcceptButton = _okButton;
      CancelButton = _cancelButton;
      _initButton.Click += (s, e) =>
      {
        // Name and type are read from the fields at click time, so edits made before the button is
        // pressed are passed on; the last output is discarded.
        InitValueDialog.ShowDialogAndStoreState(this, VariableName, VariableType, InitValue, null, null, false, out string stInit, out _);
        // The returned text replaces whatever the field held.
        InitValue = stInit;
      };
    }

    private void AddRow(int nRow, string stLabelKey, Control control)
    {
      var label = new Label { Text = Strings.Get(stLabelKey) };
      // Each row is 30 pixels below the previous one. Row 5 puts its label at y 160 and its
      // control at y 158, above the buttons at y 196.
      label.SetBounds(8, 10 + nRow * 30, 100, 20);
      control.SetBounds(112, 8 + nRow * 30, 300, 22);
      Controls.Add(label);
      Controls.Add(control);
    }

    public string Scope
    {
      get { return (string)_scopeComboBox.SelectedItem; }
      set { _scopeComboBox.SelectedItem = value; }
    }

    public string VariableName
    {
      get { return _nameTextBox.Text.Trim(); }
      set { _nameTextBox.Text = value; }
    }

    public string VariableType
    {
      get { return _typeTextBox.Text.Trim(); }
      set { _typeTextBox.Text = value; }
    }

    public string InitValue
    {
      get { return _initTextBox.Text.Trim(); }
      set { _initTextBox.Text = value; }
    }

    public string Comment
    {
      get { return _commentTextBox.Text.Trim(); }
      set { _commentTextBox.Text = value; }
    }

    public IAutoDeclareObject SelectedObject
    {
      // Null when nothing is selected or when the item is not an IAutoDeclareObject.
      get { return _objectComboBox.SelectedItem as IAutoDeclareObject; }
    }

    internal void SetObjects(IEnumerable<IAutoDeclareObject> objects, IAutoDeclareObject selected)
    {
      _objectComboBox.Items.Clear();
      foreach (IAutoDeclareObject obj in objects)
        _objectComboBox.Items.Add(obj);
      _objectComboBox.SelectedItem = selected;
      // When the given object is null or not among the items, the first item is taken, so
      // SelectedObject is non-null whenever any object was supplied.
      if (_objectComboBox.SelectedIndex < 0 && _objectComboBox.Items.Count > 0)
        _objectComboBox.SelectedIndex = 0;
    }
  }
}
