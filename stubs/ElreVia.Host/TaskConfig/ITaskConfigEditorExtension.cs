// Stand-in for the IDE's extra tab of the task configuration editor (PELTELOR.ElreVia.TaskConfig) and
// its factory, which the editor asks for one tab per registered factory.
using System;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.TaskConfig
{
    public interface ITaskConfigEditorExtension
    {
        Control Control { get; }
        string Caption { get; }
        /// <summary>Whether the tab is shown for the task configuration, offline or online.</summary>
        bool IsVisible(int nProjectHandle, Guid objectGuid, ITaskConfigObject taskConfig, bool bOnline);
        /// <summary>Fills the tab; false: the tab is not shown.</summary>
        bool Initialize(int nProjectHandle, Guid objectGuid);
    }

    public interface ITaskConfigEditorExtensionFactory
    {
        ITaskConfigEditorExtension Create(ITaskConfigEditor editor);
    }
}
