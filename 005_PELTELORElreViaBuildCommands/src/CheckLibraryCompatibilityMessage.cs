using System;
using PELTELOR.ElreVia.Core.Messages;

namespace PELTELOR.ElreVia.BuildCommands
{
	/// <summary>
	/// A plain text line of the library compatibility check (its start and its end).
	/// </summary>
	public class CheckLibraryCompatibilityMessage : IMessage
	{
		private readonly string _stText;

		public CheckLibraryCompatibilityMessage(string stText)
		{
			_stText = stText;
		}

		public int ProjectHandle
		{
			get { return -1; }
		}

		public Guid ObjectGuid
		{
			get { return Guid.Empty; }
		}

		public long Position
		{
			get { return 0; }
		}

		public short PositionOffset
		{
			get { return 0; }
		}

		public short Length
		{
			get { return 0; }
		}

		public string Text
		{
			get { return _stText; }
		}

		public Severity Severity
		{
			get { return Severity.Information; }
		}
	}
}
