namespace PELTELOR.ElreVia.LibManObject
{
	using System.Collections.Generic;
	using System.Linq;
	using PELTELOR.ElreVia.Core;

	/// <summary>
	/// The installed libraries with the objects that their browser caches tell.
	/// </summary>
	internal class LibraryBrowser : ILibraryBrowser
	{
		private readonly Dictionary<IManagedLibrary, ILibraryBrowserNode[]> _nodes = new Dictionary<IManagedLibrary, ILibraryBrowserNode[]>();

		internal LibraryBrowser(IManagedLibrary[] libraries, IProgressCallback callback)
		{
			Libraries = libraries;
			callback?.NextTask("Library browser", libraries.Length, "libraries");
			foreach (IManagedLibrary library in libraries)
			{
				if (callback != null && callback.Aborting)
					break;
				var managedLibrary = library as ManagedLibrary;
				LibraryBrowserLibrary browserLibrary = managedLibrary != null && managedLibrary.IsCompiledLibrary()
					? LibraryBrowserLibrary.TryLoad(managedLibrary.Path) : null;
				_nodes[library] = browserLibrary?.Nodes.ToArray<ILibraryBrowserNode>();
				callback?.TaskProgress(library.DisplayName);
			}
			callback?.Finish();
		}

		public IManagedLibrary[] Libraries { get; }

		public ILibraryBrowserNode[] GetNodes(IManagedLibrary library)
		{
			return library != null && _nodes.TryGetValue(library, out ILibraryBrowserNode[] nodes) ? nodes : null;
		}
	}
}
