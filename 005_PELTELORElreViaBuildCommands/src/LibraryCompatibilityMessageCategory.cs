/*
 * A message category for the library compatibility check. Its text is looked up by key in the
 * Strings resources on each read, and it has no icon.
 */
using System.Drawing;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Messages;

namespace PELTELOR.ElreVia.BuildCommands
{
	/// <summary>
	/// The messages of the library compatibility check.
	/// </summary>
	[TypeGuid("{2E7B6F1C-4D85-4A39-B0C2-8F61D3A5E947}")]
	public class LibraryCompatibilityMessageCategory : IMessageCategory
	{
		public string Text
		{
			get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "LibraryCompatibilityCategory_Text"); }
		}

		public Icon Icon
		{
			get { return null; }
		}
	}
}
