/*
 * Declares callbacks to initialize from an ILibManObject5 and a dialog consumer, update unresolved
 * unbound placeholders, and apply changes.
 */
using System.Windows.Forms;
using PELTELOR.ElreVia.LibManObject;

namespace PELTELOR.ElreVia.LibManEditor.PlaceholdersDialog {
    internal interface IPlaceholderViewListener {
        void Initialize(ILibManObject5 lmo, IPlaceholderDialogConsumer placeholderDialogConsumer);

        void UpdateUnresolvedUnboundPlaceholder();

        /// <summary>
        /// The implementer must assign dialogResult before returning, since it is an out parameter.
        /// </summary>
        void ApplyChanges(out DialogResult dialogResult);
    }
}
