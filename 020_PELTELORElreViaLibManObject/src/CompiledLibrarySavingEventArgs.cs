namespace PELTELOR.ElreVia.LibManObject
{
	using System;
	using System.IO;
	using System.Security.Cryptography;
	using PELTELOR.ElreVia.Core;
	using PELTELOR.ElreVia.Core.Components;
	using PELTELOR.ElreVia.Core.Objects;

	/// <summary>
	/// Arguments of the event raised before the primary project is saved as compiled library; handlers
	/// can add auxiliary entries and object properties.
	/// </summary>
	public abstract class CompiledLibrarySavingEventArgs : EventArgs
	{
		protected CompiledLibrarySavingEventArgs(int nProjectHandle, string stPath, bool bLegacyFormat, Profile profile, IArchiveReporter reporter, RSA strongName)
		{
			ProjectHandle = nProjectHandle;
			Path = stPath;
			LegacyFormat = bLegacyFormat;
			Profile = profile;
			Reporter = reporter;
			StrongName = strongName;
		}

		public int ProjectHandle { get; }

		public string Path { get; }

		public bool LegacyFormat { get; }

		public Profile Profile { get; }

		public IArchiveReporter Reporter { get; }

		public RSA StrongName { get; }

		/// <summary>
		/// Adds an entry "NAME.auxiliary" with the contents of the stream to the compiled library.
		/// </summary>
		public abstract void PutAuxiliaryFileEntry(string stName, Stream readableStream);

		/// <summary>
		/// Adds a property to the meta object that is stored for the object.
		/// </summary>
		public abstract void PutAdditionalObjectProperty(Guid objectGuid, IObjectProperty property);
	}
}
