using PELTELOR.ElreVia.Core.HelpMgr;
using PELTELOR.ElreVia.Core.Resources;
using PELTELOR.ElreVia.Core.Visitor;

namespace PELTELOR.ElreVia.LibManEditor.InputsOutputsView
{
	/// <summary>
	/// Undefined is the default value.
	/// </summary>
	public enum EEditorPosition
	{
		Undefined,
		Hint
	}
}
