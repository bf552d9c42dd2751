/*
 * A message that points into a task configuration. It copies the configuration's project handle
 * and object guid at construction and carries the text, severity, position and length for the
 * message view.
 */
using System;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.TaskConfigObject
{
	/// <summary>A message about a task configuration, at a position of its editor.</summary>
	internal class TaskConfigMessage : IMessage
	{
		public TaskConfigMessage(ITaskConfigObject7 tco, string stText, Severity severity, long lPosition, int nLength)
		{
			ProjectHandle = tco.MetaObject.ProjectHandle;
			ObjectGuid = tco.MetaObject.ObjectGuid;
			Text = stText;
			Severity = severity;
			Position = lPosition;
			// The Length property is a short, so the int length is narrowed here, while
			// PositionOffset is always 0.
			Length = (short)nLength;
		}

		public int ProjectHandle { get; private set; }
		public Guid ObjectGuid { get; private set; }
		public long Position { get; private set; }
		public short PositionOffset { get { return 0; } }
		public short Length { get; private set; }
		public string Text { get; private set; }
		public Severity Severity { get; private set; }
	}
}
