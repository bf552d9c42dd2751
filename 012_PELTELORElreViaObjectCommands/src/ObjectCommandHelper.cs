namespace PELTELOR.ElreVia.ObjectCommands {

    using PELTELOR.ElreVia.Core.Objects;

    /// <summary>
    /// Rules shared by the object commands.
    /// </summary>
    internal static class ObjectCommandHelper {

        /// <summary>
        /// A node of a transient object, which is never stored and so never exported.
        /// </summary>
        public static bool IsTransientNode(ISVNode svNode) {
            return svNode.ObjectType != null && typeof(ITransientObject).IsAssignableFrom(svNode.ObjectType);
        }

        /// <summary>
        /// A command of the project tree's context menu shows with a primary project open and, if
        /// it asks so, with at least one (or exactly one) node selected.
        /// </summary>
        public static bool IsVisibleInContextMenu(bool bNeedsSelection, bool bNeedsSingleSelection) {
            var project = APEnvironment.Engine.Projects.PrimaryProject;
            if (project == null) {
                return false;
            }
            int nSelected = project.SelectedSVNodes?.Length ?? 0;
            return (!bNeedsSelection || nSelected > 0) && (!bNeedsSingleSelection || nSelected == 1);
        }
    }
}
