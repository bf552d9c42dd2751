/*
 * Describes one object in a batch addition to a structured view and relays its progress back to
 * the caller. Each entry hangs either under another entry, for nested additions, or under an
 * existing SVNode, and sits one level deeper than that parent. The object and properties come from
 * delegates, and their results are cached. The lower layer reports outcomes through WasAdded,
 * WasMerged, ChildrenAdded, Loaded and EventsCalled, which forward progress upstream. Exceptions
 * are collected rather than rethrown, and the entry also serves as an IPastedObject whose mutating
 * members throw.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ObjectManager
{
    internal class SVMultipleAdditionData<TCallerContext> : IMultipleAdditionData
    {
        #region fields

        /// <summary>
        /// Shared empty list that EventExceptions returns when no event failed, so callers never
        /// receive null.
        /// </summary>
        private static readonly IList<Exception> NO_EXCEPTIONS = new Exception[0];
        private readonly SVMultipleAdditionData<TCallerContext> _parent;
        private SVNode _parentNode;
        private readonly int _iIndex;
        private readonly int _iLevel;
        private readonly Guid _expectedGuid;
        private readonly string _name;
        private readonly Type _objectType;
        private readonly Func<IObject> _getObject;
        private readonly Func<IObjectProperty[]> _getProperties;
        private readonly IPastedObject _pastedObject;
        private readonly ActionContext _actionContext;


        /// <summary>
        /// Set only by WasAdded or WasMerged and Guid.Empty until then. Child entries read it to
        /// resolve their parent.
        /// </summary>
        private Guid _newGuid;
        private bool _merged;
        private bool _added;

        private readonly StructuredView _structuredView;
        private readonly TCallerContext _callerContext;
        private readonly ObjectAdditionProgressHandler<TCallerContext> _upstreamHandler;
        private Exception _additionException;
        private LList<Exception> _eventExceptions;
        private IObject _cachedObject;
        private IObjectProperty[] _cachedProperties;

        #endregion fields
        #region construction

        public SVMultipleAdditionData(
            SVMultipleAdditionData<TCallerContext> parent,
            Guid expectedGuid,
            string stName,
            Type objectType,
            Func<IObject> getObject,
            Func<IObjectProperty[]> getProperties,
            SVNode parentNode,
            int iIndex,
            StructuredView structuredView,
            TCallerContext callerContext,
            ObjectAdditionProgressHandler<TCallerContext> upstreamHandler,
            bool setPastedObject,
            ActionContext actionContext)
        {
            // At most one parent kind may be given: a parent entry for nested additions or an
            // existing node. With neither, the level is 0. For example, a child of a node at level
            // 2 gets level 3.
            Debug.Assert(parent == null || parentNode == null);
            _parent = parent;
            if (parent != null)
            {
                _iLevel = parent.Level + 1;
            }
            else if (parentNode != null)
            {
                _iLevel = parentNode.Level + 1;
            }
            else
            {
                _iLevel = 0;
            }
            _parentNode = parentNode;
            _iIndex = iIndex;
            _expectedGuid = expectedGuid;
            _name = stName;
            _objectType = objectType;
            _getObject = getObject;
            _getProperties = getProperties;
            if (setPastedObject)
            {
                // If the caller context is itself an IPastedObject, that object is exposed.
                // Otherwise this entry answers through its explicit IPastedObject members.
                _pastedObject = (callerContext as IPastedObject) ?? this;
            }
            else
            {
                _pastedObject = null;
            }
            _actionContext = actionContext;

            _structuredView = structuredView;
            _callerContext = callerContext;
            _upstreamHandler = upstreamHandler;
        }

        #endregion construction
        #region internal

        internal int Level
        {
            get
            {
                return _iLevel;
            }
        }

        internal TCallerContext CallerContext { get { return _callerContext; } }

        internal StructuredView StructuredView { get { return _structuredView; } }

        /// <summary>
        /// Resolves a parent entry to its node lazily. The parent must already have been added or
        /// merged, so its NewGuid is looked up in the view, and the node is cached in _parentNode
        /// for later calls.
        /// </summary>
        internal ISVNode GetSVParentNode()
        {
            if (_parentNode == null && _parent != null)
            {
                Debug.Assert(_parent.NewGuid != Guid.Empty);

                _parentNode = (SVNode)StructuredView.GetNode(_parent.NewGuid);
                Debug.Assert(_parentNode != null);
            }
            return _parentNode;
        }

        /// <summary>
        /// Finds the nearest non-folder owner of the object. Folders always get an empty parent.
        /// Otherwise the chain of parent entries is walked past folder entries, and the first
        /// non-folder entry supplies its NewGuid. If all of them are folders, the walk goes on in
        /// the node tree from the last parent node reached and skips folder nodes. Guid.Empty
        /// results when nothing is found.
        /// </summary>
        public ParentInfo GetParentInfo()
        {
            ParentInfo result = null;
            try
            {
                // A failed parent makes this addition fail too; the parent's exception is wrapped
                // under a localized message.
                if (_parent != null && _parent.AdditionException != null)
                {
                    throw new InvalidOperationException(String.Format(APEnvironment.Engine.ResourceManager.
                                                            GetString(Typeof.Strings, "CannotAddObjectBecauseParentFailed"),
                                                            _parent.AdditionException.Message),
                                                        _parent.AdditionException);
                }
                if (Typeof.IFolderObject.IsAssignableFrom(_objectType))
                {
                    // folders are generated by SVPous etc. and are only
                    // RConstaints-relevant additions to the node tree. Thus
                    // it is impossible to correctly determine the parent of
                    // a folder and don't try; toplevel additions put the folder
                    // in the root.
                    result = new ParentInfo(Guid.Empty);
                    return result;
                }
                // find the closes non-folder parent that is actually to be added
                // and use that (non-folder objects can have no folders as parents)
                SVMultipleAdditionData<TCallerContext> additionDataWalker = _parent;
                ISVNode svNodeWalker = _parentNode;
                for ( ;
                    additionDataWalker != null &&
                    Typeof.IFolderObject.IsAssignableFrom(additionDataWalker.ObjectType);
                    additionDataWalker = additionDataWalker._parent)
                {
                    // Tracks the node that the topmost folder entry hangs under, so the node-tree
                    // walk below starts where the chain of entries ends.
                    svNodeWalker = additionDataWalker._parentNode;
                }
                if (additionDataWalker != null)
                {
                    Debug.Assert(!Typeof.IFolderObject.IsAssignableFrom(additionDataWalker.ObjectType));
                    result = new ParentInfo(additionDataWalker.NewGuid);
                    return result;
                }
                // no addition data walked up? walk up the nodetree to find
                // the closest parent
                while (svNodeWalker != null && svNodeWalker.IsFolder)
                {
                    svNodeWalker = svNodeWalker.Parent;
                }
                if (svNodeWalker != null)
                {
                    result = new ParentInfo(svNodeWalker.ObjectGuid);
                    return result;
                }

                result = new ParentInfo(Guid.Empty);
                return result;
            }
            finally
            {
                // finally set the folder object guid to indicate that
                // the object is a direct child of a folder but potentially
                // not the real non-folder parent
                if (result != null && _parent != null && Typeof.IFolderObject.IsAssignableFrom(_parent.ObjectType))
                {
                    // Runs on every return path that produced a result, the folder case included,
                    // and records for this view the folder entry that is the direct parent, next
                    // to the non-folder parent.
                    result.SetFolderObjectGuid(_structuredView.StructuredViewGuid, _parent.NewGuid);
                }
            }
        }

        #endregion internal
        #region additional info

        public Guid ExpectedGuid
        {
            get { return _expectedGuid; }
        }

        public string Name
        {
            get { return _name; }
        }

        public Type ObjectType { get { return _objectType; } }

        /// <summary>
        /// Calls the delegate on first use and returns the same instance afterwards. A null result
        /// is not cached, so the delegate runs again on the next call. A folder object also gets
        /// this view's guid here.
        /// </summary>
        public IObject GetObject()
        {
            if (_cachedObject == null)
            {
                _cachedObject = _getObject();
                // if this is a folder object we can set its structured view guid here
                if (_cachedObject is IFolderObject)
                {
                    ((IFolderObject)_cachedObject).StructuredViewGuid = StructuredView.StructuredViewGuid;
                }
            }
            return _cachedObject;
        }

        public IObjectProperty[] GetProperties()
        {
            if (_cachedProperties == null)
            {
                // As in GetObject, a null array from the delegate is not cached, so the delegate
                // is asked again on the next call.
                _cachedProperties = _getProperties();
            }
            return _cachedProperties;
        }

        public IPastedObject PastedObject { get { return _pastedObject; } }

        public ActionContext ActionContext { get { return _actionContext; } }
        #endregion additional info

        #region data for upstream

        internal Guid NewGuid
        {
            get { return _newGuid; }
            private set { _newGuid = value; }
        }

        internal bool Merged
        {
            get { return _merged; }
            private set { _merged = value; }
        }

        internal bool Added
        {
            get { return _added; }
            private set { _added = value; }
        }

        /// <summary>
        /// Reports progress with the parent guid taken from the parent entry, else from the parent
        /// node, else Guid.Empty. An exception from the handler goes to ExceptionDuringEvent
        /// instead of reaching the lower layer.
        /// </summary>
        private void CallUpstreamHandler(ObjectAdditionProgressType type)
        {
            if (_upstreamHandler != null)
            {
                try
                {
                    _upstreamHandler(CallerContext, _parent != null ? _parent.NewGuid
                                              : _parentNode != null ? _parentNode.ObjectGuid
                                                                    : Guid.Empty,
                                    NewGuid, type);
                }
                catch (Exception e)
                {
                    ExceptionDuringEvent(e);
                }
            }
        }

        /// <summary>
        /// Marks the object as newly created under actualGuid and clears any earlier merge flag
        /// before notifying upstream, so the handler sees the final guid.
        /// </summary>
        public void WasAdded(Guid actualGuid)
        {
            Debug.Assert(actualGuid != Guid.Empty);
            Added = true;
            Merged = false;
            NewGuid = actualGuid;
            CallUpstreamHandler(ObjectAdditionProgressType.ObjectWasAdded);
        }

        /// <summary>
        /// Counterpart of WasAdded for an object merged into an existing one: NewGuid becomes the
        /// merge target, so child entries resolve their parent to it.
        /// </summary>
        public void WasMerged(Guid mergeTarget)
        {
            Debug.Assert(mergeTarget != Guid.Empty);
            Added = false;
            Merged = true;
            NewGuid = mergeTarget;
            CallUpstreamHandler(ObjectAdditionProgressType.ObjectWasMerged);
        }

        public void ChildrenAdded()
        {
            CallUpstreamHandler(ObjectAdditionProgressType.AllChildrenWereAdded);
        }

        public void Loaded()
        {
            CallUpstreamHandler(ObjectAdditionProgressType.ObjectWasLoaded);
        }

        public void ExceptionDuringAddition(Exception ex)
        {
            // One addition failure is expected per entry. GetParentInfo of child entries checks it
            // before adding them.
            Debug.Assert(_additionException == null);
            _additionException = ex;
        }

        /// <summary>
        /// The list is created on the first failure and grows with each later one, since one entry
        /// notifies upstream several times.
        /// </summary>
        public void ExceptionDuringEvent(Exception ex)
        {
            if (_eventExceptions == null)
            {
                _eventExceptions = new LList<Exception>();
            }
            _eventExceptions.Add(ex);
        }

        #endregion data for upstream

        #region let lower layers (StructuredView) get at...

        internal Exception AdditionException { get { return _additionException; } }
        internal ICollection<Exception> EventExceptions
        {
            get
            {
                IList<Exception> result = _eventExceptions;
                return (result != null) ? result : NO_EXCEPTIONS;
            }
        }

        public int Index { get { return _iIndex; } }

        #endregion let lower layers (StructuredView) get at...
        #region let lower layers (StructuredView) give data

        /// <summary>
        /// The view is called back first, so its handling is finished before upstream receives
        /// AllEventsAreProcessed. An exception from the view propagates; an exception from the
        /// handler is collected.
        /// </summary>
        public void EventsCalled()
        {
            // this introduces two way communication necessary to call AfterRestore
            // immediately after all child data have arrived and before the upstream
            // data are assembled.
            StructuredView.HandleMultipleObjectAddition(this);


            CallUpstreamHandler(ObjectAdditionProgressType.AllEventsAreProcessed);
        }

        #endregion let lower layers (StructuredView) give data
        #region comparison

        /// <summary>
        /// Compares references: two entries count as siblings only when they share the same parent
        /// entry instance and the same node instance.
        /// </summary>
        internal bool HasSameParentAs(SVMultipleAdditionData<TCallerContext> y)
        {
            return ReferenceEquals(_parent, y._parent) && ReferenceEquals(_parentNode, y._parentNode);
        }

        #endregion comparison

        #region hide IPastedObject2 and 3

        /// <summary>
        /// These explicit members expose paste data as read-only; the members that would change it
        /// throw InvalidOperationException.
        /// </summary>
        void IPastedObject2.ChangeName(string stNewName)
        {
            // not provided by stated user
            throw new InvalidOperationException("Name change not allowed for AddMultipleObjects");
        }

        /// <summary>
        /// Uses the parent entry's ExpectedGuid, the guid before addition, then falls back to the
        /// parent node's guid and finally to Guid.Empty.
        /// </summary>
        Guid IPastedObject2.SrcParentSVNodeGuid
        {
            get
            {
                return (_parent != null)
                    ? _parent.ExpectedGuid
                    : ((_parentNode != null)
                        ? _parentNode.ObjectGuid
                        : Guid.Empty);
            }
        }

        int IPastedObject2.SrcChildIndex
        {
            get { return _iIndex; }
        }

        void IPastedObject2.RemoveProperty(Guid gdProperty)
        {
            // not provided by stated user
            throw new InvalidOperationException("Property change not allowed for AddMultipleObjects");
        }

        #endregion hide IPastedObject2

        #region hide IPastedObject explicitly

        /// <summary>
        /// Returns the actual guid, which stays Guid.Empty until WasAdded or WasMerged has run;
        /// OldObjectGuid returns the expected guid.
        /// </summary>
        Guid IPastedObject.ObjectGuid
        {
            get { return _newGuid; }
        }

        Guid IPastedObject.OldObjectGuid
        {
            get { return _expectedGuid; }
        }

        Guid IPastedObject.ParentSVNodeGuid
        {
            get
            {
                // Checks the parent node first, while OldParentSVNodeGuid prefers the parent
                // entry. The node is also set once GetSVParentNode has resolved a parent entry.
                return (_parentNode != null)
                        ? _parentNode.ObjectGuid
                        : ((_parent != null) ? _parent.NewGuid : Guid.Empty);
            }
            set
            {
                // not provided by stated user
                throw new InvalidOperationException("Parent change not allowed for AddMultipleObjects");
            }
        }

        Guid IPastedObject.OldParentSVNodeGuid
        {
            get
            {
                return (_parent != null)
                    ? _parent.ExpectedGuid
                    : ((_parentNode != null)
                        ? _parentNode.ObjectGuid
                        : Guid.Empty);
            }
        }

        int IPastedObject.PastePosition
        {
            // The batch index serves both as the paste position and as the source child index.
            get { return _iIndex; }
            set
            {
                // not provided by stated user
                throw new InvalidOperationException("Position change not allowed for AddMultipleObjects");
            }
        }

        IObject IPastedObject.Object
        {
            get { return GetObject(); }
            set
            {
                // not provided by stated user
                throw new InvalidOperationException("Instance change not allowed for AddMultipleObjects");
            }
        }

        string IPastedObject.Name
        {
            get { return _name; }
        }

        IObjectProperty[] IPastedObject.Properties
        {
            get { return GetProperties(); }
        }


        #endregion hide IPastedObject explicitly
    }
}
