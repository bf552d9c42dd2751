/*
 * Hosts a RequiredLibraryProvider as a system instance and passes it object manager events.
 * OnAllSystemInstancesAvailable attaches the handlers. Each handler, like
 * CollectTooOldPlaceholderResolutions, first makes sure the consumer set exists, then hands the
 * event and the consumers to the provider. The instance also acts as the provider's object manager
 * facade, forwarding each query to APEnvironment.ObjectMgr or to object manager utilities created
 * on first use.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.ApplicationObject;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ObjectManagerUtilities;

namespace PELTELOR.ElreVia.LibManObject
{
    /// <inheritdoc cref="IRequiredLibraryProvider"/>
    [TypeGuid("{40CB2279-EA84-455C-A1C2-144D0BCDBEE6}")]
    [SystemInterface("PELTELOR.ElreVia.LibManObject.IRequiredLibraryProvider")]
    public class RequiredLibraryProviderSystemInstance : IRequiredLibraryProvider2, IRequiredLibraryProvider, ISystemInstanceRequiresInitialization, IObjectMgrFacade
    {
        /// <summary>
        /// Set once the consumers have been created; this flag, not a null check, guards creation,
        /// so a null result from the factory is kept and never retried.
        /// </summary>
        private bool _bInitialized;
        private IEnumerable<IRequiredLibraryConsumer> _requiredLibraryConsumers;
        private IObjectManagerUtilities _objectManagerUtilities;
        private readonly RequiredLibraryProvider _requiredLibraryProvider;

        /// <inheritdoc />
        public RequiredLibraryProviderSystemInstance()
        {
            // The provider receives this instance as its object manager facade, together with a
            // new LibManObjectFacade.
            _requiredLibraryProvider = new RequiredLibraryProvider(new LibManObjectFacade(), this);
        }

        /// <summary>
        /// Placeholder items are pinned by PlaceholderName and all other items by Name, the same
        /// two names ConsolidatedRequiredLibrary takes from placeholder and interface libraries.
        /// </summary>
        internal void MarkAsPinned(ILibManItem item, Guid gdLibManObject)
        {
            var libManItemPlaceholder = item as IPlaceholderLibManItem;
            if (libManItemPlaceholder == null)
                _requiredLibraryProvider.MarkAsPinned(item.Name, gdLibManObject);
            else
                _requiredLibraryProvider.MarkAsPinned(libManItemPlaceholder.PlaceholderName, gdLibManObject);
        }

        /// <inheritdoc />
        public void OnAllSystemInstancesAvailable()
        {
            // No event reaches the provider before this runs; the four handlers attached here are
            // not detached anywhere in this class.
            APEnvironment.ObjectMgr.ObjectRemoving += OnObjectRemoving;
            APEnvironment.ObjectMgr.ObjectRemoved += OnObjectRemoved;
            APEnvironment.ObjectMgr.ObjectAdded += OnObjectAdded;
            APEnvironment.ObjectMgr.ProjectLoadFinished += OnProjectLoadFinished;
        }

        private IObjectManagerUtilities ObjectManagerUtilities
        {
            get
            {
                // The utilities are created on first use and then reused for every later query.
                if (_objectManagerUtilities == null)
                    _objectManagerUtilities = APEnvironment.CreateObjectMgrUtilities();

                return _objectManagerUtilities;
            }
        }

        private void DetermineRequiredLibraryConsumersIfNecessary()
        {
            if (_bInitialized)
                return;

            _requiredLibraryConsumers = APEnvironment.CreateRequiredLibraryConsumers();
            _bInitialized = true;
        }

        private void OnProjectLoadFinished(object sender, ProjectLoadFinishedEventArgs e)
        {
            // Consumers are created even when a non-primary project finishes loading; only the
            // primary project is passed on.
            DetermineRequiredLibraryConsumersIfNecessary();
            if ((APEnvironment.Engine.Projects?.PrimaryProject != null) && (e.ProjectHandle == APEnvironment.Engine.Projects.PrimaryProject.Handle))
            {
                // The provider handles the load before the loader loads the project's referenced
                // libraries.
                _requiredLibraryProvider.OnProjectLoadFinished(e.ProjectHandle, _requiredLibraryConsumers);
                APEnvironment.LibraryLoader.LoadReferencedLibraries(e.ProjectHandle);
            }
        }

        private void OnObjectAdded(object sender, ObjectEventArgs e)
        {
            DetermineRequiredLibraryConsumersIfNecessary();
            // Added objects reach the provider with the same consumer set every event uses.
            _requiredLibraryProvider.OnObjectAdded(e, _requiredLibraryConsumers);
        }

        private void OnObjectRemoving(object sender, ObjectCancelEventArgs e)
        {
            DetermineRequiredLibraryConsumersIfNecessary();
            // The removing event carries cancel arguments and is handed on unchanged, before the
            // removed event follows for the same object.
            _requiredLibraryProvider.OnObjectRemoving(e, _requiredLibraryConsumers);
        }

        private void OnObjectRemoved(object sender, ObjectRemovedEventArgs e)
        {
            DetermineRequiredLibraryConsumersIfNecessary();
            _requiredLibraryProvider.OnObjectRemoved(e, _requiredLibraryConsumers);
        }

        /// <inheritdoc />
        public IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid)
        {
            return APEnvironment.ObjectMgr.GetMetaObjectStub(nProjectHandle, objectGuid);
        }

        /// <inheritdoc />
        public IMetaObject GetObjectToRead(int nProjectHandle, Guid objectGuid)
        {
            return APEnvironment.ObjectMgr.GetObjectToRead(nProjectHandle, objectGuid);
        }

        /// <inheritdoc />
        public bool ExistsObject(int nProjectHandle, Guid objectGuid)
        {
            return APEnvironment.ObjectMgr.ExistsObject(nProjectHandle, objectGuid);
        }

        /// <inheritdoc />
        public IMetaObjectStub FindOwningObject(int nProjectHandle, Guid guidObjectChild, Type typeToFind)
        {
            return ObjectManagerUtilities.FindOwningObject(nProjectHandle, guidObjectChild, typeToFind);
        }

        /// <inheritdoc />
        public List<IMetaObjectStub> GetAllMetaObjectStubs(int nProjectHandle, Type typeToFind, Guid guidObjectParent)
        {
            return ObjectManagerUtilities.GetAllMetaObjectStubs(nProjectHandle, typeToFind, guidObjectParent);
        }

        /// <inheritdoc />
        public List<IObject> GetAllObjects(int nProjectHandle, Type typeToFind)
        {
            return ObjectManagerUtilities.GetAllObjects(nProjectHandle, typeToFind);
        }

        /// <inheritdoc />
        public IEnumerable<ITooOldPlaceholderResolution> CollectTooOldPlaceholderResolutions(int iProjectHandle)
        {
            // Consumers are ensured here too, since this can be called before any object manager
            // event has arrived.
            DetermineRequiredLibraryConsumersIfNecessary();
            return _requiredLibraryProvider.CollectTooOldPlaceholderResolutions(iProjectHandle, _requiredLibraryConsumers);
        }
    }
}
