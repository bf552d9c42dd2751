using System;
using System.IO;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.ObjectManager
{
	internal static class Common
	{
		/// <summary>
		/// A reader over the stream; the plain binary reader serves both storage formats.
		/// </summary>
		internal static IArchiveReader CreateArchiveReader(Stream stream, bool bWithSharedDataStorage, bool bWithReporter)
		{
			IArchiveReader reader = APEnvironment.CreateBinaryArchiveReader();
			reader.Initialize(stream);
			return reader;
		}

		internal static ISharedDataStorage CreateSharedDataStorage()
			=> APEnvironment.CreateSharedDataStorage();

		internal static void DisposeAndReset(ref SwappedObject? swappedObject)
		{
			swappedObject?.Dispose();
			swappedObject = null;
		}

		/// <summary>
		/// Deletes a file; a failure is ignored.
		/// </summary>
		internal static void SafeDelete(string? stFile)
		{
			try
			{
				if (stFile != null && File.Exists(stFile))
					File.Delete(stFile);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The full name of an object, or its guid when it has none.
		/// </summary>
		internal static string SafeGetFullName(int nProjectHandle, Guid objectGuid)
		{
			try
			{
				return APEnvironment.ObjectMgr.GetFullName(nProjectHandle, objectGuid);
			}
			catch (Exception)
			{
				return objectGuid.ToString("B");
			}
		}
	}
}
