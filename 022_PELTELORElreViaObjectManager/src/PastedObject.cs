/*
 * Carries one object being pasted along with its parent and object guids, name, properties, paste
 * position and source location, and lets the paste process rewrite them before insertion. The
 * constructor stores the parent and object guids twice. The Old properties keep the incoming
 * values, while ReplaceGuid and the ParentSVNodeGuid setter change only the current ones.
 * ChangeName keeps the original name in the same way, and NameChanged compares the two names.
 * RemoveProperty and ReplaceGuid edit the property set.
 */
using System;
using System.Linq;
using System.Diagnostics;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.ObjectManager
{
    internal class PastedObject : IPastedObject3
    {
        private Guid _oldParentSVNodeGuid;
        private Guid _parentSVNodeGuid;

        private Guid _oldObjectGuid;
        private Guid _objectGuid;

        private IObject _obj;
        private readonly string _stName;
        private string _stNameNew;
        private IObjectProperty[] _properties;
        private int _nPastePosition;
        private Guid _srcParentSVNodeGuid;
        private readonly int _iSrcChildIndex;
        private readonly ActionContext _actionContext;

        public PastedObject(Guid parentSVNodeGuid, Guid srcParentSVNodeGuid, int iSrcChildIndex, Guid objectGuid, IObject obj, string stName,
                            IObjectProperty[] properties, ActionContext actionContext)
        {
            _parentSVNodeGuid = parentSVNodeGuid;
            _oldParentSVNodeGuid = _parentSVNodeGuid;

            _objectGuid = objectGuid;
            _oldObjectGuid = _objectGuid;

            _obj = obj;
            _stName = stName;
            _stNameNew = stName;
            _properties = properties;
            // -1 means no paste position has been assigned yet; only the PastePosition setter
            // changes it.
            _nPastePosition = -1;
            _srcParentSVNodeGuid = srcParentSVNodeGuid;
            _iSrcChildIndex = iSrcChildIndex;
            _actionContext = actionContext;
        }

        /// <summary>
        /// Remaps one guid wherever this entry holds it: the current parent, the current object
        /// guid, and each per-view parent stored in any SVFoldersProperty among the properties. The
        /// old guids stay untouched. For example, after ReplaceGuid(A, B) with parent A,
        /// ParentSVNodeGuid returns B while OldParentSVNodeGuid still returns A.
        /// </summary>
        public void ReplaceGuid(Guid oldGuid, Guid newGuid)
        {
            if (_parentSVNodeGuid == oldGuid)
            {
                _parentSVNodeGuid = newGuid;
            }
            if (_objectGuid == oldGuid)
            {
                _objectGuid = newGuid;
            }
            foreach (SVFoldersProperty svFoldersProperty in _properties.OfType<SVFoldersProperty>())
            {
                Guid[] structuredViews = svFoldersProperty.StructuredViews;
                Debug.Assert(structuredViews != null);
                // Only views whose recorded parent equals oldGuid are rewritten; parents recorded
                // for other views stay as they were.
                foreach (var svGuid in structuredViews)
                {
                    if (svFoldersProperty.GetParentObject(svGuid) == oldGuid)
                    {
                        svFoldersProperty.SetParentObject(svGuid, newGuid);
                    }
                }
            }
        }

        #region IPastedObject implementation

        public Guid OldParentSVNodeGuid
        {
            get { return _oldParentSVNodeGuid; }
        }

        public Guid ParentSVNodeGuid
        {
            get { return _parentSVNodeGuid; }
            set
            {
                _parentSVNodeGuid = value;
            }
        }

        public Guid OldObjectGuid
        {
            get { return _oldObjectGuid; }
        }

        public Guid ObjectGuid
        {
            get { return _objectGuid; }
        }

        public int PastePosition
        {
            get
            {
                return _nPastePosition;
            }
            set
            {
                _nPastePosition = value;
            }
        }

        public IObject Object
        {
            get
            {
                return _obj;
            }
            set
            {
                _obj = value;
            }  
        }

        public string Name
        {
            get { return _stNameNew; }
        }

        public void ChangeName(string stNewName)
        {
            _stNameNew = stNewName;
        }

        public IObjectProperty[] Properties
        {
            get { return _properties; }
        }

        public bool NameChanged
        {
            get
            {
                // The comparison ignores case, so renaming "Pump" to "PUMP" does not count as a
                // change.
                return string.Compare(_stName, _stNameNew, true) != 0;
            }
        }

        public Guid SrcParentSVNodeGuid
        {
            get { return _srcParentSVNodeGuid; }
        }

        public int SrcChildIndex
        {
            get { return _iSrcChildIndex; }
        }

        public void RemoveProperty(Guid gdProperty)
        {
            // Builds a new array that leaves out every property whose type guid equals gdProperty,
            // so all matching entries are dropped. _properties is then pointed at the new array.
            LList<IObjectProperty> props = new LList<IObjectProperty>();
            foreach (IObjectProperty op in _properties)
            {
                if (gdProperty != TypeGuidAttribute.FromObject(op).Guid)
                {
                    props.Add(op);
                }
            }
            _properties = props.ToArray();
        }

        public ActionContext ActionContext { get { return _actionContext; } }
        #endregion //IPastedObject implemetation  
    }
}
