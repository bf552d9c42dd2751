namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    using System.Windows.Forms;

    /// <summary>
    /// The "don't ask again" check box that a prompt shows below its text.
    /// </summary>
    internal class DontAskAgainControl : UserControl
    {
        public DontAskAgainControl()
        {
            this.DontAskAgain = new CheckBox { Text = Strings.DontAskAgain, Dock = DockStyle.Fill, AutoSize = true };
            this.Controls.Add(this.DontAskAgain);
            this.Height = this.DontAskAgain.PreferredSize.Height + 4;
        }

        internal CheckBox DontAskAgain { get; }
    }
}
