namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using PELTELOR.ElreVia.Core.Messages;

	/// <summary>
	/// A message of the repository consistency check in the message view.
	/// </summary>
	internal class ConsistenceCheckMessage : IMessage3
	{
		public int ProjectHandle => -1;

		public Guid ObjectGuid => Guid.Empty;

		public long Position => -1;

		public short PositionOffset => 0;

		public short Length => 0;

		public string Text { get; set; }

		public Severity Severity { get; set; }

		/// <summary>
		/// The finding; its path is the corrupt library folder, if any.
		/// </summary>
		internal MessageProvider MessageProvider { get; set; }

		internal RepositoryConsistencyChecker RepositoryConsistencyChecker { get; set; }

		public override string ToString()
		{
			return Text;
		}
	}
}
