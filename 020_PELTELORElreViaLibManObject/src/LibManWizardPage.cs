using System;
using System.Windows.Forms;
using System.ComponentModel;
using PELTELOR.ElreVia.Core.Views;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Controls.Forms;

namespace PELTELOR.ElreVia.LibManObject
{
	/// <summary>
	/// This custom wizard page is shown in the New Object Dialog.
	/// The application specific library manager does only show a name input field. 
	/// It requires implementation of IValidateableControl interface.
	/// </summary>
	[PELTELOR.ElreVia.Core.OnlineHelp.AssociatedOnlineHelpTopicAttribute( "elrevia.chm::/_fenvavel_obj_library_manager.htm" )]
	[PELTELOR.ElreVia.Core.OnlineHelp.AssociatedOnlineHelpTopicAttribute( "core.libmaneditor.editor.chm::/core_libmaneditor_editor_home.htm" )]
	public class LibManWizardPage : UserControl, IValidateableControl
	{
		/// <summary>
		/// The page only offers a name field, which the designer sets read-only.
		/// </summary>
		public LibManWizardPage()
		{
			InitializeComponent();
		}

		public Control ObjectNameControl
		{
			get
			{
				return _nameTextBox;
			}
		}

		public Boolean Validate( ref String stMessage, ref Control failedControl )
		{
			// Nothing on the page can be invalid, so the dialog never blocks on it.
			return true;	// always valid
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( Boolean disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( LibManWizardPage ) );
			this._nameTextBox = new System.Windows.Forms.TextBox();
			this._nameLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// _nameTextBox
			// 
			resources.ApplyResources( this._nameTextBox, "_nameTextBox" );
			this._nameTextBox.Name = "_nameTextBox";
			this._nameTextBox.ReadOnly = true;
			// 
			// _nameLabel
			// 
			resources.ApplyResources( this._nameLabel, "_nameLabel" );
			this._nameLabel.Name = "_nameLabel";
			// 
			// LibManWizardPage
			// 
			this.Controls.Add( this._nameTextBox );
			this.Controls.Add( this._nameLabel );
			this.Name = "LibManWizardPage";
			resources.ApplyResources( this, "$this" );
			this.ResumeLayout( false );
			this.PerformLayout();

		}
		#endregion

		private TextBox _nameTextBox;
		private Label _nameLabel;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
	}
}
