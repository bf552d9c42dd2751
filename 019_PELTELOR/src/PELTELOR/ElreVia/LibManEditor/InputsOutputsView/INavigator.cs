using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.LibManEditor.InputsOutputsView
{
    /// <summary>
    /// Supplied through IInputsOutputsViewListener.Navigator.
    /// </summary>
    internal interface INavigator
    {
		///<summary>Perform a navigation to the given signature</summary>
        void NavigateTo(ISignature sign);
    }
}
