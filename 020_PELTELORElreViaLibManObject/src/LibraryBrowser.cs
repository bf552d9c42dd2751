namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using PELTELOR.ElreVia.Core;
	using PELTELOR.ElreVia.Core.LanguageModel;

	/// <summary>
	/// The installed libraries with their objects: those that the browser cache of a compiled library
	/// tells, else those of the library project (opened read-only for it, unless it is open), read
	/// when they are first asked for.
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
				if (browserLibrary != null)
					_nodes[library] = browserLibrary.Nodes.ToArray<ILibraryBrowserNode>();
				callback?.TaskProgress(library.DisplayName);
			}
			callback?.Finish();
		}

		public IManagedLibrary[] Libraries { get; }

		public ILibraryBrowserNode[] GetNodes(IManagedLibrary library)
		{
			if (library == null || !Libraries.Contains(library))
				return null;
			if (!_nodes.TryGetValue(library, out ILibraryBrowserNode[] nodes))
				_nodes[library] = nodes = ReadLibraryProject(library as ManagedLibrary);
			return nodes;
		}

		/// <summary>
		/// The objects of the library project; null if it cannot be opened.
		/// </summary>
		private static ILibraryBrowserNode[] ReadLibraryProject(ManagedLibrary library)
		{
			if (library?.Path == null)
				return null;
			IProject project = APEnvironment.Engine.Projects.GetProjectByPath(library.Path);
			bool bOpened = project == null;
			try
			{
				if (bOpened)
					project = APEnvironment.Engine.Projects.OpenProject(library.Path, new[] { ProjectAttributes.Library, ProjectAttributes.ReadOnly });
				IPreCompileContext pcc = null;
				foreach (Guid objectGuid in APEnvironment.ObjectMgr.GetAllObjects(project.Handle))
				{
					if (APEnvironment.LanguageModelMgr.FindSignature(objectGuid, out pcc) != null)
						break;
				}
				return new LibraryBrowserLibrary(project.Handle, pcc, library.Title).Nodes.ToArray<ILibraryBrowserNode>();
			}
			catch (Exception)
			{
				return null;
			}
			finally
			{
				if (bOpened)
					project?.Close();
			}
		}
	}
}
