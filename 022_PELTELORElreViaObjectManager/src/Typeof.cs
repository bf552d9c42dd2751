/*
 * Every member is a static readonly field set with typeof, so each one holds a single Type object
 * for the life of the process. Code elsewhere in this assembly uses them, for example
 * Typeof.IFolderObject.IsAssignableFrom(type), or Typeof.Strings as the owner in a resource
 * lookup.
 */
using System;
using System.Collections;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.DeviceObject;

namespace PELTELOR.ElreVia.ObjectManager
{
	// helper class with Type-Members (e.g. Typeof.Guid)
	// note that these members are initiated as static class members
	// so that they are avaible before the class is used first
	internal static class Typeof
	{
		// scallarers
		public readonly static Type Strings = typeof (Strings);
		
		// other collections
		public static readonly Type System_Collections_IList = typeof (IList);
		public static readonly Type System_Collections_IDictionary = typeof (IDictionary);

		// Attributes
		public readonly static Type GenericObject = typeof (GenericObject);
		public readonly static Type GenericObject2 = typeof (GenericObject2);
		/// <summary>
		/// These attribute types match the ones placed on serialized fields, such as the three on
		/// ObjectStreamEntry's child index field.
		/// </summary>
		public readonly static Type StorageVersionAttribute = typeof(StorageVersionAttribute);
		public readonly static Type DefaultSerializationAttribute = typeof (DefaultSerializationAttribute);
		public readonly static Type StorageIgnorableAttribute = typeof(StorageIgnorableAttribute);
		public readonly static Type StorageDefaultValueBaseAttribute = typeof(StorageDefaultValueBaseAttribute);
		public readonly static Type StorageSaveAsArrayAttribute = typeof(StorageSaveAsArrayAttribute);
	    public readonly static Type StorageSaveAsNonGenericCollectionAttribute = typeof(StorageSaveAsNonGenericCollectionAttribute);
	    public readonly static Type StorageSaveAsLegacyGenericCollectionAttribute = typeof(StorageSaveAsLegacyGenericCollectionAttribute);
		public readonly static Type DefaultDuplicationAttribute = typeof(DefaultDuplicationAttribute);

		// Misc
		public readonly static Type Object = typeof (object);
		public readonly static Type GetterDelegate = typeof (GetterDelegate);
		public readonly static Type SetterDelegate = typeof (SetterDelegate);

		// Object Reader
		public static readonly Type IObjectFactory = typeof(IObjectFactory);
		
		public static readonly Type IHasLocalizedDisplayName = typeof(IHasLocalizedDisplayName);
        public static readonly Type IOrderedSubObjects = typeof(IOrderedSubObjects);
        public static readonly Type IKnowMyOrderedSubObjectsInAdvance = typeof(IKnowMyOrderedSubObjectsInAdvance);
        public static readonly Type IObjectNameConflictChecker        = typeof(IObjectNameConflictChecker);
        public static readonly Type ITransientObject = typeof(ITransientObject);
        public static readonly Type IMergeableObject = typeof (IMergeableObject);
        /// <summary>
        /// SVMultipleAdditionData checks this with IsAssignableFrom to decide whether an addition
        /// is a folder, which changes how its parent is reported.
        /// </summary>
        public static readonly Type IFolderObject = typeof (IFolderObject);
        public static readonly Type IUnknownObject = typeof (IUnknownObject);
        public static readonly Type IObjectRelationshipCheckProvider = typeof(IObjectRelationshipCheckProvider);

        public static readonly Type IProjectConverterFactory          = typeof(IProjectConverterFactory);

        public static readonly Type IDeviceObject = typeof(IDeviceObject);
        /// <summary>
        /// Type of the property that PastedObject.ReplaceGuid filters for when it rewrites per-view
        /// parent guids.
        /// </summary>
        public static readonly Type SVFoldersProperty                 = typeof(SVFoldersProperty);

        /// <summary>
        /// Type of the attribute whose FromObject call gives the type guid that
        /// PastedObject.RemoveProperty compares against.
        /// </summary>
        public static readonly Type TypeGuidAttribute = typeof(TypeGuidAttribute);
	}
}
