/*
 * Initialized with signature or property info, the variable to select and an application GUID; it
 * returns a control to focus, and its Navigator can only be set.
 */
using System;
using PELTELOR.ElreVia.Core.Resources;
using PELTELOR.ElreVia.Core.Utilities;

namespace PELTELOR.ElreVia.LibManEditor.InputsOutputsView
{
	internal interface IInputsOutputsViewListener
	{
		void Initialize(SignatureOrPropertyInfo signOrPropInfo, string variableToSelect, Guid appGuid, out System.Windows.Forms.Control variableControlToFocus);

		INavigator Navigator { set; }
	}
}
