// Stand-in for the IDE's wizard dialog base (PELTELOR.ElreVia.ControlsContrib.Forms): a form around a
// WizardControl whose button clicks and page changes come to the overridable handlers.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using PELTELOR.ElreVia.ControlsContrib.Controls;

namespace PELTELOR.ElreVia.ControlsContrib.Forms
{
    public class WizardDialog : Form
    {
        protected WizardControl wizardControl;

        public WizardDialog()
        {
            wizardControl = new WizardControl();
            wizardControl.NextClick += (s, e) => OnNextClick(s, e);
            wizardControl.BackClick += (s, e) => OnBackClick(s, e);
            wizardControl.FinishClick += (s, e) => OnFinishClick(s, e);
            wizardControl.CancelClick += (s, e) => OnCancelClick(s, e);
            wizardControl.WizardPageEnter += (s, e) => OnWizardPageEnter((WizardPage)s, wizardControl);
            Controls.Add(wizardControl);
            StartPosition = FormStartPosition.CenterParent;
            Size = new System.Drawing.Size(520, 400);
        }

        /// <summary>The wizard in the dialog (tests and the host program drive it like the buttons).</summary>
        public WizardControl Wizard => wizardControl;

        protected virtual void OnNextClick(object sender, CancelEventArgs e) { }

        protected virtual void OnBackClick(object sender, CancelEventArgs e) { }

        /// <summary>Closes with OK unless the handler keeps the dialog open (DialogResult None).</summary>
        protected virtual void OnFinishClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        protected virtual void OnCancelClick(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        protected virtual void OnWizardPageEnter(WizardPage wp, WizardControl wc) { }
    }
}
