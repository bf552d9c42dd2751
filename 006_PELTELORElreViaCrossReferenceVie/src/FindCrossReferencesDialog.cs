/*
 * A fixed-size modal form with one text box and OK and Cancel buttons; the caller passes a
 * starting text and reads SearchText after ShowDialog returns.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.CrossReferenceView
{
	/// <summary>
	/// Asks for the text to search: a symbol, a pattern with * and ?, or an address.
	/// </summary>
	public class FindCrossReferencesDialog : Form
	{
		private readonly TextBox _searchTextBox = new TextBox();
		/// <summary>
		/// Setting DialogResult on the buttons closes the modal form with that result without any
		/// click handler.
		/// </summary>
		private readonly Button _okButton = new Button { DialogResult = DialogResult.OK };
		private readonly Button _cancelButton = new Button { DialogResult = DialogResult.Cancel };

		public FindCrossReferencesDialog(string stSearchText)
		{
			Text = Get("FindCrossReferencesCommandName");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 76);
			var label = new Label { Text = Get("FindCrossReferencesDialog_Search") };
			label.SetBounds(8, 10, 90, 20);
			_searchTextBox.SetBounds(100, 8, 252, 22);
			// A null starting text becomes an empty box.
			_searchTextBox.Text = stSearchText ?? string.Empty;
			_okButton.Text = Get("OK");
			_okButton.SetBounds(196, 44, 75, 24);
			_cancelButton.Text = Get("Cancel");
			_cancelButton.SetBounds(277, 44, 75, 24);
			Controls.AddRange(new Control[] { label, _searchTextBox, _okButton, _cancelButton });
			// Enter presses OK and Esc presses Cancel.
			AcceptButton = _okButton;
			CancelButton = _cancelButton;
		}

		private static string Get(string stKey)
		{
			return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), stKey);
		}

		public string SearchText
		{
			// Trimmed, so "  x " gives "x" and an all-blank entry gives "", which the find command
			// treats like a cancel.
			get { return _searchTextBox.Text.Trim(); }
		}
	}
}
