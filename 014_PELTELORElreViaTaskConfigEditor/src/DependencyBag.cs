/*
 * Gathers the services that the task configuration editor uses: the constructor has the component
 * model fill every property that carries an inject attribute, so the bag is ready once it is
 * created. Each property holds a provider, not the service itself. Properties marked Shared have a
 * shared provider type and the others a plain one, and a new property must keep that pairing along
 * with its attribute. Optional = true marks services that the editor can work without.
 */
using System.Collections.Generic;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.Core.TargetSettings;
using PELTELOR.ElreVia.DeviceObject;
using PELTELOR.ElreVia.ImplementationObject;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.ObjectManagerUtilities;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.POUObject;
using PELTELOR.ElreVia.ProjectCompare;
using PELTELOR.ElreVia.TaskConfig;

namespace PELTELOR.ElreVia.TaskConfigEditor
{
	/// <summary>
	/// A bag with services needed in the assembly.
	/// </summary>
	internal class DependencyBag : IDependencyInjectable
	{
		/// <summary>
		/// All injection happens here in the constructor; the properties have private setters, so
		/// nothing outside the bag assigns them.
		/// </summary>
		public DependencyBag()
		{
			// GetType() rather than typeof(DependencyBag) passes the runtime type, so a subclass
			// would also have its own attributed properties filled.
			ComponentModel.Singleton.InjectDependencies(this, GetType());
		}

		/// <summary>
		/// Empty: the bag needs no further set-up once its properties are filled.
		/// </summary>
		public void InjectionComplete()
		{
		}

		/// <summary>
		/// Shared = true pairs with the ISharedSingleInstanceProvider type, as on every shared
		/// single service here.
		/// </summary>
		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IMessageServiceWithKeys> MessageServiceProvider { get; private set; }

		/// <summary>
		/// Optional: without an online manager the editor is always offline.
		/// </summary>
		[InjectSingleInstance(Shared = true, Optional = true)]
		public ISharedSingleInstanceProvider<IOnlineManager3> OnlineMgrProvider { get; private set; }

		[InjectSingleInstance(Shared = true, Optional = true)]
		public ISharedSingleInstanceProvider<IDeviceManager> DeviceMgrProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ITargetSettingsManager> TargetSettingsMgrProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ITargetSettingsProvider> TargetSettingsProviderProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IObjectManager8> ObjectMgrProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IOnlineUIServices5> OnlineUIMgrProvider { get; private set; }

		/// <summary>
		/// Not shared, so it takes the plain ISingleInstanceProvider type; it is also optional.
		/// </summary>
		[InjectSingleInstance(Optional = true)]
		public ISingleInstanceProvider<ILibraryPlaceholderResolution> PlaceholderResolutionProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ILibraryLoader9> LibraryLoaderProvider { get; private set; }

		/// <summary>
		/// Neither shared nor optional, so this is a plain single-instance provider for a required
		/// service.
		/// </summary>
		[InjectSingleInstance()]
		public ISingleInstanceProvider<IPOUObject> POUObjectProvider { get; private set; }

		[InjectSingleInstance(Shared = true, Optional = true)]
		public ISharedSingleInstanceProvider<IOptionStorage> OptionStorageProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IEngine> EngineProvider { get; private set; }

		/// <summary>
		/// The three diff services are optional: the editor shows no comparison without them.
		/// </summary>
		[InjectSingleInstance(Optional = true)]
		public ISingleInstanceProvider<IDiffGenericViewer> GenericDiffViewProvider { get; private set; }

		[InjectSingleInstance(Optional = true)]
		public ISingleInstanceProvider<IDiffGenericModificationsTable> DiffModificationsTableProvider { get; private set; }

		[InjectSingleInstance(Optional = true)]
		public ISingleInstanceProvider<IDiffGenericListModificationAlgorithm> DiffGenericListModificationProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ILanguageModelManager21> LanguageModelMgrProvider { get; private set; }

		[InjectSingleInstance(Shared = true, Optional = true)]
		public ISharedSingleInstanceProvider<ILanguageModelUtilities2> LanguageModelUtilitiesProvider { get; private set; }

		/// <summary>
		/// InjectMultipleInstances gives a provider over all registered implementation object
		/// factories; with Optional set, having none is accepted.
		/// </summary>
		[InjectMultipleInstances(Optional = true)]
		public IMultipleInstancesProvider<IImplementationObjectFactory> ImplementationObjectFactoriesProvider { get; private set; }

		/// <summary>
		/// The undo manager is optional; TaskConfigController.ExecuteUndoableAction still performs
		/// an action when its editor has no undo manager, but the action then cannot be undone.
		/// </summary>
		[InjectSingleInstance(Optional = true)]
		public ISingleInstanceProvider<IUndoManager> UndoMgrProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ICompilerVersionManager6> CompilerVersionMgrProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<IObjectManagerUtilities> ObjectMgrUtilitiesProvider { get; private set; }

		/// <summary>
		/// EventListener is this assembly's own class; its constructor subscribes to the online
		/// manager's login and logout events.
		/// </summary>
		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<EventListener> EventListenerProvider { get; private set; }

		/// <summary>
		/// Optional: without extensions the editor has only its own tabs.
		/// </summary>
		[InjectMultipleInstances(Shared = true, Optional = true)]
		public ISharedMultipleInstancesProvider<ITaskConfigEditorExtensionFactory> TaskConfigEditorExtensionFactoriesProvider { get; private set; }

		[InjectSingleInstance(Shared = true)]
		public ISharedSingleInstanceProvider<ILMServiceProvider3> LMServiceProviderProvider { get; private set; }
	}
}
