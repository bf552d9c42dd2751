/*
 * Collects save warnings so that each object's message is listed once. SetCurrentObject must come
 * before Warn, which keys on the current Guid in a dictionary the caller may share across saves.
 * Cancel and the Reset methods set and clear the two flags.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.ObjectManager.V3ProjectFormat
{
	/// <summary>
	/// Collects the warnings of a save; an object is reported once (the dictionary is shared
	/// between the saves of a project).
	/// </summary>
	internal class SaveArchiveReporter : IArchiveReporter2
	{
		private readonly LDictionary<Guid, object> _alreadyReported;
		private int _nProjectHandle;
		private Guid _currentObjectGuid;

		public SaveArchiveReporter(LDictionary<Guid, object> alreadyReported)
		{
			// Without a shared dictionary, repeated warnings are suppressed only within this
			// reporter.
			_alreadyReported = alreadyReported ?? new LDictionary<Guid, object>();
		}

		public IList<string> Warnings { get; } = new List<string>();

		public bool CancellationRequested { get; private set; }

		public bool Warning { get; private set; }

		public void SetCurrentObject(int nProjectHandle, Guid objectGuid)
		{
			_nProjectHandle = nProjectHandle;
			_currentObjectGuid = objectGuid;
		}

		public void Warn(string stMessage)
		{
			// Set even for an object already reported, so the caller still sees that a warning
			// occurred.
			Warning = true;
			if (_alreadyReported.ContainsKey(_currentObjectGuid))
				return;
			_alreadyReported[_currentObjectGuid] = null;
			Warnings.Add(stMessage);
		}

		public void Cancel() => CancellationRequested = true;

		public void ResetCancellationRequested() => CancellationRequested = false;

		public void ResetWarning(bool bForget)
		{
			Warning = false;
			if (bForget)
				_alreadyReported.Remove(_currentObjectGuid);
		}
	}
}
