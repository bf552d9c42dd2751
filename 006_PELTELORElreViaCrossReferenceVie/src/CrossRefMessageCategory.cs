/*
 * Supplies the message category and a plain-text message type for cross reference output.
 * CrossRefMessageCategory is a shared instance, created lazily, with a localized caption and no
 * icon. CrossRefMessage carries only its text and reports fixed values: project handle -1, an
 * empty object guid, position and length 0, and Text severity.
 */
using PELTELOR.ElreVia.Core.Messages;
using System;
using PELTELOR.ElreVia.Core.Components;
using System.Drawing;

namespace PELTELOR.ElreVia.CrossReferenceView
{
	[TypeGuidAttribute("{DB15110A-84B2-413B-95B1-EC4B2A969539}")]
	public class CrossRefMessageCategory : IMessageCategory
	{
		static private CrossRefMessageCategory _singelton;

		public Icon Icon
		{
			get{ return null; }
		}

		public string Text
		{
			get{ return Strings.CrossReferences; }
		}

		static public CrossRefMessageCategory Instance
		{
			get
			{
				// The shared instance is created on first access, without any locking.
				if (_singelton == null)
				{
					_singelton = new CrossRefMessageCategory();
				}

				return _singelton;
			}
		}
	}

	public class CrossRefMessage : IMessage
	{
		private string _text;

		public CrossRefMessage(string text)
		{
			_text = text;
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
			get { return _text; }
		}

		public Severity Severity
		{
			get { return Severity.Text; }
		}
	}
}
