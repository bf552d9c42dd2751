using System;
using PELTELOR.ElreVia.TaskConfigEditor.Common;
using PELTELOR.ElreVia.TaskConfig;
using PELTELOR.ElreVia.DeviceObject;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls;

namespace PELTELOR.ElreVia.TaskConfigEditor.TaskGroups
{
    /// <summary>
    /// In addition to <see cref="ITaskConfigViewListener"/> objects, where host objects providing a 
    /// <see cref="TaskGroupView"/> instance need to implement
    /// </summary>
    public interface ITaskGroupViewListener : ITaskConfigViewListener
    {
        void TaskGroupNodeSelected(TaskGroupNode selectedNode);

        /// <summary>
        /// Add a new TaskGroup instance to the end of the current task groups list
        /// </summary>
        void AddTaskGroup();

        /// <summary>
        /// Remove entire TaskGroup with all contained Core and Task items.
        /// This is actually done through the normal ElreVia delete command, 
        /// CMD_DELETE was used to implement it. 
        /// </summary>
        void RemoveTaskGroup();

        void AfterLogin();
        void AfterLogout();

        /// <summary>
        /// Read-only for callers, so the host alone decides whether task groups may be edited.
        /// </summary>
        bool TaskGroupsEditable { get; }

        bool IsOnline();

		void TaskGroupChanged(TaskGroupNode node, ITaskGroup taskGroup, String stName);
		void CoreChanged(TaskGroupNode node, ITaskGroup taskGroup, CoreItem core);

        /// <summary>
        /// Implementations must assign eDragDropEffects on every return path, since it is an out
        /// parameter. The returned data object has the type that GetDragDropEffects and EndDragDrop
        /// later receive.
        /// </summary>
        TaskDragDropDataObject BeginDrag(object sender, TaskNode draggedNode, out DragDropEffects eDragDropEffects);
        /// <param name="sender">Dragging source object (Tree view)</param>
        /// <param name="taskGroupNodePotentialDropTarget">TaskGroup node which would be dropped onto</param>
        /// <param name="dataObject">Drag&amp;drop data object accessible via <see cref="DragEventArgs.Data"/> propery</param>
        /// <returns>DragDropEffects.Copy indicating task will be copied to target TaskGroup</returns>
        DragDropEffects GetDragDropEffects(object sender, TaskGroupNode taskGroupNodePotentialDropTarget, TaskDragDropDataObject dataObject);
        void EndDragDrop(TaskGroupNode taskGroupNodeDropTarget, TaskDragDropDataObject dataObject);

        void AddTaskGroup(ITaskGroup taskGroup);
        /// <summary>
        /// Unlike AddTaskGroup(ITaskGroup), this places the group at the given position rather than
        /// at the end.
        /// </summary>
        void InsertTaskGroup(ITaskGroup taskGroup, int iIndex);

        /// <summary>
        /// Unlike the parameterless RemoveTaskGroup, this overload names the group to remove by its
        /// index.
        /// </summary>
        void RemoveTaskGroup(int iWhichTaskGroup);
    }
}
