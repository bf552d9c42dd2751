namespace PELTELOR.ElreVia.LibManObject
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using PELTELOR.ElreVia.Core;
	using PELTELOR.ElreVia.Core.ComponentModel;
	using PELTELOR.ElreVia.Core.Components;
	using PELTELOR.ElreVia.Core.Messages;
	using PELTELOR.ElreVia.Core.Objects;
	using PELTELOR.ElreVia.Core.Options;
	using PELTELOR.ElreVia.Core.OnlineHelp;
	using PELTELOR.ElreVia.Core.TargetSettings;
	using PELTELOR.ElreVia.ObjectManagerUtilities;
	using PELTELOR.ElreVia.Core.LanguageModel;
	using PELTELOR.ElreVia.ProjectInfoObject;
	using PELTELOR.ElreVia.Core.Security;
	using PELTELOR.ElreVia.LanguageModelUtilities;
	using PELTELOR.ElreVia.DocExport;
	using PELTELOR.ElreVia.DeviceObject;
	using PELTELOR.ElreVia.VersionCompatibilityManager;
	using PELTELOR.ElreVia.LibManEditor;
	using ELREVIA.Security.SecurityManager;
	using PELTELOR.ElreVia.ProjectLanguageModelProvider;

	#endregion

	/// <summary each="module">
	/// Provider for the plugin.
	/// </summary>
	static class APEnvironment
	{
		#region Constant management / Injected Services

		/// <summary>
		/// Gets the message service.
		/// </summary> 
		static public IMessageServiceWithKeys MessageService
		{
			get
			{
				// Every accessor goes through s_bag.Value, so the first call from any accessor
				// builds the DependencyBag and runs injection once. Later calls reuse the same
				// bag.
				return s_bag.Value.MessageServiceProvider.Value;
			}
		}

		/// <summary>
		/// Name of the currently active profile.
		/// </summary>
		static public string ProfileName
		{
			get
			{
				// ProfileInformation comes from InjectActiveProfile and is read on each call
				// rather than copied into a field here.
				return s_bag.Value.ProfileInformation.ProfileName;
			}
		}

		/// <summary>
		/// The profile of the currently active target system.
		/// </summary>
		static public Profile Profile
		{
			get
			{
				return s_bag.Value.ProfileInformation.Profile;
			}
		}

		/// <summary>
		/// Tries to create the instance of one specific implementation of IJSONDocExporter or null if there was none found.
		/// </summary>
		static public IJSONDocExport JSONDocExporterOrNull
		{
			get
			{
				// The exporter is injected with Optional = true, so callers must handle a null
				// result when no implementation is registered.
				return s_bag.Value.JSONDocExporterProvider.Value;
			}
		}

		/// <summary>
		/// Returns the instance of VersionImpl interface.
		/// </summary>
		static public ProjectInfoObject.IVersion CreateVersionImpl()
		{
			// VersionImplProvider is not shared, so each call returns what Create produces instead
			// of one cached Value.
			return s_bag.Value.VersionImplProvider.Create();
		}

		/// <summary>
		/// Returns the target settings manager.
		/// </summary>
		static public ITargetSettingsManager TargetSettingsMgr
		{
			get
			{
				return s_bag.Value.TargetSettingsMgrProvider.Value;
			}
		}
		/// <summary>
		/// Returns the target settings provider.
		/// </summary>
		static public ITargetSettingsProvider TargetSettingsProvider
		{
			get
			{
				return s_bag.Value.TargetSettingsProviderProvider.Value;
			}
		}

		/// <summary>
		/// Gets the object manager.
		/// </summary>
		/// <value>The object manager.</value>
		static public IObjectManager20 ObjectMgr
		{
			get
			{
				return s_bag.Value.ObjectMgrProvider.Value;
			}
		}

		/// <summary>
		/// Type of all meta objects.
		/// </summary>
		static public Type MetaObjectType
		{
			get
			{
				return s_bag.Value.MetaObjectTypeInfo.Type;
			}
		}

		/// <summary>
		/// Create a new binary archive writer (binary serialization).
		/// </summary>
		/// <returns>The new binary archive writer.</returns>
		static public IArchiveWriter CreateBinaryArchiveWriter()
		{
			// Create is used here instead of Value because the archive providers are injected with
			// Shared = false, and each caller gets its own writer. Two callers never share one
			// writer's state.
			return s_bag.Value.BinaryArchiveWriterProvider.Create();
		}

		/// <summary>
		/// Create a new binary archive reader (binary serialization).
		/// </summary>
		/// <returns>The new binary archive reader.</returns>
		static public IArchiveReader CreateBinaryArchiveReader()
		{
			return s_bag.Value.BinaryArchiveReaderProvider.Create();
		}

		/// <summary>
		/// Create a new binary archive writer (binary serialization). This is a implementation of a new format.
		/// </summary>
		/// <returns>The new binary archive writer.</returns>
		static public IArchiveWriter2 CreateNewBinaryArchiveWriter()
		{
			return s_bag.Value.NewBinaryArchiveWriterProvider.Create();
		}

		/// <summary>
		/// Create a new, compressed and encrypted binary archive reader (binary serialization).
		/// </summary>
		/// <returns>The new encrypted binary archive reader.</returns>
		static public IArchiveReader CreateEncryptedBinaryArchiveReader()
		{
			// This reader and the one from CreateNewEncryptedBinaryArchiveReader come from
			// separate providers. Use the matching TypeGuid to tell which format a reader belongs
			// to.
			return s_bag.Value.EncryptedBinaryArchiveReaderProvider.Create();
		}

		/// <summary>
		/// Type guid of the encrypted binary archive reader.
		/// </summary>
		static public Guid EncryptedBinaryArchiveReaderTypeGuid
		{
			get
			{
				// This returns the registered type guid of the provider, not of an instance, so
				// reading it does not create a reader.
				return s_bag.Value.EncryptedBinaryArchiveReaderProvider.TypeGuid;
			}
		}

		/// <summary>
		/// Create a new, compressed and encrypted binary archive writer (binary serialization).
		/// </summary>
		/// <returns>The new encrypted binary archive writer.</returns>
		static public IArchiveWriter2 CreateNewEncryptedBinaryArchiveWriter()
		{
			return s_bag.Value.NewEncryptedBinaryArchiveWriterProvider.Create();
		}

		/// <summary>
		/// Create a new, compressed and encrypted binary archive reader (binary serialization).
		/// </summary>
		/// <returns>The new encrypted binary archive reader.</returns>
		static public IArchiveReader CreateNewEncryptedBinaryArchiveReader()
		{
			return s_bag.Value.NewEncryptedBinaryArchiveReaderProvider.Create();
		}

		/// <summary>
		/// Type guid of the new encrypted binary archive reader.
		/// </summary>
		static public Guid NewEncryptedBinaryArchiveReaderTypeGuid
		{
			get
			{
				return s_bag.Value.NewEncryptedBinaryArchiveReaderProvider.TypeGuid;
			}
		}
		
		/// <summary>
		/// Gets the managed library manager instance.
		/// </summary>
		/// <value>The managed library manager instance.</value>
		static public IManagedLibraryManager11 ManagedLibraryMgr
		{
			get
			{
				return s_bag.Value.ManagedLibraryMgrProvider.Value;
			}
		}

		/// <summary>
		/// Gets the library loader instance.</summary>
		/// <value>The library loader instance.</value>
		static public LibraryLoader LibraryLoader
		{
			get
			{
				return s_bag.Value.LibraryLoaderProvider.Value;
			}
		}

		/// <summary>
		/// Get the open placeholder parameter decision service.
		/// </summary>
		static public UnboundPlaceholderService UnboundPlaceholderService
		{
			get
			{
				return s_bag.Value.UnboundPlaceholderServiceProvider.Value;
			}
		}
		
		/// <summary>
		/// Provides access to the message storage.
		/// </summary>
		static public IMessageStorage2 MessageStorage
		{
			get
			{
				return s_bag.Value.MessageStorageProvider.Value;
			}
		}

		// Provider fuer die OptionStorage
		static public IOptionStorage OptionStorage
		{
			get
			{
				return s_bag.Value.OptionStorageProvider.Value;
			}
		}

		/// <summary>
		/// Gets the engine.
		/// </summary>
		static public IEngine8 Engine
		{
			get
			{
				return s_bag.Value.EngineProvider.Value;
			}
		}

		/// <summary>
		/// Provides access to the language model manager.
		/// </summary>
		static public ILanguageModelManager24 LanguageModelMgr
		{
			get
			{
				return s_bag.Value.LanguageModelMgrProvider.Value;
			}
		}

		/// <summary>
		/// Provides access to the language model service provider.
		/// </summary>
		static public ILMServiceProvider LMServiceProvider
		{
			get
			{
				return s_bag.Value.LMServiceProviderProvider.Value;
			}
		}

		/// <summary>
		/// Access to compiler version management interface.
		/// </summary>
		static public ICompilerVersionManager7 CompilerVersionMgr
		{
			get
			{
				return s_bag.Value.CompilerVersionMgrProvider.Value;
			}
		}

		/// <summary>
		/// Returns the instance of IProjectConverter interface, specific for the specified shell extension.
		/// </summary>
		/// <param name="typeGuid">The type GUID of the specified shell extension, for which the project converter is necessary.</param>
		static public IProjectConverter CreateProjectConverter(Guid typeGuid)
		{
			// The concrete converter is chosen by typeGuid through an any-instance provider. Which
			// guids resolve depends on what the host has registered.
			return s_bag.Value.AnyProjectConverterProvider.Create(typeGuid);
		}

		/// <summary>
		/// Method to create a implementation of the IOnlineHelpService interface.
		/// </summary>
		/// <param name="typeGuid">The type guid of the specified shell extension, for which the implementation of the IOnlineHelpService interface is necessary.</param>
		/// <returns>Instance of the IOnlineHelpService interface.</returns>
		static public IOnlineHelpService CreateOnlineHelpService(Guid typeGuid)
		{
			return s_bag.Value.AnyOnlineHelpServiceProvider.Create(typeGuid);
		}

		/// <summary>
		/// Creates instance of the specified type, or returns null if there is no instance of the object with the given type.
		/// </summary>
		/// <param name="typeGuid">The type guid of the specified shell extension.</param>
		static public object TryCreate(Guid typeGuid)
		{
			// Unlike the typed Create calls above, this returns null for a guid with no registered
			// type instead of throwing.
			return s_bag.Value.AnyProvider.TryCreate(typeGuid);
		}
		
		/// <summary>
		/// Instances of the ILibraryMappingProvider
		/// </summary>
		static public IEnumerable<ILibraryMappingProvider> LibraryMappingProviders
		{
			get
			{
				// The enumerable is injected with Optional = true, so it may be empty when no
				// mapping provider is registered.
				return s_bag.Value.LibraryMappingProvidersProvider.Value;
			}
		}

		/// <summary>
		/// Instances of the ISecondLevelPlaceholderResolution
		/// </summary>
		static public IEnumerable<ISecondLevelPlaceholderResolution> CreateSecondLevelPlaceholderResolutions()
		{
			// The provider is not shared, so each call yields newly created resolution instances.
			return s_bag.Value.SecondLevelPlaceholderResolutionsProvider.Create();
		}

		/// <summary>
		/// Instance of the IOEMLibraryLicenseProvider or null if such instance is not registered.
		/// </summary>
		static public IOEMLibraryLicenseProvider OEMLibraryLicenseProviderOrNull
		{
			get
			{
				// The provider is injected with Optional = true, so Value is null when nothing is
				// registered.
				return s_bag.Value.OEMLibraryLicenseProviderProvider.Value;
			}
		}
		
		/// <summary>
		/// Access to the language model utilities interface.
		/// </summary>
		static public ILanguageModelUtilities2 LanguageModelUtilities
		{
			get
			{
				return s_bag.Value.LanguageModelUtilitiesProvider.Value;
			}
		}

		/// <summary>
		/// Access to the device manager object
		/// </summary>
		static public IDeviceManager10 DeviceMgr
		{
			get
			{
				return s_bag.Value.DeviceMgrProvider.Value;
			}
		}

		/// <summary>
		/// Access to the version compatibility manager interface
		/// </summary>
		static public IVersionCompatibilityManager4 VersionCompatibilityManager4OrNull
		{
			get
			{
				// The provider is injected with Optional = true, so Value is null when nothing is
				// registered. The OrNull suffix marks this for callers.
				return s_bag.Value.VersionCompatibilityManager4Provider.Value;
			}
		}

		/// <summary>
		/// Access to the project information services interface.
		/// </summary>
		static public IProjectInfoServices3 ProjectInfoServices
		{
			get
			{
				return s_bag.Value.ProjectInfoServicesProvider.Value;
			}
		}

		/// <summary>
		/// Access to SecurityManager object
		/// </summary>
		static public ISecurityManager5 SecurityMgrOrNull
		{
			get
			{
				// The security manager is optional in the bag, so this value can be null.
				return s_bag.Value.SecurityMgrProvider.Value;
			}
		}
		
		/// <summary>
		/// Gets an IObjectManagerUtilities instance
		/// </summary>
		/// <returns>An instance of the IObjectManagerUtilities interface</returns>
		static public IObjectManagerUtilities CreateObjectMgrUtilities()
		{
			return s_bag.Value.ObjectMgrUtilitiesProvider.Create();
		}
		
		/// <summary>
		/// Gets an instance of a <see cref="PELTELOR.ElreVia.LibManEditor.ILibraryDownloadItem">ILibraryDownloadItem</see> object.
		/// </summary>
		/// <returns>An instance of the ILibraryDownloadItem interface.</returns>
		static public PELTELOR.ElreVia.LibManEditor.ILibraryDownloadItem CreateLibraryDownloadItem()
		{
			return s_bag.Value.LibraryDownloadItemProvider.Create();
		}

		/// <summary>
		/// Gets all instances of the ILibraryDownloadUrlProvider interface.
		/// </summary>
		/// <value>The instances of the ILibraryDownloadUrlProvider interface.</value>
		static public IEnumerable<PELTELOR.ElreVia.LibManEditor.ILibraryDownloadUrlProvider> LibraryDownloadUrlProviders
		{
			get
			{
				return s_bag.Value.LibraryDownloadUrlProvidersProvider.Value;
			}
		}

		/// <summary>
		/// Gets the library download dialog launcher, or null if it's not registered.
		/// </summary>
		/// <value>The ILibraryDownloadDialogLauncher instance or null.</value>
		static public PELTELOR.ElreVia.LibManEditor.ILibraryDownloadDialogLauncher LibraryDownloadDialogLauncherOrNull
		{
			get
			{
				// The provider is injected with Optional = true, so Value is null when no launcher
				// is registered.
				return s_bag.Value.LibraryDownloadDialogLauncherProvider.Value;
			}
		}
		
		/// <summary>
		/// Accessor to reach the instance of the implementation of the ILibDocProvider interface,
		/// or null if such instance is not registered.
		/// </summary>
		static public ILibDocProvider LibDocProviderOrNull
		{
			get
			{
				// The provider is injected with Optional = true, so Value is null when no
				// documentation provider is registered.
				return s_bag.Value.LibDocProviderProvider.Value;
			}
		}

		/// <summary>
		/// Get instances of classes implementing the IRequiredLibraryConsumer interface.
		/// </summary>
		static public IEnumerable<IRequiredLibraryConsumer> CreateRequiredLibraryConsumers()
		{
			return s_bag.Value.RequiredLibraryConsumersProvider.Create();
		}

		/// <summary>
		/// Get access to the required library provider system instance.
		/// </summary>
		static public RequiredLibraryProviderSystemInstance RequiredLibraryProviderSystemInstance
		{
			get
			{
				return s_bag.Value.RequiredLibraryProviderSystemInstanceProvider.Value;
			}
		}

		/// <summary>
		/// Provides access to all available <see cref="ISecureServerProvider">ISecureServerProvider</see> instances.
		/// </summary>
		static public IEnumerable<ISecureServerProvider> SecureServerProviders
		{
			get
			{
				return s_bag.Value.SecureServerProvidersProvider.Value;
			}
		}

		/// <summary>
		/// This is a shared single instance, unlike CreateObjectMgrUtilities, which returns a new
		/// IObjectManagerUtilities per call.
		/// </summary>
		static public IObjectManagerUtilities2 ObjectMgrUtilitiesShared
		{
			get
			{
				return s_bag.Value.ObjectMgrUtilitiesSharedProvider.Value;
			}
		}

		static public IProjectLanguageModelProvider ProjectLanguageModel
		{
			get
			{
				return s_bag.Value.ProjectLanguageModelProvider.Value;
			}
		}

		/// <summary>
		/// Instance of the IUnresolvedUnboundPlaceholderUpdater or null if such instance is not registered.
		/// </summary>
		static public IUnresolvedUnboundPlaceholderUpdater UnresolvedUnboundPlaceholderUpdaterOrNull
		{
			get
			{
				// The provider is injected with Optional = true, so Value is null when nothing is
				// registered.
				return s_bag.Value.UnresolvedUnboundPlaceholderUpdaterProvider.Value;
			}
		}

		/// <summary>
		/// Gets all rebranding providers registered with LibMan
		/// </summary>
		/// <returns>A list with rebranding providers</returns>
		static public IEnumerable<IRebrandingProvider> CreateRebrandingProviders()
		{
			// The provider is not shared and injected with Optional = true, so each call creates
			// new instances and the sequence may be empty.
			return s_bag.Value.RebrandingProvidersProvider.Create();
		}

		/// <summary>
		/// Lazily created bag holding the injected dependencies.
		/// </summary>
		static private Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());
		#endregion
	}
}
