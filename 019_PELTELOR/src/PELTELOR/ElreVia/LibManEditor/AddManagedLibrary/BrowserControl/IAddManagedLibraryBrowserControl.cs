/*
 * Contract of AddManagedLibraryBrowserControl: set the filter and blacklist callbacks, read the
 * selected libraries as SelectionInfo, and cancel the current model's work.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using PELTELOR.ElreVia.LibManObject;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.LibManEditor.AddManagedLibrary.BrowserControl
{
	internal interface IAddManagedLibraryBrowserControl
	{
		void Initialize(
			FilterCallback filterCallback,
			BlacklistCallback blacklistCallback);

		bool GetSelection(out IEnumerable<SelectionInfo> result);

		void Cancel();
	}
}
