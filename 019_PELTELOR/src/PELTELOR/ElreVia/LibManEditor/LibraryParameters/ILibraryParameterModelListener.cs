/*
 * Parameter listener that sets the table model and toggles the enabled state. It shows
 * documentation for signature info with a verified-library flag and application GUID. It shows
 * export, folder and import summary dialogs, sets the frame cursor and selects a node.
 */
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Resources;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.LibManEditor.LibraryParameters
{
	internal interface ILibraryParameterModelListener
	{
		void SetTableModel(LibraryParameterTreeTableModel tableModel);

		void SetEnabled(EEditorPosition eEditorPosition, bool bEnable);

		void ShowDocumentation(SignatureOrPropertyInfo signatureInfo, bool bVerifiedLib, System.Guid gdApplication);

		bool DisplayExportSelectionDialog(Form dialog);

		/// <summary>
		/// Returns a bool and passes the selected folder out as a string.
		/// </summary>
		bool DisplayFolderBrowserDialog(out string stSelectedFolder);

		void DisplayImportSummaryDialog(Form dialog);

		void SetFrameCursor(Cursor cursor);

		void SelectNode(ITreeTableNode node);
	}
}
