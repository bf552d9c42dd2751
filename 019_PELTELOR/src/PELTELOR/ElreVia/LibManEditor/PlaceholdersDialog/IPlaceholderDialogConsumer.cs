using PELTELOR.ElreVia.LibManEditor.Placeholder;

namespace PELTELOR.ElreVia.LibManEditor.PlaceholdersDialog
{
    /// <summary>
    /// Receives the changes of the placeholder redirections that the placeholder dialogs make, to
    /// carry them out on the library manager as one undoable step.
    /// </summary>
    internal interface IPlaceholderDialogConsumer
    {
        void ModifyPlaceholderRedirection(GenericPlaceholderRedirectionModifyingAction action);
    }
}
