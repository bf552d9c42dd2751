/*
 * Holds one serializable record of an object placed in a structured view: whether it is a root,
 * its meta object and object, the guid of its parent node, a string path and its child index. The
 * parameterless constructor lets storage create an empty instance and fill the tagged fields. The
 * other constructor captures everything at once, and every getter only returns a stored field.
 */
using System;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;


namespace PELTELOR.ElreVia.ObjectManager
{
    [StorageVersion("3.3.0.0")]
    [TypeGuid("{6198AD31-4B98-445c-927F-3258A0E82FE3}")]
    public class ObjectStreamEntry : GenericObject2, ISVObjectStreamEntry2
    {
        #region ObjectStreamEntry

        public ObjectStreamEntry()
        { 
        }

        public ObjectStreamEntry(bool bIsRoot, IMetaObject metaObject, Guid parentSVNodeGuid, string[] path)
        {
            _bIsRoot = bIsRoot;
            _metaObject = metaObject;
            // The object and child index are copied out of the meta object here; the getters
            // return these stored values and do not ask the meta object again.
            _object = _metaObject.Object;
            _parentSVNodeGuid = parentSVNodeGuid;
            _path = path;
            _iChildIndex = metaObject.Index;

        }
        #endregion

        #region ISVObjectStreamEntry members

        public bool IsRoot { get { return _bIsRoot; } }
        public IMetaObject MetaObject { get { return _metaObject; } }
        public IObject Object { get { return _object; } }
        public Guid ParentSVNodeGuid { get { return _parentSVNodeGuid; } }
        public string[] Path { get { return _path; } }
        public int ChildIndex { get { return _iChildIndex; } }

        #endregion
        #region Serialized fields

        [DefaultSerialization("IsRoot")]
		[StorageVersion("3.3.0.0")]
		private bool _bIsRoot;

		[DefaultSerialization("MetaObject")]
		[StorageVersion("3.3.0.0")]
		private IMetaObject _metaObject;

		[DefaultSerialization("Object")]
		[StorageVersion("3.3.0.0")]
		private IObject _object;
        
		[DefaultSerialization("ParentSVNodeGuid")]
		[StorageVersion("3.3.0.0")]
		private Guid _parentSVNodeGuid;

		[DefaultSerialization("Path")]
		[StorageVersion("3.3.0.0")]
		private string[] _path;

        /// <summary>
        /// Starts at -1, which the parameterless constructor leaves in place. It is the only field
        /// marked ignorable, and it is tagged with a later storage version than the other fields.
        /// </summary>
        [DefaultSerialization("Index")]
        [StorageVersion("3.5.0.0")]
        [StorageIgnorable]
        private int _iChildIndex = -1;

		#endregion
    }
}
