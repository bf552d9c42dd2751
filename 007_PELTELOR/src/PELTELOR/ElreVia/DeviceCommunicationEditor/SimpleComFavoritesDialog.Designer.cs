namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    partial class SimpleComFavoritesDialog
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimpleComFavoritesDialog));
            this._okButton = new System.Windows.Forms.Button();
            this._cancelButton = new System.Windows.Forms.Button();
            this._toolStrip = new System.Windows.Forms.ToolStrip();
            this._btnAdd = new System.Windows.Forms.ToolStripButton();
            this._btnDelete = new System.Windows.Forms.ToolStripButton();
            this._btnMoveDown = new System.Windows.Forms.ToolStripButton();
            this._btnMoveUp = new System.Windows.Forms.ToolStripButton();
            this._panel = new System.Windows.Forms.Panel();
            this._lbInfo = new System.Windows.Forms.Label();
            this._toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _okButton
            // 
            resources.ApplyResources(this._okButton, "_okButton");
            this._okButton.Name = "_okButton";
            this._okButton.UseVisualStyleBackColor = true;
            this._okButton.Click += new System.EventHandler(this._okButton_Click);
            // 
            // _cancelButton
            // 
            resources.ApplyResources(this._cancelButton, "_cancelButton");
            this._cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._cancelButton.Name = "_cancelButton";
            this._cancelButton.UseVisualStyleBackColor = true;
            this._cancelButton.Click += new System.EventHandler(this._cancelButton_Click);
            // 
            // _toolStrip
            // 
            this._toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._btnAdd,
            this._btnDelete,
            this._btnMoveDown,
            this._btnMoveUp});
            this._toolStrip.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            resources.ApplyResources(this._toolStrip, "_toolStrip");
            this._toolStrip.Name = "_toolStrip";
            // 
            // _btnAdd
            // 
            this._btnAdd.Image = global::PELTELOR.ElreVia.DeviceCommunicationEditor.Properties.Resources.GrantPermissionSmall;
            resources.ApplyResources(this._btnAdd, "_btnAdd");
            this._btnAdd.Name = "_btnAdd";
            this._btnAdd.Click += new System.EventHandler(this._btnAdd_Click);
            // 
            // _btnDelete
            // 
            this._btnDelete.Image = global::PELTELOR.ElreVia.DeviceCommunicationEditor.Properties.Resources.DenyPermissionSmall;
            resources.ApplyResources(this._btnDelete, "_btnDelete");
            this._btnDelete.Name = "_btnDelete";
            this._btnDelete.Click += new System.EventHandler(this._btnDelete_Click);
            // 
            // _btnMoveDown
            // 
            this._btnMoveDown.Image = global::PELTELOR.ElreVia.DeviceCommunicationEditor.Properties.Resources.Download;
            resources.ApplyResources(this._btnMoveDown, "_btnMoveDown");
            this._btnMoveDown.Name = "_btnMoveDown";
            this._btnMoveDown.Click += new System.EventHandler(this._btnMoveDown_Click);
            // 
            // _btnMoveUp
            // 
            this._btnMoveUp.Image = global::PELTELOR.ElreVia.DeviceCommunicationEditor.Properties.Resources.Upload;
            resources.ApplyResources(this._btnMoveUp, "_btnMoveUp");
            this._btnMoveUp.Name = "_btnMoveUp";
            this._btnMoveUp.Click += new System.EventHandler(this._btnMoveUp_Click);
            // 
            // _panel
            // 
            resources.ApplyResources(this._panel, "_panel");
            this._panel.Name = "_panel";
            // 
            // _lbInfo
            // 
            resources.ApplyResources(this._lbInfo, "_lbInfo");
            this._lbInfo.BackColor = System.Drawing.Color.Transparent;
            this._lbInfo.Name = "_lbInfo";
            // 
            // SimpleComFavoritesDialog
            // 
            this.AcceptButton = this._okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this._cancelButton;
            this.Controls.Add(this._lbInfo);
            this.Controls.Add(this._panel);
            this.Controls.Add(this._toolStrip);
            this.Controls.Add(this._okButton);
            this.Controls.Add(this._cancelButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SimpleComFavoritesDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this._toolStrip.ResumeLayout(false);
            this._toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button _okButton;
        private System.Windows.Forms.Button _cancelButton;
        private System.Windows.Forms.ToolStrip _toolStrip;
        private System.Windows.Forms.ToolStripButton _btnDelete;
        private System.Windows.Forms.ToolStripButton _btnMoveDown;
        private System.Windows.Forms.ToolStripButton _btnMoveUp;
        private System.Windows.Forms.Panel _panel;
        private System.Windows.Forms.ToolStripButton _btnAdd;
        private System.Windows.Forms.Label _lbInfo;
    }
}
