/*
 * Parameter view listener initialized with a progress callback, a LibManControl and a library
 * manager object. It then handles node selection, reset of one node or all, export, import from
 * file names, applying changes, the close check, and whether parameters exist.
 */
using System.Collections.Generic;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Resources;
using PELTELOR.ElreVia.LibManEditor.LibManCtrl;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.LibraryParameters
{
	internal interface ILibraryParameterViewListener
	{
		void Initialize(IProgressCallback progressCallback, LibManControl lmc, ILibManObject9 libManObject);

		void NodeSelected(AbstractTreeTableNode node);

		void Reset(AbstractTreeTableNode node);

		void Reset();

		void Export();

		void Import(IEnumerable<string> filenames);

		bool ApplyChanges();

		bool CanCloseDialog();

		bool LibraryParametersExist { get; }
	}
}
