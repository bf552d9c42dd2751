namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using PELTELOR.ElreVia.Core.Components;

	/// <summary>
	/// A library manager item that references a library through a placeholder; the placeholder is
	/// resolved by the redirection of the library manager, the library profile or its default resolution.
	/// </summary>
	[TypeGuid("{C4B2E913-6F0A-4D85-A7E1-3B9C5D2F8A60}")]
	[StorageVersion("3.3.0.0")]
	public class PlaceholderLibManItem : LibManItem, IPlaceholderLibManItem2
	{
		[DefaultSerialization("PlaceholderName")]
		[StorageVersion("3.3.0.0")]
		private string _stPlaceholderName;

		[DefaultSerialization("DefaultResolution")]
		[StorageVersion("3.3.0.0")]
		private string _stDefaultResolution;

		[DefaultSerialization("ResolverGuid")]
		[StorageVersion("3.3.0.0")]
		private Guid _resolverGuid;

		/// <summary>
		/// Leaves both strings null and the GUID at Guid.Empty.
		/// </summary>
		public PlaceholderLibManItem()
		{
		}

		public PlaceholderLibManItem(string stPlaceholderName, string stDefaultResolution, Guid resolverGuid)
		{
			_stPlaceholderName = stPlaceholderName;
			_stDefaultResolution = stDefaultResolution;
			_resolverGuid = resolverGuid;
		}

		public override string Name => _stPlaceholderName;

		public string PlaceholderName => _stPlaceholderName;

		public string DefaultResolution => _stDefaultResolution;

		public Guid ResolverGuid => _resolverGuid;

		/// <summary>
		/// Resolves again on every read and passes no context.
		/// </summary>
		public IManagedLibrary EffectiveResolution => GetReferencedLibrary(null);

		/// <summary>
		/// The display name the placeholder resolves to, or null.
		/// </summary>
		internal string GetResolution(ILibraryResolutionContext ctx)
		{
			// Uses the owner's project, otherwise the primary project, and -1 when there is
			// neither.
			int nProjectHandle = Owner?.MetaObject?.ProjectHandle ?? APEnvironment.Engine.Projects.PrimaryProject?.Handle ?? -1;
			// An item without an owning object resolves with Guid.Empty.
			Guid libManObjectGuid = Owner?.MetaObject?.ObjectGuid ?? Guid.Empty;
			// The literal true is the consider-redirection argument; only the returned display
			// name is kept.
			return Common.ResolvePlaceholderLibrary(ctx, nProjectHandle, libManObjectGuid, _stPlaceholderName, _stDefaultResolution, true,
				_resolverGuid, out _, out _, out _);
		}

		protected override IManagedLibrary GetReferencedLibrary(ILibraryResolutionContext ctx)
		{
			string stResolution = GetResolution(ctx);
			// A null or empty resolution yields null without asking the library manager.
			if (string.IsNullOrEmpty(stResolution))
				return null;
			return APEnvironment.ManagedLibraryMgr.FindLibrary(stResolution, out _);
		}

		public override string ToString()
		{
			IManagedLibrary library = EffectiveResolution;
			// A resolved item shows as "Name = DisplayName"; an unresolved one shows only the
			// placeholder name.
			return library == null ? _stPlaceholderName : _stPlaceholderName + " = " + library.DisplayName;
		}
	}
}
