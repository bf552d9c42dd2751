namespace PELTELOR.ElreVia.LibManObject
{
	#region Using Directives
	using System;
	using PELTELOR.ElreVia.Core;
	using PELTELOR.ElreVia.Core.ComponentModel;
	using PELTELOR.ElreVia.Core.Components;
	using PELTELOR.ElreVia.Core.Messages;
	using PELTELOR.ElreVia.Core.Objects;
	using PELTELOR.ElreVia.Core.Options;
	using PELTELOR.ElreVia.Core.TargetSettings;
	using PELTELOR.ElreVia.DocExport;
	using PELTELOR.ElreVia.Core.LanguageModel;
	using PELTELOR.ElreVia.ProjectInfoObject;
	using PELTELOR.ElreVia.Core.Security;
	using PELTELOR.ElreVia.LanguageModelUtilities;
	using PELTELOR.ElreVia.DeviceObject;
	using PELTELOR.ElreVia.VersionCompatibilityManager;
	using PELTELOR.ElreVia.Core.OnlineHelp;
	using PELTELOR.ElreVia.ObjectManagerUtilities;
	using PELTELOR.ElreVia.LibManEditor;
	using ELREVIA.Security.SecurityManager;
	using PELTELOR.ElreVia.ProjectLanguageModelProvider;
	#endregion

	/// <summary each="class">DependencyBag</summary>
	class DependencyBag : IDependencyInjectable
	{
		/// <summary>
		/// Instance of the DependencyBag class.
		/// </summary>
		/// <exclude/>
		public DependencyBag()
		{
			// Fills every property marked with an Inject attribute before the constructor returns,
			// so the bag is complete once the Lazy in APEnvironment hands it out. A required
			// dependency that cannot be resolved makes construction fail, and that failure
			// surfaces on the first APEnvironment access that touches the bag.
			ComponentModel.Singleton.InjectDependencies(this, GetType());
		}

		#region IDependencyInjectable Members

		/// <summary>
		/// Is called when injection is completed.
		/// </summary>
		public void InjectionComplete()
		{
		}
		
		/// <summary>
		/// Gets the recommended JSON doc exporter instance provider 
		/// </summary>
		[InjectSingleInstance(Shared = true, Optional = true)]
		public ISharedSingleInstanceProvider<IJSONDocExport> JSONDocExporterProvider
		{
			// With Optional = true this provider may yield no instance. APEnvironment exposes it
			// as JSONDocExporterOrNull.
			get;
			private set;
		}
		
		/// <summary>
		/// Gets the provider for the VersionImpl class.
		/// </summary>
		[InjectSingleInstance(Shared = false, Optional = false)]
		public ISingleInstanceProvider<ProjectInfoObject.IVersion> VersionImplProvider
		{
			// With Shared = false, callers use Create to get a new instance per call instead of
			// one cached Value.
			get;
			private set;
		}

		/// <summary>
		/// Gets the target settings manager.
		/// </summary>
		[InjectSingleInstance(Shared = true, Optional = false)]
		public ISharedSingleInstanceProvider<ITargetSettingsManager> TargetSettingsMgrProvider
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the target settings provider.
		/// </summary>
		[InjectSingleInstance(Shared = true, Optional = false)]
		public ISharedSingleInstanceProvider<ITargetSettingsProvider> TargetSettingsProviderProvider
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Gets the object manager.
		/// </summary>
		/// <value>The object manager.</value>
		[InjectSingleInstance(Shared = true, Optional = false)]
		public ISharedSingleInstanceProvider<IObjectManager20> ObjectMgrProvider
		{
			get;
			private set;
		}

		/// <summary>
		/// Type of all meta objects.
		/// </summary>
		[InjectSingleTypeInformation]
		public ISpecificTypeInformation MetaObjectTypeInfo
		{
			// This holds type information only, not an instance. APEnvironment reads its Type.
			get;
			private set;
		}

		/// <summary>
		/// Binary archive writer.
		/// </summary>
		[InjectSingleInstance(Shared = false, Optional = false)]
		public ISingleInstanceProvider<IArchiveWriter> BinaryArchiveWriterProvider
		{
			// All archive reader and writer providers are unshared, so every Create gives a
			// separate object. Sharing one would mix stream state between users.
			get;
			private set;
		}

		/// <summary>
		/// Binary archive reader.
		/// </summary>
		[InjectSingleInstance(Shared = false, Optional = false)]
		public ISingleInstanceProvider<IArchiveReader> BinaryArchiveReaderProvider
		{
			get;
			private set;
		}

		/// <summary>
		/// New Binary Archive writer.
		/// </summary>
		[InjectSingleInstance(Shared = false, Optional = false)]
		public ISingleInstanceProvider<IArchiveWriter2> NewBinaryArchiveWriterProvider
		{
			get;
			private set;
		}

		/// <summary>
		/// EncryptedBinaryArchive reader.
		/// </summary>
		[InjectSingleInstance(Shared = false, Optional = false)]
		public ISingleInstanceProvider<IArchiveReader> EncryptedBinaryArchiveReaderProvider
		{
			// This provider is also the source of EncryptedBinaryArchiveReaderTypeGuid in
			// APEnvironment.
			get;
			private set;
		}

		/// <summary>
		/// New EncryptedBinaryArchive writer.
		/// </summary>
		[InjectSingleInstance(Shared = false, Optional = false)]
		public ISingleInstanceProvider<IArchiveWriter2> NewEncryptedBinaryArchiveWriterProvider
		{
			get;
			private set;
		}

		/// <summary>
		/// New EncryptedBinaryArchive reader.
		/// </summary>
		[InjectSingleInstance(Shared = false, Optional = false)]
		public ISingleInstanceProvider<IArchiveReader> NewEncryptedBinaryArchiveReaderProvider
		{
			// This provider is also the source of NewEncryptedBinaryArchiveReaderTypeGuid in
			// APEnvironment.
			get;
			private set;
		}

		/// <summary>
		/// Gets the managed library manager.
		/// </summary>
		/// <value>The managed library manager.</value>
		[InjectSingleInstance(Shared = true, Optional = false)]
		public ISharedSingleInstanceProvider<IManagedLibraryManager11> ManagedLibraryMgrProvider
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the library loader.
		/// </summary>
		/// <value>The library loader.</value>
		[InjectSingleInstance(Shared = true, Optional = false)]
		public ISharedSingleInstanceProvider<LibraryLoader> LibraryLoaderProvider
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the unbound placeholder service.
		/// </summary>
		/// <value>The unbound placeholder service.</value>
		[InjectSingleInstance(Shared = true, Optional = false)]
		public ISharedSingleInstanceProvider<UnboundPlaceholderService> UnboundPlaceholderServiceProvider
		{
			get;
			private set;
		}

		/// <summary>
		/// Message Storage
		/// </summary>
		[InjectSingleInstance(Shared = true, Optional = false)]
		public ISharedSingleInstanceProvider<IMessageStorage2> MessageStorageProvider
		{
			get;
			private set;
		}

		// Option Storage
		[InjectSingleInstance(Shared = true, Optional = false)]
		public ISharedSingleInstanceProvider<IOptionStorage> OptionStorageProvider
		{
			get;
			private set;
		}

		//provider der Engine
		[InjectSingleInstance(Shared = true, Optional = false)]
		public ISharedSingleInstanceProvider<IEngine8> EngineProvider
		{
			get;
			private set;
		}

		/// <summary>
		/// Access to the language model manager
		/// </summary>
		[InjectSingleInstance(Shared = true, Optional = false)]
		public ISharedSingleInstanceProvider<ILanguageModelManager24> LanguageModelMgrProvider
		{
			get;
			private set;
		}

		/// <summary>
		/// Access to the language model service provider
		/// </summary>
		[InjectSingleInstance(Shared = true, Optional = false)]
		public ISharedSingleInstanceProvider<ILMServiceProvider> LMServiceProviderProvider
		{
			get;
			private set;
		}

		/// <summary>
		/// Required and shared, so one compiler version manager instance serves every caller of
		/// APEnvironment.CompilerVersionMgr.
		/// </summary>
		[InjectSingleInstance(Shared = true, Optional = false)]
		public ISharedSingleInstanceProvider<ICompilerVersionManager7> CompilerVersionMgrProvider
		{
			get;
			private set;
		}

		/// <summary>
		/// Required and shared, so one message service instance serves every caller of
		/// APEnvironment.MessageService.
		/// </summary>
		[InjectSingleInstance(Shared = true, Optional = false)]
		public ISharedSingleInstanceProvider<IMessageServiceWithKeys> MessageServiceProvider
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Gets the provider object which provides specific implementation of the IProjectConverter interface.
		/// </summary>
		[InjectAnyInstance()]
		public IAnyInstanceProvider<IProjectConverter> AnyProjectConverterProvider
		{
			// An any-instance provider selects an implementation by type guid at Create time
			// rather than at injection.
			get;
			private set;
		}

		/// <summary>
		/// Gets the provider object which provides specific implementation of the IOnlineHelpService interface.
		/// </summary>
		[InjectAnyInstance()]
		public IAnyInstanceProvider<IOnlineHelpService> AnyOnlineHelpServiceProvider
		{
			get;
			private set;
		}

		/// <summary>
		/// Profile Information
		/// </summary>
		[InjectActiveProfile]
		public IProfileInformation ProfileInformation
		{
			// This is filled from the active profile when the bag is built.
			get;
			private set;
		}

		/// <summary>
		/// Provider for any instance
		/// </summary>
		[InjectAnyInstance]
		public IAnyInstanceProvider<object> AnyProvider
		{
			// It is typed as object so that TryCreate can resolve an arbitrary registered type
			// guid.
			get;
			private set;
		}

		/// <summary>
		/// Provider for the library mapping providers
		/// </summary>
		[InjectMultipleInstances(Optional = true, Shared = true)]
		public ISharedMultipleInstancesProvider<ILibraryMappingProvider> LibraryMappingProvidersProvider
		{
			// Shared and optional, so the list may be empty and its instances are reused across
			// calls.
			get;
			private set;
		}

		/// <summary>
		/// Provider for all ISecondLevelPlaceholderResolution
		/// </summary>
		[InjectMultipleInstances(Optional = true)]
		public IMultipleInstancesProvider<ISecondLevelPlaceholderResolution> SecondLevelPlaceholderResolutionsProvider
		{
			// Without Shared, each Create builds new resolution instances.
			get;
			private set;
		}

		/// <summary>
		/// Provider for the instance of IOEMLibraryLicenseProvider or null if such instance is not registered.
		/// </summary>
		[InjectSingleInstance(Shared = true, Optional = true)]
		public ISharedSingleInstanceProvider<IOEMLibraryLicenseProvider> OEMLibraryLicenseProviderProvider
		{
			get;
			private set;
		}

		/// <summary>
		/// Provider for the language model utitilies
		/// </summary>
		[InjectSingleInstance(Shared = true, Optional = false)]
		public ISharedSingleInstanceProvider<ILanguageModelUtilities2> LanguageModelUtilitiesProvider
		{
			get;
			private set;
		}

		/// <summary>
		/// Provider for the DeviceMgr object
		/// </summary>
		[InjectSingleInstance(Shared = true, Optional = false)]
		public ISharedSingleInstanceProvider<IDeviceManager10> DeviceMgrProvider
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Provider for the VersionCompatibilityManager object
		/// </summary>
		[InjectSingleInstance(Shared = true, Optional = true)]
		public ISharedSingleInstanceProvider<IVersionCompatibilityManager4> VersionCompatibilityManager4Provider
		{
			get;
			private set;
		}

		/// <summary>
		/// Provider to access the project information services.
		/// </summary>
		[InjectSingleInstance(Shared = true, Optional = false)]
		public ISharedSingleInstanceProvider<IProjectInfoServices3> ProjectInfoServicesProvider
		{
			get;
			private set;
		}

		/// <summary>
		/// Provider for the SecurityMgr object
		/// </summary>
		[InjectSingleInstance(Shared = true, Optional = true)]
		public ISharedSingleInstanceProvider<ISecurityManager5> SecurityMgrProvider
		{
			// Optional, so Value may be null. APEnvironment exposes it as SecurityMgrOrNull.
			get;
			private set;
		}
		
		/// <summary>
		/// Gets the ObjectManagerUtilities instance provider
		/// </summary>
		[InjectSingleInstance(Shared = false, Optional = false)]
		public ISingleInstanceProvider<IObjectManagerUtilities> ObjectMgrUtilitiesProvider
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Provider for the ILibraryDownloadItem object.
		/// </summary>
		[InjectSingleInstance(Shared = false, Optional = false)]
		public ISingleInstanceProvider<ILibraryDownloadItem> LibraryDownloadItemProvider
		{
			get;
			private set;
		}

		/// <summary>
		/// Gets the ILibraryDownloadUrlProvider instances
		/// </summary>
		[InjectMultipleInstances(Optional = true, Shared = true)]
		public ISharedMultipleInstancesProvider<ILibraryDownloadUrlProvider> LibraryDownloadUrlProvidersProvider
		{
			get;
			private set;
		}

		/// <summary>
		/// Provider for the instance of ILibraryDownlaodDialogLauncher or null if such instance is not registered.
		/// </summary>
		[InjectSingleInstance(Shared = true, Optional = true)]
		public ISharedSingleInstanceProvider<ILibraryDownloadDialogLauncher> LibraryDownloadDialogLauncherProvider
		{
			get;
			private set;
		}

		/// <summary>
		/// Provider for the ILibDocProvider
		/// </summary>
		[InjectSingleInstance(Shared = true, Optional = true)]
		public ISharedSingleInstanceProvider<ILibDocProvider> LibDocProviderProvider
		{
			get;
			private set;
		}

		/// <summary>
		/// Provider for the instance of the IRequiredLibraryConsumer interface.
		/// </summary>
		[InjectMultipleInstances(Shared = false, Optional = true)]
		public IMultipleInstancesProvider<IRequiredLibraryConsumer> RequiredLibraryConsumersProvider
		{
			// Shared = false makes CreateRequiredLibraryConsumers return new consumer instances on
			// every call.
			get;
			private set;
		}

		/// <summary>
		/// Provider for the instance of the RequiredLibraryProviderSystemInstance.
		/// </summary>
		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<RequiredLibraryProviderSystemInstance> RequiredLibraryProviderSystemInstanceProvider
		{
			// No Optional value is set here, unlike the explicit Optional = false used elsewhere.
			get;
			private set;
		}

		/// <summary>
		/// Provides all instances of type ISecureServerProvider.
		/// </summary>
		[InjectMultipleInstances(Shared = true, Optional = true)]
		public ISharedMultipleInstancesProvider<ISecureServerProvider> SecureServerProvidersProvider
		{
			get;
			private set;
		}

		/// <summary>
		/// This shared single instance is separate from the unshared IObjectManagerUtilities
		/// provider above.
		/// </summary>
		[InjectSingleInstance(Shared = true, Optional = false)]
		public ISharedSingleInstanceProvider<IObjectManagerUtilities2> ObjectMgrUtilitiesSharedProvider
		{
			get;
			private set;
		}

		/// <summary>
		/// Required and shared, so one instance serves every caller of
		/// APEnvironment.ProjectLanguageModel.
		/// </summary>
		[InjectSingleInstance(Shared = true, Optional = false)]
		public ISharedSingleInstanceProvider<IProjectLanguageModelProvider> ProjectLanguageModelProvider { get; private set; }
		/// <summary>
		/// Gets the instance of IUnresolvedUnboundPlaceholderUpdater or null if such instance is not registered.
		/// </summary>
		[InjectSingleInstance(Shared = true, Optional = true)]
		public ISharedSingleInstanceProvider<IUnresolvedUnboundPlaceholderUpdater> UnresolvedUnboundPlaceholderUpdaterProvider { get; private set; }

		/// <summary>
		/// Gets all providers for the IRebrandingProvider interface
		/// </summary>
		[InjectMultipleInstances(Optional = true)]
		public IMultipleInstancesProvider<IRebrandingProvider> RebrandingProvidersProvider { get; private set; }
		#endregion
	}
}
