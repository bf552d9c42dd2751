using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.ImplementationObject;
using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.TaskConfigEditor.SystemEvents
{
	/// <summary>
	/// Asks for a system event to add and the name of its handler function, or (for a new handler
	/// of an existing event) only for the handler: its language and whether it goes below the
	/// application or to the top of the project.
	/// </summary>
	internal class AddEventDialog : Form
	{
		private readonly ComboBox _cbEvent = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 260 };
		private readonly TextBox _tbFunction = new TextBox { Width = 260 };
		private readonly ComboBox _cbLanguage = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 260 };
		private readonly CheckBox _chkApplication = new CheckBox { AutoSize = true, Checked = true };
		private readonly List<ISysEvent> _events;
		private readonly List<IImplementationObjectFactory> _factories;

		/// <summary>Picks one of the available events; the handler name defaults to "Callback" + event name.</summary>
		internal AddEventDialog(List<ISysEvent> availableEvents)
			: this(availableEvents, null, true)
		{
		}

		/// <summary>For the event given: the handler stFunctionName; bEventSelectable lets the user pick the event.</summary>
		internal AddEventDialog(ISysEvent sysEvent, string stFunctionName, bool bEventSelectable)
			: this(new List<ISysEvent> { sysEvent }, stFunctionName, bEventSelectable)
		{
		}

		private AddEventDialog(List<ISysEvent> events, string stFunctionName, bool bEventSelectable)
		{
			_events = events ?? new List<ISysEvent>();
			IEnumerable<IImplementationObjectFactory> factories = APEnvironment.CreateImplementationObjectFactories();
			_factories = factories == null ? new List<IImplementationObjectFactory>() : factories.ToList();
			Text = Helper.I18N("AddEventDialogTitle");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;

			_cbEvent.Items.AddRange(_events.Select(e => (object)(e.Eventname + " (" + e.Description + ")")).ToArray());
			_cbEvent.Enabled = bEventSelectable;
			_cbLanguage.Items.AddRange(_factories.Select(f => (object)f.Name).ToArray());
			_chkApplication.Text = Helper.I18N("AddToApplication");
			_cbEvent.SelectedIndexChanged += (s, e) =>
			{
				if (SelectedEvent != null && (string.IsNullOrEmpty(_tbFunction.Text) || _tbFunction.Tag != null))
				{
					_tbFunction.Text = "Callback" + SelectedEvent.Eventname;
					_tbFunction.Tag = true;
				}
			};
			_tbFunction.TextChanged += (s, e) => _tbFunction.Tag = null;

			TableLayoutPanel layout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(8) };
			layout.Controls.Add(new Label { Text = Helper.I18N("Event"), AutoSize = true }, 0, 0);
			layout.Controls.Add(_cbEvent, 1, 0);
			layout.Controls.Add(new Label { Text = Helper.I18N("FunctionName"), AutoSize = true }, 0, 1);
			layout.Controls.Add(_tbFunction, 1, 1);
			layout.Controls.Add(new Label { Text = Helper.I18N("Language"), AutoSize = true }, 0, 2);
			layout.Controls.Add(_cbLanguage, 1, 2);
			layout.Controls.Add(_chkApplication, 1, 3);
			Button ok = new Button { Text = Helper.I18N("OK"), DialogResult = DialogResult.OK, AutoSize = true };
			Button cancel = new Button { Text = Helper.I18N("Cancel"), DialogResult = DialogResult.Cancel, AutoSize = true };
			FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			layout.Controls.Add(buttons, 1, 4);
			Controls.Add(layout);
			AcceptButton = ok;
			CancelButton = cancel;

			if (_cbEvent.Items.Count > 0)
				_cbEvent.SelectedIndex = 0;
			if (_cbLanguage.Items.Count > 0)
				_cbLanguage.SelectedIndex = 0;
			if (stFunctionName != null)
				_tbFunction.Text = stFunctionName;
		}

		/// <summary>The chosen event (one of the target's, not a copy).</summary>
		internal ISysEvent SelectedEvent
		{
			get { return _cbEvent.SelectedIndex >= 0 ? _events[_cbEvent.SelectedIndex] : null; }
			set { _cbEvent.SelectedIndex = _events.IndexOf(value); }
		}

		internal string FunctionName
		{
			get { return _tbFunction.Text.Trim(); }
			set { _tbFunction.Text = value; }
		}

		/// <summary>The language of the new handler.</summary>
		internal IImplementationObjectFactory Factory
		{
			get { return _cbLanguage.SelectedIndex >= 0 ? _factories[_cbLanguage.SelectedIndex] : null; }
		}

		/// <summary>True: the handler goes below the application; false: to the top of the project.</summary>
		internal bool AddToApplication
		{
			get { return _chkApplication.Checked; }
			set { _chkApplication.Checked = value; }
		}

		/// <summary>OK only with an event and a valid identifier as handler name.</summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (DialogResult == DialogResult.OK && (SelectedEvent == null || !Helper.CheckIdentifier(FunctionName)))
			{
				APEnvironment.MessageService.Error(Helper.I18N("InvalidFunctionName"), "SysEventErrors");
				e.Cancel = true;
			}
			base.OnFormClosing(e);
		}
	}
}
