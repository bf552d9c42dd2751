/*
 * A Windows Forms options page with one check box tied to OptionsHelper.OnlineHelpFirstTryWeb:
 * OnLoad copies the stored value into the box, and Save writes the box state back to the option
 * storage.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.OnlineHelp
{
   public class OptionControl : System.Windows.Forms.UserControl
   {
      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.Container components = null;
      private System.Windows.Forms.CheckBox _checkBoxHelpPreference;

      public OptionControl()
      {
         // This call is required by the Windows.Forms Designer.
         InitializeComponent();
      }

      protected override void OnLoad( EventArgs e )
      {
         // The value is read when the control loads, not in the constructor, so the box shows the
         // option as stored at display time; InitializeComponent must already have created the
         // check box.
         _checkBoxHelpPreference.Checked = OptionsHelper.OnlineHelpFirstTryWeb;
      }

      public bool Save( ref string stMessage, ref Control failedControl )
      {
         // Saving cannot fail here, so the ref parameters are left untouched and the result is
         // always true.
         OptionsHelper.OnlineHelpFirstTryWeb = _checkBoxHelpPreference.Checked;
         return true;
      }

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         if( disposing )
         {
            if( components != null )
            {
               components.Dispose();
            }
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
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( OptionControl ) );
         this._checkBoxHelpPreference = new System.Windows.Forms.CheckBox();
         this.SuspendLayout();
         //
         // _checkBoxHelpPreference
         //
         resources.ApplyResources( this._checkBoxHelpPreference, "_checkBoxHelpPreference" );
         this._checkBoxHelpPreference.Name = "_checkBoxHelpPreference";
         this._checkBoxHelpPreference.UseVisualStyleBackColor = true;
         //
         // OptionControl
         //
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
         this.Controls.Add( this._checkBoxHelpPreference );
         resources.ApplyResources( this, "$this" );
         this.Name = "OptionControl";
         this.ResumeLayout(false);
         this.PerformLayout();
      }
      #endregion
   }
}
