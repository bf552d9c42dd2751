/*
 * Lets the user set up or edit one breakpoint and, on OK, turns the entries into a BP. Initialize
 * must be called first: it records the application, the breakpoint being edited and whether it is
 * a data breakpoint, and fills the controls from a BP. Accept, run by the OK button, checks the
 * entries, shows all errors together and keeps the dialog open when any is found. Otherwise it
 * writes the settings into the edited BP or a new one and exposes the result as Breakpoint.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.Breakpoints
{
    /// <summary>
    /// The dialog of a new or edited breakpoint: the condition (which must be BOOL), the hit count,
    /// the instances and, for a data breakpoint, the variable (within the device's limits of size
    /// and count). OK is refused with the messages of what does not fit.
    /// </summary>
    internal class BreakpointDialog : Form
    {
        private readonly TextBox _dataTextBox = new TextBox { Dock = DockStyle.Top };
        private readonly TextBox _conditionTextBox = new TextBox { Dock = DockStyle.Top };
        private readonly ComboBox _hitCountConditionComboBox = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        /// <summary>
        /// The maximum of int.MaxValue lets HitCount cast the value back to int without overflow,
        /// and the default minimum of 0 keeps counts non-negative.
        /// </summary>
        private readonly NumericUpDown _hitCountUpDown = new NumericUpDown { Dock = DockStyle.Top, Maximum = int.MaxValue };
        private readonly TextBox _instanceTextBox = new TextBox { Dock = DockStyle.Top };
        /// <summary>
        /// Checked by default, so a new breakpoint is proposed as enabled.
        /// </summary>
        private readonly CheckBox _enableCheckBox = new CheckBox { Dock = DockStyle.Top, Text = Strings.EnableBreakpointCommandName, Checked = true };
        private ObjectId _application;
        /// <summary>
        /// The breakpoint being edited, or null for a new one; Accept reuses it and leaves it out
        /// when counting data breakpoints.
        /// </summary>
        private IBP _template;
        private bool _bDataBreakpoint;

        public BreakpointDialog()
        {
            Text = Strings.BreakpointViewCaption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Width = 420;
            Height = 300;
            // The names are listed in enum value order, and the combo index is used as the
            // HitCountCondition value in both directions.
            _hitCountConditionComboBox.Items.AddRange(Enum.GetNames(typeof(HitCountCondition)));
            _hitCountConditionComboBox.SelectedIndex = 0;
            Button ok = new Button { Text = "OK", Dock = DockStyle.Bottom };
            Button cancel = new Button { Text = "Cancel", Dock = DockStyle.Bottom, DialogResult = DialogResult.Cancel };
            // OK has no DialogResult of its own, so the dialog closes only when Accept succeeds.
            ok.Click += (s, e) => { if (Accept()) DialogResult = DialogResult.OK; };
            AcceptButton = ok;
            CancelButton = cancel;
            // Top-docked controls stack in reverse of the order they are added, so this list reads
            // from the bottom up: the Location label and data box end up at the top and the enable
            // box lowest, each label sitting above its control.
            Controls.AddRange(new Control[] { _enableCheckBox, _instanceTextBox, new Label { Text = Strings.InstancePath, Dock = DockStyle.Top },
                _hitCountUpDown, _hitCountConditionComboBox, new Label { Text = Strings.HitCountCondition, Dock = DockStyle.Top },
                _conditionTextBox, new Label { Text = Strings.Condition, Dock = DockStyle.Top },
                _dataTextBox, new Label { Text = Strings.Location, Dock = DockStyle.Top }, ok, cancel });
        }

        /// <summary>Prepares the dialog for the application's breakpoint (or a new one at no statement when null).</summary>
        public void Initialize(ObjectId application, IBP breakpoint, bool bDataBreakpoint, bool bEdit)
        {
            _application = application;
            _template = breakpoint;
            _bDataBreakpoint = bDataBreakpoint;
            // The variable box can only be edited for a data breakpoint.
            _dataTextBox.Enabled = bDataBreakpoint;
            // Only a BP fills the controls; a null or other breakpoint leaves the defaults.
            if (breakpoint is BP bp)
            {
                _dataTextBox.Text = bp.Data ?? string.Empty;
                _conditionTextBox.Text = bp.Condition ?? string.Empty;
                _hitCountConditionComboBox.SelectedIndex = (int)bp.HitCountCondition;
                _hitCountUpDown.Value = bp.HitCount;
                // The paths are shown joined by "; " and read back by AllInstancePaths, which
                // trims each one.
                _instanceTextBox.Text = string.Join("; ", bp.InstancePaths);
                // A new breakpoint is always checked, and an edited one shows whether it is
                // enabled.
                _enableCheckBox.Checked = !bEdit || bp.IsEnabled;
            }
        }

        /// <summary>The variable of a data breakpoint.</summary>
        public string DataVariable { get => _dataTextBox.Text; set => _dataTextBox.Text = value; }
        public string Condition { get => _conditionTextBox.Text; set => _conditionTextBox.Text = value; }
        public HitCountCondition HitCountCondition { get => (HitCountCondition)_hitCountConditionComboBox.SelectedIndex; set => _hitCountConditionComboBox.SelectedIndex = (int)value; }
        public int HitCount { get => (int)_hitCountUpDown.Value; set => _hitCountUpDown.Value = value; }
        /// <summary>The instance paths, separated by ';' (none: every instance).</summary>
        public string InstancePaths { get => _instanceTextBox.Text; set => _instanceTextBox.Text = value; }

        public bool EnableImmediately { get => _enableCheckBox.Checked; set => _enableCheckBox.Checked = value; }

        /// <summary>
        /// Splits on ';', trims each part and drops empty ones: "a.b; ;c " gives ["a.b","c"]. An
        /// empty box gives no paths, which means every instance.
        /// </summary>
        public string[] AllInstancePaths
            => _instanceTextBox.Text.Split(';').Select(p => p.Trim()).Where(p => p.Length > 0).ToArray();

        /// <summary>The breakpoint of the dialog's settings (after OK).</summary>
        public IBP Breakpoint { get; private set; }

        /// <summary>Checks the settings and builds the breakpoint; false with the messages shown when they do not fit.</summary>
        public bool Accept()
        {
            // Every check adds to this list so that all problems are shown in one message.
            LList<string> errors = new LList<string>();
            // Without an application the GUID is empty, and the variable lookup and the count use
            // Guid.Empty.
            Guid applicationGuid = _application?.ObjectGuid ?? Guid.Empty;
            int nSize = 0;
            // A data breakpoint must name a known variable, not exceed the device's size limit and
            // stay within its count limit, and only the first of these to fail is reported. The
            // count leaves out the edited breakpoint: with a limit of 2 and two other data
            // breakpoints a new one fails, but editing one of the two passes.
            if (_bDataBreakpoint)
            {
                IVarRef varRef = APEnvironment.LanguageModelMgr.GetVarReference(applicationGuid, DataVariable);
                nSize = varRef?.AddressInfo?.Size ?? 0;
                if (varRef == null)
                    errors.Add(Strings.BPCond_VarUnknown);
                else if (nSize > Common.GetDataBreakpointSize(_application.ProjectHandle, applicationGuid))
                    errors.Add(string.Format(Strings.DataBreakpointTooLarge, DataVariable, Common.GetDataBreakpointSize(_application.ProjectHandle, applicationGuid)));
                else if (APEnvironment.BPMgr.GetBreakpoints(applicationGuid).Count(b => (b as IBP5)?.IsDataBreakpoint() == true && b != _template)
                    >= Common.GetDataBreakpointCount(_application.ProjectHandle, applicationGuid))
                    errors.Add(string.Format(Strings.TooManyDataBreakpoints, Common.GetDataBreakpointCount(_application.ProjectHandle, applicationGuid)));
            }
            else if (_template == null)
                errors.Add(Strings.NoBreakpointAtCursor);
            // The condition is checked only when everything else passed and it is not blank; the
            // edited breakpoint's object gives its scope, and a new breakpoint has none.
            if (errors.Count == 0 && !string.IsNullOrWhiteSpace(Condition))
                ConditionalBreakpoint.ValidateCondition(applicationGuid, _bDataBreakpoint,
                    _template != null ? new ObjectId(_template.ProjectHandle, _template.ObjectGuid) : null, Condition, errors);
            if (errors.Count > 0)
            {
                APEnvironment.MessageService.Error(string.Join(Environment.NewLine, errors));
                return false;
            }

            // An edited BP is changed in place, so the object already in the manager's list takes
            // the new settings. Otherwise a new BP is made with no object and position -1.
            BP bp = _template as BP ?? new BP(applicationGuid, _application?.ProjectHandle ?? -1, Guid.Empty, -1, 0);
            if (_bDataBreakpoint && _template == null)
                bp = new BP(applicationGuid, _application.ProjectHandle, Guid.Empty, -1, 0);
            // A statement breakpoint gets null Data, so IsDataBreakpoint is false for it.
            bp.Data = _bDataBreakpoint ? DataVariable : null;
            // The size comes from the variable's address info and is 0 for a statement breakpoint.
            bp.DataSize = nSize;
            // A blank condition is stored as null, and any other condition is trimmed.
            bp.Condition = string.IsNullOrWhiteSpace(Condition) ? null : Condition.Trim();
            bp.HitCountCondition = HitCountCondition;
            bp.HitCount = HitCount;
            bp.InstancePaths = AllInstancePaths;
            Breakpoint = bp;
            return true;
        }
    }
}
