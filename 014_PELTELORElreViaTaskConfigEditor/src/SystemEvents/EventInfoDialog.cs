/*
 * Builds a small dialog that lists one system event's name, description, component and event ids,
 * parameter data, library and handler name; the same text stays readable through Info after
 * construction.
 */
using System.Windows.Forms;
using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.TaskConfigEditor.SystemEvents
{
	/// <summary>
	/// Shows what is known of a system event: names, ids, parameter structure, library, handler.
	/// </summary>
	internal class EventInfoDialog : Form
	{
		internal EventInfoDialog(ISysEvent sysEvent)
		{
			Text = Helper.I18N("EventInfoDialogTitle");
			StartPosition = FormStartPosition.CenterParent;
			Width = 420;
			Height = 300;
			MinimizeBox = MaximizeBox = false;
			// Lines are joined with CR LF because a multiline TextBox only breaks lines there.
			Info = string.Join("\r\n", new[]
			{
				Helper.I18N("Event") + " " + sysEvent.Eventname,
				Helper.I18N("ColumnDescription") + ": " + sysEvent.Description,
				"Component: " + sysEvent.ComponentId + ", Event: " + sysEvent.EventId,
				"Parameter: " + sysEvent.ParameterId + " " + sysEvent.ParameterVersion + " (" + sysEvent.ParameterStruct + ")",
				Helper.I18N("ColumnLibrary") + ": " + sysEvent.Library,
				Helper.I18N("FunctionName") + " " + sysEvent.FunctionToCallName
			});
			TextBox tbInfo = new TextBox { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, Text = Info, ScrollBars = ScrollBars.Vertical };
			Button ok = new Button { Text = Helper.I18N("OK"), DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
			Controls.Add(tbInfo);
			Controls.Add(ok);
			AcceptButton = ok;
			// Enter and Escape both press the single OK button, so the dialog closes with
			// DialogResult.OK either way.
			CancelButton = ok;
		}

		/// <summary>The text the dialog shows.</summary>
		internal string Info { get; private set; }
	}
}
