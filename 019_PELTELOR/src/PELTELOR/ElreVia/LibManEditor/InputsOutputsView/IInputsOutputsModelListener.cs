/*
 * Listener that toggles visibility, sets caption content, hint and table model, and focuses a
 * node, returning a Control.
 */
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Resources;
using PELTELOR.ElreVia.Core.Utilities;

namespace PELTELOR.ElreVia.LibManEditor.InputsOutputsView
{
	internal interface IInputsOutputsModelListener
	{
		void SetVisible(EEditorPosition eEditorPosition, bool bVisible);

		void SetCaption(ILinkLabelControlContentProvider captionContentProvider);

		void SetHint(string stHint);

		void SetTableModel(InputsOutputsTreeTableModel tableModel);

		Control FocusNode(ITreeTableNode node);
	}
}
