/*
 * Holds the meta objects of one project in a dictionary keyed by object guid. Add stores under the
 * object's own guid and replaces any entry that has the same guid. TryGet and Get look entries up
 * without throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Utilities;
using ELREVIA.ProjectFormat.Engine;

namespace PELTELOR.ElreVia.ObjectManager
{
	/// <summary>
	/// The meta objects of one project by object guid.
	/// </summary>
	internal class MetaObjectsCollection : IMetaObjectCollection
	{
		private readonly LDictionary<Guid, MetaObject> _metaObjects = new LDictionary<Guid, MetaObject>();

		public int Count => _metaObjects.Count;

		public IMetaObject this[Guid objectGuid] => _metaObjects[objectGuid];

		public IEnumerable<MetaObject> AllMetaObjects => _metaObjects.Values;

		/// <summary>
		/// The cast throws for an IMetaObject that is not a MetaObject of this assembly. bLoaded
		/// does not change what is stored.
		/// </summary>
		public void Add(IMetaObject metaObject, bool bLoaded)
			=> _metaObjects[metaObject.ObjectGuid] = (MetaObject)metaObject;

		public void Remove(Guid objectGuid)
			=> _metaObjects.Remove(objectGuid);

		public bool Contains(Guid objectGuid)
			=> _metaObjects.ContainsKey(objectGuid);

		public bool TryGet(Guid objectGuid, out IMetaObject metaObject)
		{
			bool bFound = _metaObjects.TryGetValue(objectGuid, out MetaObject mo);
			metaObject = mo;
			return bFound;
		}

		/// <summary>
		/// Returns null for an unknown guid; callers such as GetMeta in the object manager turn
		/// that into their own exception.
		/// </summary>
		internal MetaObject Get(Guid objectGuid)
			=> _metaObjects.TryGetValue(objectGuid, out MetaObject mo) ? mo : null;

		/// <summary>
		/// Enumerates a list copied when enumeration starts, so adding or removing entries does not
		/// disturb an enumeration already running.
		/// </summary>
		public IEnumerator<IMetaObject> GetEnumerator()
			=> _metaObjects.Values.Cast<IMetaObject>().ToList().GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
