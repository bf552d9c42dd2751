using System;
using System.IO;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using ELREVIA.ProjectFormat;
using ELREVIA.ProjectFormat.Engine;

namespace PELTELOR.ElreVia.ObjectManager
{
	/// <summary>
	/// One open project of the object manager: its objects, its format, its working folder and its
	/// undo history.
	/// </summary>
	internal class ProjectFacade : IProjectFacadeForStorage
	{
		public ProjectFacade(int nHandle, string stPath, IUndoManager undoManager)
		{
			Handle = nHandle;
			Path = stPath;
			UndoManager = undoManager;
			WorkingFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ElreVia", "Project" + nHandle + "_" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(WorkingFolder);
		}

		public int Handle { get; }

		public string Path { get; }

		public string WorkingFolder { get; }

		public MetaObjectsCollection MetaObjectsCollection { get; } = new MetaObjectsCollection();

		public IMetaObjectCollection MetaObjects => MetaObjectsCollection;

		public IProjectSource Source => null;

		public V3ProjectFormat.V3ProjectFormat Format { get; set; }

		public IUndoManager UndoManager { get; }

		public DateTime LastChange { get; set; } = DateTime.Now;

		public IProjectVerificationInformation VerificationInformation { get; set; }

		public void FinishLoad()
		{
		}

		/// <summary>
		/// Objects are loaded when first asked for, so nothing is left to do.
		/// </summary>
		public void FinishLoadProject(IProgressCallback callback)
		{
		}

		public void DeleteWorkingFolder()
		{
			try
			{
				Directory.Delete(WorkingFolder, true);
			}
			catch (Exception)
			{
			}
		}
	}
}
