using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Editor to view and modify a <see cref="IModuleInstanceObject"/>.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleInstanceEditor : IEditorView {
        /// <summary>
        /// Subeditor that is currently selected in the editor.
        /// </summary>
        IModuleInstanceSubeditor SelectedEditor { get; }
        /// <summary>
        /// Factory of the subeditor that is currently selected.
        /// </summary>
        IModuleInstanceSubeditorFactory SelectedEditorFactory { get; }
    }
}
