namespace PELTELOR.ElreVia.LibManObject
{
	using System.Drawing;
	using PELTELOR.ElreVia.Core.Messages;

	/// <summary>
	/// The message view category of the library manager.
	/// </summary>
	internal class LibManObjectMessageCategory : IMessageCategory
	{
		internal static readonly LibManObjectMessageCategory Singleton = new LibManObjectMessageCategory();

		public string Text => Strings.LibManObjectName;

		public Icon Icon => null;
	}
}
