using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Security;

namespace PELTELOR.ElreVia.ObjectManager
{
	/// <summary>
	/// The host services this plug-in uses, from the component model.
	/// </summary>
	internal static class APEnvironment
	{
		private static readonly Guid GUID_BINARYARCHIVEWRITER = new Guid("{2f6a9c30-5b1e-4d8a-a7c2-6e0b1d3f5a11}");
		private static readonly Guid GUID_BINARYARCHIVEREADER = new Guid("{2f6a9c30-5b1e-4d8a-a7c2-6e0b1d3f5a12}");

		public static IEngine3 Engine => s_bag.Value.EngineProvider.Value;

		/// <summary>
		/// The object manager of this plug-in, as the component model hands it out.
		/// </summary>
		public static ObjectManager ObjectMgr => (ObjectManager)s_bag.Value.ObjectMgrProvider.Value;

		public static ISecurityManager SecurityMgr => s_bag.Value.SecurityMgrProvider.Value;

		public static IEnumerable<IStructuredViewDeterminationProvider> StructuredViewDeterminationProviders
			=> s_bag.Value.StructuredViewDeterminationProvidersProvider.Value;

		public static Profile Profile => s_bag.Value.ProfileInformation?.Profile ?? Profile.Current;

		public static string ProfileName => s_bag.Value.ProfileInformation?.ProfileName ?? Profile.Name;

		public static IArchiveWriter2 CreateBinaryArchiveWriter() => (IArchiveWriter2)s_bag.Value.AnyProvider.Create(GUID_BINARYARCHIVEWRITER);

		/// <summary>
		/// The writer of the current storage format (with shared data storage); the same plain
		/// binary writer here.
		/// </summary>
		public static IArchiveWriter2 CreateNewBinaryArchiveWriter() => CreateBinaryArchiveWriter();

		public static IArchiveReader CreateBinaryArchiveReader() => (IArchiveReader)s_bag.Value.AnyProvider.Create(GUID_BINARYARCHIVEREADER);

		public static ISharedDataStorage CreateSharedDataStorage() => s_bag.Value.SharedDataStorageProvider.Create();

		/// <summary>
		/// Throws when no installed component has this type guid.
		/// </summary>
		public static Type GetTypeInformation(Guid typeGuid)
			=> Core.ComponentModel.ComponentModel.Singleton.FindType(typeGuid) ?? throw new ArgumentException("Unknown type " + typeGuid.ToString("B"));

		private static readonly Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());
	}
}
