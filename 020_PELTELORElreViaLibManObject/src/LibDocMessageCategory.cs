namespace PELTELOR.ElreVia.LibManObject
{
	using System.Drawing;
	using PELTELOR.ElreVia.Core.Messages;

	/// <summary>
	/// The message view category of the library documentation.
	/// </summary>
	internal class LibDocMessageCategory : IMessageCategory
	{
		public string Text => Strings.ProgressDocCreating;

		public Icon Icon => null;
	}
}
