/*
 * An object property that maps each structured view guid to the folder guid the object is shown
 * under there. Only the dictionary is stored, as "Folders".
 */
using System;
using System.Linq;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.ObjectManager
{
	/// <summary>
	/// The folder an object is shown in, per structured view.
	/// </summary>
	[TypeGuid("{3B7D9E14-2A5C-4F68-8D90-1E2F3A4B5C63}")]
	[StorageVersion("3.3.0.0")]
	public class SVFoldersProperty : GenericObject2, ISVFoldersProperty
	{
		[DefaultSerialization("Folders")]
		[StorageVersion("3.3.0.0")]
		private LDictionary<Guid, Guid> _folders = new LDictionary<Guid, Guid>();

		public SVFoldersProperty()
		{
		}

		public Guid[] StructuredViews => _folders.Keys.ToArray();

		/// <summary>
		/// A view with no entry gives Guid.Empty.
		/// </summary>
		public Guid GetParentObject(Guid structuredViewGuid)
			=> _folders.TryGetValue(structuredViewGuid, out Guid parent) ? parent : Guid.Empty;

		/// <summary>
		/// Setting a view again replaces its earlier folder.
		/// </summary>
		public void SetParentObject(Guid structuredViewGuid, Guid parentObjectGuid)
			=> _folders[structuredViewGuid] = parentObjectGuid;
	}
}
