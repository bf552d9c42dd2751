namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using PELTELOR.ElreVia.Core;
	using PELTELOR.ElreVia.Core.Components;
	using PELTELOR.ElreVia.Core.Objects;

	/// <summary>
	/// Loads libraries and placeholders into the library manager of an application (or the pool
	/// library manager at the top of the project) and resolves placeholders.
	/// </summary>
	[TypeGuid("{E2A4C6F8-1B3D-4E5F-8A7C-9D0B2F4E6A81}")]
	public class LibraryLoader : ILibraryLoader12
	{
		/// <summary>
		/// Type guid of the default placeholder resolver.
		/// </summary>
		public Guid DefaultPlaceholderResolverTypeGuid => new Guid("{b303f5ce-75ff-4668-a777-7da8debb449c}");

		public ILibraryResolutionContext CreateResolutionContext()
		{
			return new LibraryResolutionContext();
		}

		public static ELoadLibraryParameters CreateELoadLibraryParameters(bool bSystemLibrary, bool bLinkAllContent)
		{
			ELoadLibraryParameters result = ELoadLibraryParameters.None;
			if (bSystemLibrary)
				result |= ELoadLibraryParameters.SystemLibrary;
			if (bLinkAllContent)
				result |= ELoadLibraryParameters.LinkAllContent;
			return result;
		}

		#region Display names

		public bool ParseDisplayName(string stDisplayName, out string stTitle, out string stVersion, out string stCompany)
		{
			stVersion = null;
			if (stDisplayName == null || !InternalDisplayNameParser.ParseDisplayName(stDisplayName, out stTitle, out ILibraryVersion version, out stCompany))
			{
				stTitle = stCompany = null;
				return false;
			}
			stTitle = stTitle.Trim();
			stCompany = stCompany?.Trim();
			stVersion = version.ToString();
			return true;
		}

		/// <summary>
		/// Display names of the libraries with this title (and company, if given) that the library
		/// manager of the application references.
		/// </summary>
		public string[] GetReferencedLibraries(int nProjectHandle, Guid applicationGuid, string stTitle, string stCompany)
		{
			ILibManObject libManObject = GetLibManObject(nProjectHandle, applicationGuid, false);
			if (libManObject == null)
				return new string[0];
			var result = new List<string>();
			foreach (ILibManItem item in libManObject.GetAllLibraries(false))
			{
				string stName = item is IPlaceholderLibManItem placeholder ? placeholder.EffectiveResolution?.DisplayName ?? placeholder.DefaultResolution : item.Name;
				if (stName != null && ParseDisplayName(stName, out string stItemTitle, out _, out string stItemCompany)
					&& string.Equals(stItemTitle, stTitle?.Trim(), StringComparison.OrdinalIgnoreCase)
					&& (string.IsNullOrEmpty(stCompany) || string.Equals(stItemCompany, stCompany.Trim(), StringComparison.OrdinalIgnoreCase)))
					result.Add(stName);
			}
			return result.ToArray();
		}

		#endregion

		#region Loading

		public string LoadLibrary(string stDisplayName, int nProjectHandle, Guid applicationGuid, bool bSystemLibrary)
		{
			return LoadLibraryInternal(stDisplayName, nProjectHandle, applicationGuid, CreateELoadLibraryParameters(bSystemLibrary, false));
		}

		/// <summary>
		/// Adds the library to the library manager of the application, unless it is there already,
		/// and loads the libraries of the library manager. Returns the display name, or null if
		/// there is no library manager.
		/// </summary>
		public string LoadLibraryInternal(string stDisplayName, int nProjectHandle, Guid applicationGuid, ELoadLibraryParameters eParameters)
		{
			if (string.IsNullOrEmpty(stDisplayName))
				throw new ArgumentNullException(nameof(stDisplayName));
			string stResult = null;
			ModifyLibManObject(nProjectHandle, applicationGuid, libManObject =>
			{
				ILibManItem existing = libManObject.GetAllLibraries(false).FirstOrDefault(i => !(i is IPlaceholderLibManItem) && DisplayNameComparer.Singleton.Equals(i.Name, stDisplayName));
				if (existing == null)
				{
					var item = new ManagedLibManItem(stDisplayName);
					ApplyParameters(item, eParameters);
					IManagedLibrary library = item.ManagedLibrary;
					item.Namespace = DefaultNamespaceOf(library, stDisplayName);
					libManObject.Add(item);
				}
				stResult = stDisplayName;
				return existing == null;
			});
			if (stResult != null)
				LoadLibraries(GetLibManObject(nProjectHandle, applicationGuid, false));
			return stResult;
		}

		/// <summary>
		/// Loads the libraries that the library managers of the project reference.
		/// </summary>
		internal void LoadReferencedLibraries(int nProjectHandle)
		{
			foreach (Guid objectGuid in APEnvironment.ObjectMgr.GetAllObjects(nProjectHandle))
			{
				IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, objectGuid);
				if (typeof(ILibManObject).IsAssignableFrom(mos.ObjectType))
					LoadLibraries(APEnvironment.ObjectMgr.GetObjectToRead(nProjectHandle, objectGuid).Object as ILibManObject);
			}
		}

		/// <summary>
		/// Loads the libraries of the library manager with their dependencies; one that cannot be
		/// loaded is left out.
		/// </summary>
		private static void LoadLibraries(ILibManObject libManObject)
		{
			foreach (ILibManItem item in libManObject.GetAllLibraries(true))
				item.TryLoad();
		}

		/// <summary>
		/// Opens the installed library as a read-only library project that provides a language
		/// model, unless it is open. Its id is the project handle, as for a temporary library.
		/// </summary>
		internal static void LoadLibraryProject(IManagedLibrary library)
		{
			string stPath = APEnvironment.ManagedLibraryMgr.GetFilePath(library);
			if (APEnvironment.Engine.Projects.GetProjectByPath(stPath) != null)
				return;
			var attributes = new List<Guid> { ProjectAttributes.Library, ProjectAttributes.ProvidesLanguageModel, ProjectAttributes.ReadOnly };
			if (ProjectStructureHelper.IsCompiledLibrary(stPath))
				attributes.Add(ProjectAttributes.CompiledLibrary);
			APEnvironment.Engine.Projects.OpenProject(stPath, attributes.ToArray());
		}

		public string LoadPlaceholderLibrary(string stPlaceholderName, string stDefaultResolution, int nProjectHandle, Guid applicationGuid, Guid resolverGuid, bool bSystemLibrary)
		{
			return LoadPlaceholderLibraryInternal(stPlaceholderName, stDefaultResolution, nProjectHandle, applicationGuid, resolverGuid, CreateELoadLibraryParameters(bSystemLibrary, false));
		}

		/// <summary>
		/// Adds the placeholder to the library manager of the application, unless it is there already.
		/// Returns the display name it resolves to, or null.
		/// </summary>
		public string LoadPlaceholderLibraryInternal(string stPlaceholderName, string stDefaultResolution, int nProjectHandle, Guid applicationGuid, Guid resolverGuid, ELoadLibraryParameters eParameters)
		{
			if (string.IsNullOrEmpty(stPlaceholderName))
				throw new ArgumentNullException(nameof(stPlaceholderName));
			if (resolverGuid == Guid.Empty)
				resolverGuid = DefaultPlaceholderResolverTypeGuid;
			string stResult = null;
			ModifyLibManObject(nProjectHandle, applicationGuid, libManObject =>
			{
				bool bAdd = Common.FindPlaceholderLibraryInLibMan(nProjectHandle, libManObject.MetaObject.ObjectGuid, stPlaceholderName, resolverGuid) == null
					&& !libManObject.GetAllLibraries(false).OfType<IPlaceholderLibManItem>().Any(p => string.Equals(p.PlaceholderName, stPlaceholderName, StringComparison.OrdinalIgnoreCase));
				if (bAdd)
				{
					var item = new PlaceholderLibManItem(stPlaceholderName, stDefaultResolution, resolverGuid);
					ApplyParameters(item, eParameters);
					item.Namespace = DefaultNamespaceOf(stDefaultResolution) ?? Common.MakeValidIdentifier(stPlaceholderName);
					libManObject.Add(item);
				}
				stResult = ResolvePlaceholderLibrary(nProjectHandle, applicationGuid, stPlaceholderName, stDefaultResolution, true, resolverGuid, out _, out _);
				return bAdd;
			});
			return stResult;
		}

		public void UnloadSystemLibrary(string stDisplayName, int nProjectHandle, Guid applicationGuid)
		{
			ModifyLibManObject(nProjectHandle, applicationGuid, libManObject =>
			{
				ILibManItem item = libManObject.GetAllLibraries(false).FirstOrDefault(i => !(i is IPlaceholderLibManItem) && DisplayNameComparer.Singleton.Equals(i.Name, stDisplayName));
				if (item != null)
					libManObject.Remove(item);
				return item != null;
			});
		}

		public void UnloadSystemPlaceholderLibrary(string stPlaceholderName, int nProjectHandle, Guid applicationGuid, Guid resolverGuid)
		{
			ModifyLibManObject(nProjectHandle, applicationGuid, libManObject =>
			{
				ILibManItem item = libManObject.GetAllLibraries(false).OfType<IPlaceholderLibManItem>()
					.FirstOrDefault(p => string.Equals(p.PlaceholderName, stPlaceholderName, StringComparison.OrdinalIgnoreCase));
				if (item != null)
					libManObject.Remove(item);
				return item != null;
			});
		}

		/// <summary>
		/// Opens the library file as a read-only library project of its own, for reading its contents.
		/// Returns the id to unload it with.
		/// </summary>
		public string LoadTemporaryLibrary(IManagedLibrary library, string stPath, out IFileReference fileReference)
		{
			IProject project = APEnvironment.Engine.Projects.OpenProject(stPath, new[] { ProjectAttributes.Library, ProjectAttributes.ProvidesLanguageModel, ProjectAttributes.ReadOnly });
			fileReference = new FileReference(stPath);
			return project.Handle.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		public void UnloadTemporaryLibrary(string stId)
		{
			if (int.TryParse(stId, out int nHandle))
				APEnvironment.Engine.Projects.GetProjectByHandle(nHandle)?.Close();
		}

		private static void ApplyParameters(LibManItem item, ELoadLibraryParameters eParameters)
		{
			item.SystemLibrary = (eParameters & ELoadLibraryParameters.SystemLibrary) != 0;
			item.LinkAllContent = (eParameters & ELoadLibraryParameters.LinkAllContent) != 0;
		}

		/// <summary>
		/// The namespace of an item that references a library: the installed library's default
		/// namespace, else the title of the display name.
		/// </summary>
		internal static string DefaultNamespaceOf(IManagedLibrary library, string stDisplayName)
		{
			return library != null ? Common.GetDefaultNamespace(library) : DefaultNamespaceOf(stDisplayName);
		}

		private static string DefaultNamespaceOf(string stDisplayName)
		{
			if (stDisplayName == null || !InternalDisplayNameParser.ParseDisplayName(stDisplayName, out string stTitle, out _, out _))
				return null;
			return Common.MakeValidIdentifier(stTitle.Trim());
		}

		#endregion

		#region Placeholders

		public string ResolvePlaceholderLibrary(int nProjectHandle, Guid applicationGuid, string stPlaceholderName, string stDefaultResolution, bool bConsiderRedirection, Guid resolverGuid,
			out string stResolutionInfo, out bool bHasBeenRedirected)
		{
			return ResolvePlaceholderLibrary(nProjectHandle, applicationGuid, stPlaceholderName, stDefaultResolution, bConsiderRedirection, resolverGuid,
				out stResolutionInfo, out bHasBeenRedirected, out _);
		}

		/// <summary>
		/// Resolves a placeholder for the application: the redirection of its library manager (or of
		/// the pool), then the library profile for the compiler version in use, then the second-level
		/// resolutions, then the default resolution. A resolution with the version "*" gives the
		/// newest installed version; the result with the "*" kept is returned as well.
		/// </summary>
		public string ResolvePlaceholderLibrary(int nProjectHandle, Guid applicationGuid, string stPlaceholderName, string stDefaultResolution, bool bConsiderRedirection, Guid resolverGuid,
			out string stResolutionInfo, out bool bHasBeenRedirected, out string stResultWithPreservedAsterisk)
		{
			bHasBeenRedirected = false;
			string stResolution = null;
			stResolutionInfo = null;
			if (bConsiderRedirection)
			{
				foreach (Guid guid in new[] { applicationGuid, Guid.Empty }.Distinct())
				{
					if (GetLibManObject(nProjectHandle, guid, false) is ILibManObject5 libMan5 && libMan5.PlaceholderRedirection != null)
					{
						stResolution = libMan5.PlaceholderRedirection.GetRedirectedPlaceholderResolution(stPlaceholderName);
						if (stResolution != null)
						{
							bHasBeenRedirected = true;
							stResolutionInfo = "Redirection";
							break;
						}
					}
				}
			}
			if (stResolution == null)
			{
				ILibraryProfileEntry entry = APEnvironment.ManagedLibraryMgr.LibraryProfileMgr.Resolve(stPlaceholderName);
				if (entry != null)
				{
					stResolution = entry.Resolution;
					stResolutionInfo = "Profile";
				}
			}
			if (stResolution == null)
			{
				foreach (ISecondLevelPlaceholderResolution resolution in APEnvironment.CreateSecondLevelPlaceholderResolutions() ?? Enumerable.Empty<ISecondLevelPlaceholderResolution>())
				{
					stResolution = resolution.ResolvePlaceholder(nProjectHandle, applicationGuid, stPlaceholderName);
					if (stResolution != null)
					{
						stResolutionInfo = resolution.GetType().Name;
						break;
					}
				}
			}
			if (stResolution == null && !string.IsNullOrEmpty(stDefaultResolution))
			{
				stResolution = stDefaultResolution;
				stResolutionInfo = "Default";
			}
			stResultWithPreservedAsterisk = stResolution;
			if (stResolution != null && InternalDisplayNameParser.ParseDisplayName(stResolution, out _, out ILibraryVersion version, out _) && version is NewestVersion)
			{
				IManagedLibrary newest = APEnvironment.ManagedLibraryMgr.FindLibrary(stResolution, out _);
				stResolution = newest?.DisplayName;
			}
			if (stResolutionInfo == null)
				stResolutionInfo = Strings.ResolutionInfoUnknown;
			return stResolution;
		}

		/// <summary>
		/// True if the device above the library manager names the placeholder in its target settings
		/// (resolved by the default resolver).
		/// </summary>
		public bool IsDevicePlaceholder(int nProjectHandle, Guid libManObjectGuid, string stPlaceholderName, Guid resolverGuid)
		{
			if (resolverGuid != Guid.Empty && resolverGuid != DefaultPlaceholderResolverTypeGuid)
				return false;
			return new PlaceholderResolution().ResolvePlaceholder(PlaceholderResolution.GetTargetSettingsOfDevice(nProjectHandle, libManObjectGuid), stPlaceholderName) != null;
		}

		/// <summary>
		/// Tells the registered updater of a placeholder that stays unresolved.
		/// </summary>
		public void ProposeUnboundPlaceholderResolution(int nProjectHandle, Guid applicationGuid, string stPlaceholderName, string stDefaultResolution)
		{
			APEnvironment.UnresolvedUnboundPlaceholderUpdaterOrNull?.UpdateUnresolvedPlaceholder(nProjectHandle, applicationGuid, stPlaceholderName, stDefaultResolution);
		}

		#endregion

		#region Library manager objects

		/// <summary>
		/// The library manager directly below the application (Guid.Empty: at the top of the project), or null.
		/// </summary>
		internal static Guid FindLibManObject(int nProjectHandle, Guid applicationGuid)
		{
			if (!APEnvironment.ObjectMgr.ExistsProject(nProjectHandle))
				return Guid.Empty;
			foreach (Guid objectGuid in APEnvironment.ObjectMgr.GetAllObjects(nProjectHandle))
			{
				IMetaObjectStub mos = APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, objectGuid);
				if (mos.ParentObjectGuid == applicationGuid && typeof(ILibManObject).IsAssignableFrom(mos.ObjectType))
					return objectGuid;
			}
			return Guid.Empty;
		}

		private static ILibManObject GetLibManObject(int nProjectHandle, Guid applicationGuid, bool bToModify)
		{
			Guid libManGuid = FindLibManObject(nProjectHandle, applicationGuid);
			if (libManGuid == Guid.Empty)
				return null;
			IMetaObject mo = bToModify ? APEnvironment.ObjectMgr.GetObjectToModify(nProjectHandle, libManGuid) : APEnvironment.ObjectMgr.GetObjectToRead(nProjectHandle, libManGuid);
			return mo?.Object as ILibManObject;
		}

		/// <summary>
		/// Changes the library manager of the application; the change is stored if the action returns true.
		/// </summary>
		private static void ModifyLibManObject(int nProjectHandle, Guid applicationGuid, Func<ILibManObject, bool> action)
		{
			Guid libManGuid = FindLibManObject(nProjectHandle, applicationGuid);
			if (libManGuid == Guid.Empty)
				return;
			IMetaObject mo = APEnvironment.ObjectMgr.GetObjectToModify(nProjectHandle, libManGuid);
			bool bCommit = false;
			try
			{
				bCommit = action((ILibManObject)mo.Object);
			}
			finally
			{
				APEnvironment.ObjectMgr.SetObject(mo, bCommit, null);
			}
		}

		#endregion
	}
}
