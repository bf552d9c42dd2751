/*
 * A fixed-size modal form, built in code, asking for an output directory, a component name and
 * four options. Each public property reads or writes its control directly, so values set before
 * ShowDialog appear in the form and are read back after it closes. Initialize sets the directory,
 * name and first two options. ExportLibTypes and UseOriginalTypeNames must be set through their
 * own properties. The browse button opens a folder picker that starts at, and may replace, the
 * directory text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.BuildCommands
{
	/// <summary>
	/// Asks where to write the runtime system files, the component name and which files to write.
	/// </summary>
	public class GenerateRtsFilesDialog : Form
	{
		public static readonly Guid STATE_GUID = new Guid("{9A4C2E61-7B3D-4F58-8C1E-5D2A6B9F0E37}");

		private readonly TextBox _directoryTextBox = new TextBox();
		private readonly Button _browseButton = new Button { Text = "..." };
		private readonly TextBox _nameTextBox = new TextBox();
		private readonly CheckBox _m4CheckBox = new CheckBox();
		private readonly CheckBox _cCheckBox = new CheckBox();
		private readonly CheckBox _exportLibTypesCheckBox = new CheckBox();
		private readonly CheckBox _useOriginalTypeNamesCheckBox = new CheckBox();
		private readonly Button _okButton = new Button { DialogResult = DialogResult.OK };
		private readonly Button _cancelButton = new Button { DialogResult = DialogResult.Cancel };

		/// <summary>
		/// Layout in client pixels: labels sit at x=8 with width 120, and inputs start at x=130.
		/// The directory box (130 to 394) and browse button (400 to 432) share the first row,
		/// ending inside the 440 client width. OK (276 to 351) and Cancel (357 to 432) share the
		/// bottom row at y=186.
		/// </summary>
		public GenerateRtsFilesDialog()
		{
			Text = Get("GenerateRtsFilesDialog_Title");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(440, 220);
			// Labels are added to Controls here by AddLabel, so only the other controls appear in
			// the AddRange below.
			AddLabel(Get("GenerateRtsFilesDialog_Directory"), 10);
			_directoryTextBox.SetBounds(130, 8, 264, 22);
			_browseButton.SetBounds(400, 8, 32, 22);
			AddLabel(Get("GenerateRtsFilesDialog_Name"), 40);
			_nameTextBox.SetBounds(130, 38, 302, 22);
			_m4CheckBox.Text = Get("GenerateRtsFilesDialog_M4");
			_m4CheckBox.SetBounds(130, 68, 302, 22);
			_cCheckBox.Text = Get("GenerateRtsFilesDialog_C");
			_cCheckBox.SetBounds(130, 92, 302, 22);
			_exportLibTypesCheckBox.Text = Get("GenerateRtsFilesDialog_ExportLibTypes");
			_exportLibTypesCheckBox.SetBounds(130, 116, 302, 22);
			_useOriginalTypeNamesCheckBox.Text = Get("GenerateRtsFilesDialog_UseOriginalTypeNames");
			_useOriginalTypeNamesCheckBox.SetBounds(130, 140, 302, 22);
			_okButton.Text = Get("OK");
			_okButton.SetBounds(276, 186, 75, 24);
			_cancelButton.Text = Get("Cancel");
			_cancelButton.SetBounds(357, 186, 75, 24);
			Controls.AddRange(new Control[] { _directoryTextBox, _browseButton, _nameTextBox, _m4CheckBox, _cCheckBox,
				_exportLibTypesCheckBox, _useOriginalTypeNamesCheckBox, _okButton, _cancelButton });
			// Enter and Escape press these buttons. Their DialogResult closes a modal dialog with
			// OK or Cancel, with no handler needed.
			AcceptButton = _okButton;
			CancelButton = _cancelButton;
			_browseButton.Click += OnBrowse;
		}

		/// <summary>
		/// Looks up a localized text by key in the Strings resources through the engine's resource
		/// manager, on each call.
		/// </summary>
		private static string Get(string stKey)
		{
			return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), stKey);
		}

		private void AddLabel(string stText, int nTop)
		{
			var label = new Label { Text = stText };
			label.SetBounds(8, nTop, 120, 20);
			Controls.Add(label);
		}

		/// <summary>
		/// The picker opens at the current directory text. Only OK replaces it, so cancelling
		/// leaves the typed path as it was.
		/// </summary>
		private void OnBrowse(object sender, EventArgs e)
		{
			using (var dlg = new FolderBrowserDialog { SelectedPath = Directory })
			{
				if (dlg.ShowDialog(this) == DialogResult.OK)
					Directory = dlg.SelectedPath;
			}
		}

		/// <summary>
		/// Does not touch ExportLibTypes or UseOriginalTypeNames, which keep their current checks.
		/// </summary>
		public void Initialize(string stDirectory, string stProjectName, bool bGenerateM4, bool bGenerateC)
		{
			Directory = stDirectory;
			ProjectName = stProjectName;
			GenerateM4 = bGenerateM4;
			GenerateC = bGenerateC;
		}

		/// <summary>
		/// The getter trims, so " C:\out " reads as "C:\out". The setter maps null to an empty
		/// text.
		/// </summary>
		public string Directory
		{
			get { return _directoryTextBox.Text.Trim(); }
			set { _directoryTextBox.Text = value ?? string.Empty; }
		}

		/// <summary>
		/// Trimmed on read, and null is written as empty, as with Directory.
		/// </summary>
		public string ProjectName
		{
			get { return _nameTextBox.Text.Trim(); }
			set { _nameTextBox.Text = value ?? string.Empty; }
		}

		public bool GenerateM4
		{
			get { return _m4CheckBox.Checked; }
			set { _m4CheckBox.Checked = value; }
		}

		public bool GenerateC
		{
			get { return _cCheckBox.Checked; }
			set { _cCheckBox.Checked = value; }
		}

		public bool ExportLibTypes
		{
			get { return _exportLibTypesCheckBox.Checked; }
			set { _exportLibTypesCheckBox.Checked = value; }
		}

		public bool UseOriginalTypeNames
		{
			get { return _useOriginalTypeNamesCheckBox.Checked; }
			set { _useOriginalTypeNamesCheckBox.Checked = value; }
		}
	}
}
