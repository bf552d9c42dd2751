/*
 * Collects what a compiled library save produces besides the main content. Each auxiliary stream
 * is copied into the zip archive as its own entry, named with an ".auxiliary" suffix. Extra object
 * properties are grouped by object GUID for later use. A progress callback starts on the first
 * auxiliary file, and FinishCallbackIfNeeded must be called once saving ends so it gets closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.LibManObject
{
	internal class ImplementedCompiledLibrarySavingEventArgs : CompiledLibrarySavingEventArgs
	{
		private readonly AuthZipArchive _zipArchive;
		/// <summary>
		/// Null until the first auxiliary file is written, and null again after
		/// FinishCallbackIfNeeded.
		/// </summary>
		internal IProgressCallback Callback;
		/// <summary>
		/// Properties are kept in the order they were added, and the same property may be added
		/// more than once.
		/// </summary>
		internal readonly Dictionary<Guid, List<IObjectProperty>> AdditionalProperties = new Dictionary<Guid, List<IObjectProperty>>();

		public ImplementedCompiledLibrarySavingEventArgs(AuthZipArchive zipArchive, int nProjectHandle, string stPath,
		                                                 bool legacyFormat, Profile profile = null, IArchiveReporter reporter = null, RSA strongName = null)
			: base(nProjectHandle, stPath, legacyFormat, profile, reporter, strongName)
		{
			this._zipArchive = zipArchive;
		}

		public override void PutAuxiliaryFileEntry(string stName, Stream readableStream)
		{
			if (readableStream == null)
			{
				throw new ArgumentNullException("readableStream");
			}
			if (!readableStream.CanRead)
			{
				throw new ArgumentException("readableStream");
			}
			// Starts the lengthy operation only once, so all auxiliary files share one progress
			// display.
			if (Callback == null)
				Callback = APEnvironment.Engine.StartLengthyOperation();
			Callback.NextTask(stName, -1, "");
			// The entry is disposed before returning, so its data is complete.
			using (Stream entryStream = _zipArchive.CreateEntry(stName + ".auxiliary").Open())
			{
				readableStream.CopyTo(entryStream);
			}
		}

		public override void PutAdditionalObjectProperty(Guid objectGuid, IObjectProperty property)
		{
			// Creates the list on the first property for this GUID.
			if (!AdditionalProperties.TryGetValue(objectGuid, out var list))
			{
				list = new List<IObjectProperty>();
				AdditionalProperties[objectGuid] = list;
			}
			list.Add(property);
		}

		internal void FinishCallbackIfNeeded()
		{
			if (Callback != null)
			{
				Callback.Finish();
				// Clearing the field lets a later auxiliary file start a new operation.
				Callback = null;
			}
		}
	}
}
