namespace PELTELOR.ElreVia.LibManObject
{
	using System;

	/// <summary>
	/// An object of a library, as shown by the library browser.
	/// </summary>
	public interface ILibraryBrowserNode
	{
		ILibraryBrowserNode Parent { get; }

		string Name { get; }

		Guid TypeGuid { get; }

		Guid[] EmbeddedTypeGuids { get; }

		bool ProvidesLanguageModel { get; }

		bool IsHidden { get; }

		Guid ObjectGuid { get; }

		ILibraryBrowserNode[] Nodes { get; }
	}
}
