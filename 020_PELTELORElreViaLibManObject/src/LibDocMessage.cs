/*
 * Wraps fixed message data for the library documentation view: project handle, object guid, text
 * and severity are set once. Its position values are constants, so no text span is marked, and
 * ToString returns only the text.
 */
namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using PELTELOR.ElreVia.Core.Messages;

	/// <summary>
	/// A message of the creation of a library documentation.
	/// </summary>
	internal class LibDocMessage : IMessage3
	{
		internal LibDocMessage(int nProjectHandle, Guid objectGuid, string stText, Severity severity)
		{
			ProjectHandle = nProjectHandle;
			ObjectGuid = objectGuid;
			Text = stText;
			Severity = severity;
		}

		public int ProjectHandle { get; }

		public Guid ObjectGuid { get; }

		public long Position => -1;

		public short PositionOffset => 0;

		public short Length => 0;

		public string Text { get; }

		public Severity Severity { get; }

		public override string ToString()
		{
			return Text;
		}
	}
}
