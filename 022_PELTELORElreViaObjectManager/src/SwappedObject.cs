/*
 * Holds an object either in memory or serialized to a temporary file, so undo actions can release
 * memory. OptimizeMemory writes the object to a file in the primary project's working folder, or
 * in the system temp folder when there is no primary project, and then drops the in-memory
 * instance. GetObject returns the in-memory object, or loads a new instance from the file on each
 * call. A serialization failure is remembered, so later calls keep the object in memory.
 */
using System;
using System.Dynamic;
using System.IO;
using System.Text;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ObjectManager
{
	internal sealed class SwappedObject : IDisposable
	{
		private IObject? _obj;
		private string? _stTempFile;
		private bool _serializationError;

		private SwappedObject(IObject obj)
		{
			_obj = obj;
		}

		/// <summary>
		/// Disposes any instance already held in so before replacing it.
		/// </summary>
		internal static void Set(ref SwappedObject? so, IObject obj)
		{
			so?.Dispose();
			so = new SwappedObject(obj);
		}

		internal void OptimizeMemory()
		{
			// Returns early for objects that are already on disk, absent, or whose serialization
			// failed before.
			if (IsMemoryOptimized || _serializationError)
				return;

			if (APEnvironment.Engine.Projects.PrimaryProject != null)
			{
				_stTempFile = Path.ChangeExtension(Path.Combine(APEnvironment.ObjectMgr.GetWorkingFolder(APEnvironment.Engine.Projects.PrimaryProject.Handle), Guid.NewGuid().ToString()), "swappedobject");
			}
			else
			{
				_stTempFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			}

			try
			{
				var pArchive = APEnvironment.CreateBinaryArchiveWriter();
				pArchive.Initialize(_stTempFile, Encoding.UTF8);
				pArchive.Save(_obj!);
			}
			catch
			{
				// After a failure the partial file is deleted and the object stays in memory.
				_serializationError = true;
				Common.SafeDelete(_stTempFile);
				_stTempFile = null;
				return;
			}

			(_obj as IDisposable)?.Dispose();
			_obj = null;
		}

		internal bool IsMemoryOptimized
			=> _stTempFile != null || _obj == null;

		internal IObject? GetObject()
		{
			if (_obj != null)
				return _obj;
			if (_stTempFile == null)
				return null;

			var archiveReader = APEnvironment.CreateBinaryArchiveReader();
			archiveReader.Initialize(_stTempFile);
			// Each call while swapped loads a fresh instance; the file stays until Dispose.
			return (IObject)archiveReader.Load();
		}

		public void Dispose()
		{
			// Deletes the temporary file and disposes the in-memory object; a second call does
			// nothing further.
			if (_stTempFile != null)
			{
				Common.SafeDelete(_stTempFile);
				_stTempFile = null;
			}
			(_obj as IDisposable)?.Dispose();
			_obj = null;
		}
	}
}
