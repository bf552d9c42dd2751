/*
 * Tracks, for each library manager object in a project, the set of libraries that the objects in
 * its application require, and keeps the library manager in step as a project loads and as objects
 * are added or removed. Each public entry point first stores the consumer set it was given and
 * then routes to private handlers, which ask the consumers for libraries, attach object guids as
 * references and pass the changes to the lib man facade. Removal needs two calls in order:
 * OnObjectRemoving captures libraries while the object still exists, and OnObjectRemoved consumes
 * that capture.
 */
namespace PELTELOR.ElreVia.LibManObject
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ApplicationObject;
    using Core;
    using Core.Components;
    using Core.LanguageModel;
    using Core.Objects;

    /// <summary>
    /// Provides functionality to handle required libraries
    /// </summary>
    public class RequiredLibraryProvider : IRequiredLibraryProvider
    {
        /// <summary>
        /// Keyed by the guid of a library manager object; each value holds the libraries that
        /// manager's application currently requires, with the referencing object guids.
        /// </summary>
        private readonly Dictionary<Guid, RequiredLibraries> _htRequiredLibraries;
        /// <summary>
        /// Receives the add, remove, load and resolution calls for a library manager once the
        /// bookkeeping here has changed.
        /// </summary>
        private readonly ILibManObjectFacade _libManObjectFacade;
        /// <summary>
        /// Used for every project query: existence checks, stubs, readable objects, owner lookups
        /// and type-filtered object lists.
        /// </summary>
        private readonly IObjectMgrFacade _objectMgrFacade;

        /// <summary>
        /// Dictionary containing the required libraries the deleted IRequiredLibraryConsumer managed objects has required.
        /// Only valid while deleting, because at the time after deleting all information about the deleted object is cleared.
        /// </summary>
        private readonly Dictionary<Guid, IEnumerable<IRequiredLibrary>> _htRequiredLibrariesOfRemovedObject;
        /// <summary>
        /// Replaced by every public entry point, so each step uses the set passed to that call.
        /// </summary>
        private IEnumerable<IRequiredLibraryConsumer> _requiredLibraryConsumers;

        #region c'tors

        /// <summary>
        /// Initializes a new instance of the <see cref="RequiredLibraryProvider"/> class.
        /// </summary>
        /// <param name="libManObjectFacade">The lib man object facade.</param>
        /// <param name="objectMgrFacade">The object MGR facade.</param>
        public RequiredLibraryProvider(ILibManObjectFacade libManObjectFacade, IObjectMgrFacade objectMgrFacade)
        {
            _htRequiredLibraries = new Dictionary<Guid, RequiredLibraries>();
            _htRequiredLibrariesOfRemovedObject = new Dictionary<Guid, IEnumerable<IRequiredLibrary>>();
            _libManObjectFacade = libManObjectFacade;
            _objectMgrFacade = objectMgrFacade;
        }

        #endregion

        /// <summary>
        /// This method must be called as soon as IRequiredLibraryConsumer managed object are deserialized.
        /// It scans for IRequiredLibraryConsumer managed object and determines the required libraries.
        /// </summary>
        /// <param name="iProjectHandle">The project handle.</param>
        /// <param name="requiredLibraryConsumers"></param>
        public void OnProjectLoadFinished(int iProjectHandle, IEnumerable<IRequiredLibraryConsumer> requiredLibraryConsumers)
        {
            // The whole map is rebuilt on load, so stale entries from an earlier project state
            // cannot survive.
            _requiredLibraryConsumers = requiredLibraryConsumers;
            _htRequiredLibraries.Clear();
            CollectRequiredLibraries(iProjectHandle);
        }

        /// <summary>
        /// This method must be called before an object is added to the project.
        /// It scans for IRequiredLibraryConsumer managed object and determines the required libraries.
        /// </summary>
        /// <param name="e">The ObjectEventArgs holding the event data</param>
        /// <param name="requiredLibraryConsumers"></param>
        public void OnObjectAdded(ObjectEventArgs e, IEnumerable<IRequiredLibraryConsumer> requiredLibraryConsumers)
        {
            _requiredLibraryConsumers = requiredLibraryConsumers;
            // An added library manager gets its full set collected at once, and the object is not
            // then also treated as a consuming object.
            if (HandleAddLibManObject(e)) return;
            HandleAddLibraryRequiringObject(e);
        }

        /// <summary>
        /// This method must be called before an object is deleted.
        /// If required libraries information is needed after deleting, it can be collected now.
        /// </summary>
        /// <param name="e">The ObjectCancelEventArgs holding the event data</param>
        /// <param name="requiredLibraryConsumers"></param>
        public void OnObjectRemoving(ObjectCancelEventArgs e, IEnumerable<IRequiredLibraryConsumer> requiredLibraryConsumers)
        {
            _requiredLibraryConsumers = requiredLibraryConsumers;
            // This has to run while the object still exists, because the capture asks filtering
            // consumers about its stub.
            HandleRemovingLibraryRequiringObject(e.ProjectHandle, e.ObjectGuid);
        }

        /// <summary>
        /// This method must be called after an object has been removed from the project.
        /// It removes the required library information for this object.
        /// </summary>
        /// <param name="e">The ObjectRemovedEventArgs holding the event data</param>
        /// <param name="requiredLibraryConsumers"></param>
        public void OnObjectRemoved(ObjectRemovedEventArgs e, IEnumerable<IRequiredLibraryConsumer> requiredLibraryConsumers)
        {
            _requiredLibraryConsumers = requiredLibraryConsumers;
            // A removed library manager only drops its map entry; any other removed object is
            // handled as a possible library consumer.
            if (HandleRemoveLibManObject(e.MetaObject.ObjectGuid)) return;
            HandleRemoveLibraryRequiringObject(e.MetaObject);
        }

        /// <summary>
        /// Marks the specified required library as pinned.
        /// </summary>
        /// <param name="stPlaceholderName">Name of the placeholder or display name.</param>
        /// <param name="gdLibManObject">The lib man object.</param>
        public void MarkAsPinned(string stPlaceholderName, Guid gdLibManObject)
        {
            // An unknown library manager guid is silently ignored.
            if (_htRequiredLibraries.TryGetValue(gdLibManObject, out RequiredLibraries required))
            {
                required.MarkAsPinned(stPlaceholderName);
            }
        }

        private bool HandleAddLibManObject(ObjectEventArgs e)
        {
            var mos = _objectMgrFacade.GetMetaObjectStub(e.ProjectHandle, e.ObjectGuid);
            // The stub's type is tested before the object is read, so only library manager objects
            // are loaded here.
            if (mos != null && typeof(ILibManObject).IsAssignableFrom(mos.ObjectType))
            {
                var libManRead = _objectMgrFacade.GetObjectToRead(e.ProjectHandle, e.ObjectGuid);
                if (libManRead.Object is ILibManObject libManObject)
                {
                    // Returning true tells OnObjectAdded that the added object was a library
                    // manager and needs no consumer handling.
                    CollectRequiredLibraries(e.ProjectHandle, libManObject);
                    return true;
                }
            }

            return false;
        }

        private void HandleAddLibraryRequiringObject(ObjectEventArgs e)
        {
            RequiredLibraries required = null;
            ILibManObject libManObject = null;
            IMetaObjectStub libManStub = null;

            // Each consumer whose managed type matches the added object can contribute libraries;
            // the results of all matching consumers go into one library manager entry.
            foreach (var requiredLibraryConsumer in _requiredLibraryConsumers)
            {
                if (IsRelevantObjectAdded(e.ProjectHandle, e.ObjectGuid, requiredLibraryConsumer, out IEnumerable<IRequiredLibrary> requiredLibraries)
                    && requiredLibraries.Any())
                {
                    // The owning library manager is looked up only once, when the first consumer
                    // yields libraries; if no manager is found, required stays null and the lookup
                    // is tried again for the next consumer.
                    if (required == null)
                    {
                        libManStub = DetermineLibManObject(e.ProjectHandle, e.ObjectGuid);
                        if (libManStub != null)
                        {
                            required = GetRequiredLibrariesOrCreateNewOne(libManStub.ObjectGuid);
                            libManObject = _objectMgrFacade.GetObjectToRead(e.ProjectHandle, libManStub.ObjectGuid)?.Object as ILibManObject;
                        }
                    }

                    foreach (var requiredLibrary in requiredLibraries)
                    {
                        // The library manager object is read again when the earlier read produced
                        // nothing or an object without a MetaObject, so the facade call gets a
                        // live object whenever one can be read.
                        if (libManObject?.MetaObject == null && libManStub != null)
                        {
                            libManObject = _objectMgrFacade.GetObjectToRead(e.ProjectHandle, libManStub.ObjectGuid)?.Object as ILibManObject;
                        }

                        // ConvertToRequiredLibrary only casts, so the reference is added to the
                        // same object the consumer returned.
                        var reqLib = ConvertToRequiredLibrary(requiredLibraryConsumer, requiredLibrary);
                        reqLib.AddReference(e.ObjectGuid);
                        // The facade is told about a library only when AddRequiredLibrary reports
                        // true; a false result leaves the library manager untouched.
                        if (required != null && required.AddRequiredLibrary(reqLib))
                        {
                            _libManObjectFacade.AddLibrary(reqLib, libManObject);

                            if (reqLib.Pinned)
                            {
                                // Each call gets null when reqLib is not of that interface, so
                                // only the call matching the library's kind carries an object.
                                required.MarkAsPinned(reqLib as IRequiredPlaceholderLibrary);
                                required.MarkAsPinned(reqLib as IRequiredInterfaceLibrary);
                            }
                        }
                    }
                }
            }
        }

        private bool HandleRemoveLibManObject(Guid gdRemovedObject)
        {
            // Only guids of library managers are keys, so a true result means the removed object
            // was a library manager.
            if (_htRequiredLibraries.ContainsKey(gdRemovedObject))
            {
                _htRequiredLibraries.Remove(gdRemovedObject);
                return true;
            }

            return false;
        }

        private void HandleRemovingLibraryRequiringObject(int iProjectHandle, Guid objectGuid)
        {
            // An object that no longer exists cannot be described by a stub, so nothing is
            // captured for it.
            if (!_objectMgrFacade.ExistsObject(iProjectHandle, objectGuid)) return;

            var removedObject = _objectMgrFacade.GetMetaObjectStub(iProjectHandle, objectGuid);
            if (removedObject == null) return;

            var requiredLibariesOfRemovedObject = new List<IRequiredLibrary>();
            // Only filtering consumers can answer for one specific object; the others are covered
            // later by their fixed RequiredLibraries list.
            foreach (var requiredLibraryConsumer in _requiredLibraryConsumers.OfType<IRequiredLibraryConsumerSupportsFiltering>())
            {
                var requiredLibraries = requiredLibraryConsumer
                    .GetRequiredLibraries(new IMetaObjectStub[] { removedObject })
                    .Select((IRequiredLibraryWithReferences rl) => rl.RequiredLibrary);
                requiredLibariesOfRemovedObject.AddRange(requiredLibraries);
            }

            if (requiredLibariesOfRemovedObject.Any())
            {
                // The capture is stored only when it is non-empty and is read back and removed by
                // IsRelevantObjectRemoved during OnObjectRemoved.
                _htRequiredLibrariesOfRemovedObject[objectGuid] = requiredLibariesOfRemovedObject;
            }
        }

        private void HandleRemoveLibraryRequiringObject(IMetaObject removedObject)
        {
            RequiredLibraries required = null;
            ILibManObject libManObject = null;
            IMetaObjectStub libManStub = null;

            foreach (var requiredLibraryConsumer in _requiredLibraryConsumers)
            {
                if (IsRelevantObjectRemoved(removedObject, requiredLibraryConsumer, out IEnumerable<IRequiredLibrary> requiredLibraries)
                    && requiredLibraries.Any())
                {
                    if (required == null)
                    {
                        // The owning library manager is taken from the references recorded when
                        // libraries were added, not from the owner chain of the removed object.
                        libManStub = DetermineLibManObjectForDelete(removedObject.ProjectHandle, removedObject.ObjectGuid);
                        if (libManStub != null)
                        {
                            required = GetRequiredLibrariesOrCreateNewOne(libManStub.ObjectGuid);
                            libManObject = _objectMgrFacade.GetObjectToRead(removedObject.ProjectHandle, libManStub.ObjectGuid)?.Object as ILibManObject;
                        }
                    }

                    if (requiredLibraries.Any())
                    {
                        foreach (var requiredLibrary in requiredLibraries)
                        {
                            if (libManObject?.MetaObject == null && libManStub != null)
                            {
                                libManObject = _objectMgrFacade.GetObjectToRead(removedObject.ProjectHandle, libManStub.ObjectGuid)?.Object as ILibManObject;
                            }

                            var reqLib = ConvertToRequiredLibrary(requiredLibraryConsumer, requiredLibrary);
                            // The removed object's guid is attached as a reference, matching how
                            // it was recorded on add, so RemoveRequiredLibrary can match it
                            // against the stored library.
                            reqLib.AddReference(removedObject.ObjectGuid);
                            // The facade removes the library only when RemoveRequiredLibrary
                            // reports true.
                            if (required != null && required.RemoveRequiredLibrary(reqLib))
                            {
                                _libManObjectFacade.RemoveLibrary(reqLib, libManObject);
                            }
                        }
                    }
                }
            }
        }

        private IMetaObjectStub DetermineLibManObjectForDelete(int iProjectHandle, Guid objectGuid)
        {
            // The first library manager entry that references the object wins; with no match the
            // result is null and no removal reaches any manager.
            foreach (var keyValue in _htRequiredLibraries)
            {
                if (keyValue.Value.ContainsReference(objectGuid))
                {
                    return _objectMgrFacade.GetMetaObjectStub(iProjectHandle, keyValue.Key);
                }
            }
            return null;
        }

        private IMetaObjectStub DetermineLibManObject(int iProjectHandle, Guid objectGuid)
        {
            IMetaObjectStub libManOwner = null;
            // first try to find the parent object being of type IApplicationObject
            var parent = _objectMgrFacade.FindOwningObject(iProjectHandle, objectGuid, typeof(IApplicationObject));
            // With no owning application, the fallback is any library manager whose parent guid is
            // Guid.Empty, meaning one lying directly in the project root.
            if (parent == null)
            {
                // in not standard situation try to find the LibraryManager in the root folder.
                var parentRoot = _objectMgrFacade.GetAllObjects(iProjectHandle, typeof(ILibManObject))
                    .FirstOrDefault(obj => Guid.Empty == obj.MetaObject.ParentObjectGuid);

                if (parentRoot != null)
                {
                    return _objectMgrFacade.GetMetaObjectStub(parentRoot.MetaObject.ProjectHandle, parentRoot.MetaObject.ObjectGuid);
                }
            }
            else
            {
                var resultList = _objectMgrFacade.GetAllMetaObjectStubs(iProjectHandle, typeof(ILibManObject), parent.ObjectGuid);
                // A result is accepted only if the application holds exactly one library manager;
                // zero or several give null.
                if (resultList.Count == 1)
                {
                    libManOwner = resultList[0];
                }
            }

            return libManOwner;
        }

        /// <summary>
        /// Get-or-create: the first request for a library manager guid creates an empty entry and
        /// stores it in the map.
        /// </summary>
        private RequiredLibraries GetRequiredLibrariesOrCreateNewOne(Guid gdLibMaObject)
        {
            if (!_htRequiredLibraries.TryGetValue(gdLibMaObject, out RequiredLibraries required))
            {
                required = new RequiredLibraries();
                _htRequiredLibraries.Add(gdLibMaObject, required);
            }
            return required;
        }

        private RequiredLibrary ConvertToRequiredLibrary(IRequiredLibraryConsumer requiredLibraryConsumer,
            IRequiredLibrary requiredLib)
        {
            // Only RequiredLibrary subclasses carry references and hash keys, so any other
            // implementation of the interface is rejected with the consumer named in the message.
            var reqLib = requiredLib as RequiredLibrary;
            if (reqLib == null)
            {
                throw new InvalidOperationException("IRequiredLibraryConsumer.GetRequiredLibraries ("
                    + requiredLibraryConsumer.Consumer + ")"
                    + " must not return used defined implementations of interface IRequiredLibrary");
            }

            return reqLib;
        }

        private IEnumerable<IMetaObjectStub> DetermineAllManagedObjects(int iProjectHandle,
            Guid gdApplication,
            IRequiredLibraryConsumer requiredLibraryConsumer)
        {
            // All objects of the consumer's managed type are fetched and then filtered by owning
            // application. Example: three such objects, two under application A and one under B,
            // give two stubs for A.
            var allManagedObjects = _objectMgrFacade.GetAllObjects(iProjectHandle, requiredLibraryConsumer.ManagedObjectType);
            var managedObjectStubs = new List<IMetaObjectStub>();
            foreach (var mo in allManagedObjects)
            {
                var parentApp = _objectMgrFacade.FindOwningObject(iProjectHandle, mo.MetaObject.ObjectGuid, typeof(IApplicationObject));
                if (parentApp != null && parentApp.ObjectGuid == gdApplication)
                {
                    managedObjectStubs.Add(_objectMgrFacade.GetMetaObjectStub(iProjectHandle, mo.MetaObject.ObjectGuid));
                }
            }

            return managedObjectStubs;
        }

        private IEnumerable<IRequiredLibrary> CollectRequiredLibraries(int iProjectHandle, Guid gdApplication,
            IRequiredLibraryConsumer requiredLibraryConsumer)
        {
            // As an iterator this body runs only when the result is enumerated; with no managed
            // objects in the application it yields nothing.
            var managedObjects = DetermineAllManagedObjects(iProjectHandle, gdApplication, requiredLibraryConsumer);
            if (!managedObjects.Any())
            {
                yield break;
            }

            if (requiredLibraryConsumer is IRequiredLibraryConsumerSupportsFiltering filterConsumer)
            {
                // A filtering consumer is asked once for all managed objects together and returns
                // each library with its own references.
                var requiredLibraries = filterConsumer.GetRequiredLibraries(managedObjects).ToArray();

                foreach (var requiredLibrary in requiredLibraries)
                {
                    var reqLib = ConvertToRequiredLibrary(requiredLibraryConsumer, requiredLibrary.RequiredLibrary);
                    // The references the consumer reports are copied onto the library object,
                    // which is also the object yielded.
                    reqLib.AddReferences(requiredLibrary.References);
                    yield return requiredLibrary.RequiredLibrary;
                }
            }
            else
            {
                var requiredLibraries = requiredLibraryConsumer.RequiredLibraries;
                foreach (var requiredLibrary in requiredLibraries)
                {
                    var reqLib = ConvertToRequiredLibrary(requiredLibraryConsumer, requiredLibrary);
                    // A non-filtering consumer cannot say which object needs which library, so
                    // every managed object becomes a reference of every library. Example: two
                    // libraries and three objects give three references on each library.
                    var references = managedObjects.Select(mos => mos.ObjectGuid);
                    reqLib.AddReferences(references);
                    yield return requiredLibrary;
                }
            }
        }

        private void CollectRequiredLibraries(int iProjectHandle)
        {
            var allLibraryManagers = _objectMgrFacade.GetAllObjects(iProjectHandle, typeof(ILibManObject));

            foreach (var libMan in allLibraryManagers)
            {
                // Objects returned by the type query are still checked with a pattern match before
                // use.
                if (libMan is ILibManObject libManObject)
                {
                    CollectRequiredLibraries(iProjectHandle, libManObject);
                }
            }
        }

        private void CollectRequiredLibraries(int iProjectHandle, ILibManObject libManObject)
        {
            // A library manager with no owning application is skipped and gets no map entry.
            var parent = _objectMgrFacade.FindOwningObject(iProjectHandle, libManObject.MetaObject.ObjectGuid, typeof(IApplicationObject));
            if (parent != null)
            {
                // The entry is reused if it exists, so libraries are added to the current set
                // rather than replacing it.
                var required = GetRequiredLibrariesOrCreateNewOne(libManObject.MetaObject.ObjectGuid);

                foreach (var requiredLibraryConsumer in _requiredLibraryConsumers)
                {
                    var requiredLibraries = CollectRequiredLibraries(iProjectHandle, parent.ObjectGuid, requiredLibraryConsumer);
                    if (requiredLibraries.Any())
                    {
                        foreach (var requiredLibrary in requiredLibraries)
                        {
                            var reqLib = ConvertToRequiredLibrary(requiredLibraryConsumer, requiredLibrary);
                            required.AddRequiredLibrary(reqLib);
                        }
                    }
                }

                // Loading is triggered once per library manager, after every consumer has
                // contributed.
                _libManObjectFacade.EnsureLibrariesLoaded(required.RequiredLibs, libManObject);
            }
        }

        /// <summary>
        /// Builds the map entry the same way as the collecting overload, but asks the facade for
        /// too-old placeholder resolutions instead of loading libraries; the map is filled as a
        /// side effect.
        /// </summary>
        private IEnumerable<ITooOldPlaceholderResolution> CollectTooOldPlaceholderResolutions(int iProjectHandle, ILibManObject libManObject)
        {
            var parent = _objectMgrFacade.FindOwningObject(iProjectHandle, libManObject.MetaObject.ObjectGuid, typeof(IApplicationObject));
            if (parent != null)
            {
                var required = GetRequiredLibrariesOrCreateNewOne(libManObject.MetaObject.ObjectGuid);

                foreach (var requiredLibraryConsumer in _requiredLibraryConsumers)
                {
                    var requiredLibraries = CollectRequiredLibraries(iProjectHandle, parent.ObjectGuid, requiredLibraryConsumer);
                    if (requiredLibraries.Any())
                    {
                        foreach (var requiredLibrary in requiredLibraries)
                        {
                            var reqLib = ConvertToRequiredLibrary(requiredLibraryConsumer, requiredLibrary);
                            required.AddRequiredLibrary(reqLib);
                        }
                    }
                }

                return _libManObjectFacade.CollectTooOldPlaceholderResolutions(required.RequiredLibs, libManObject);
            }

            // A library manager without an owning application contributes no resolutions.
            return Enumerable.Empty<ITooOldPlaceholderResolution>();
        }

        private bool IsRelevantObjectAdded(
            int nProjectHandle,
            Guid objectGuid,
            IRequiredLibraryConsumer requiredLibraryConsumer,
            out IEnumerable<IRequiredLibrary> requiredLibraries)
        {
            bool consumerIsRelevant = false;
            IMetaObjectStub stub = null;
            // A missing object or a type mismatch makes the consumer irrelevant, and the out value
            // is an empty array.
            if (_objectMgrFacade.ExistsObject(nProjectHandle, objectGuid))
            {
                stub = _objectMgrFacade.GetMetaObjectStub(nProjectHandle, objectGuid);
                // Relevance is judged by the stub's declared type, since the object has only just
                // been added.
                consumerIsRelevant = requiredLibraryConsumer.ManagedObjectType.IsAssignableFrom(stub.ObjectType);
            }

            if (consumerIsRelevant)
            {
                if (requiredLibraryConsumer is IRequiredLibraryConsumerSupportsFiltering filterConsumer)
                {
                    requiredLibraries = filterConsumer
                        .GetRequiredLibraries(new IMetaObjectStub[] { stub })
                        .Select((IRequiredLibraryWithReferences rl) => rl.RequiredLibrary);
                }
                else
                {
                    requiredLibraries = requiredLibraryConsumer.RequiredLibraries;
                }
            }
            else
            {
                // Callers test the out value with Any, so an empty array is returned here.
                requiredLibraries = new IRequiredPlaceholderLibrary[0];
            }

            return consumerIsRelevant;
        }

        private bool IsRelevantObjectRemoved(IMetaObject removedObject, IRequiredLibraryConsumer requiredLibraryConsumer,
            out IEnumerable<IRequiredLibrary> requiredLibraries)
        {
            // Relevance here is tested against the live object instance rather than a stub type.
            var consumerIsRelevant = requiredLibraryConsumer.ManagedObjectType.IsInstanceOfType(removedObject.Object);
            if (consumerIsRelevant)
            {
                // A capture from OnObjectRemoving takes precedence and is removed on first use, so
                // a later relevant consumer for the same object falls back to its fixed list.
                if (_htRequiredLibrariesOfRemovedObject.TryGetValue(removedObject.ObjectGuid, out requiredLibraries))
                {
                    _htRequiredLibrariesOfRemovedObject.Remove(removedObject.ObjectGuid);
                    return consumerIsRelevant;
                }

                // Without a capture, the consumer's fixed RequiredLibraries list is used, for
                // filtering and non-filtering consumers alike.
                requiredLibraries = requiredLibraryConsumer.RequiredLibraries;
                return consumerIsRelevant;
            }

            requiredLibraries = new IRequiredPlaceholderLibrary[0];
            return consumerIsRelevant;
        }

        /// <inheritdoc />
        public IEnumerable<ITooOldPlaceholderResolution> CollectTooOldPlaceholderResolutions(int iProjectHandle,
            IEnumerable<IRequiredLibraryConsumer> requiredLibraryConsumers)
        {
            // Like the other public entry points, the consumer set passed here replaces the stored
            // one before any collection runs.
            _requiredLibraryConsumers = requiredLibraryConsumers;
            var tooOldPlaceholderResolutions = new List<ITooOldPlaceholderResolution>();
            var allLibraryManagers = _objectMgrFacade.GetAllObjects(iProjectHandle, typeof(ILibManObject));

            foreach (var libMan in allLibraryManagers)
            {
                if (libMan is ILibManObject libManObject)
                {
                    // Results from every library manager in the project are combined into one
                    // list.
                    tooOldPlaceholderResolutions.AddRange(CollectTooOldPlaceholderResolutions(iProjectHandle, libManObject));
                }
            }

            return tooOldPlaceholderResolutions;
        }
    }
}
