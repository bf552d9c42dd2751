/*
 * Defines a subeditor shown inside a module instance editor: it supplies a control, reloads
 * through delegates, runs standard commands by guid and exposes its selection as a position and
 * length.
 */
using PELTELOR.ElreVia.Core.Objects;
using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Subeditor of an <see cref="IModuleInstanceEditor"/>.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleInstanceSubeditor {
        void Reload(GetModuleInstanceObj getObj, GetToplevelInstances getToplevel);
        Control Control { get; }
        Boolean CanExecuteStandardCommand(Guid commandGuid);
        void ExecuteStandardCommand(Guid commandGuid);
        void Select(uint uiPosition, int nLength);
        void GetSelection(out uint uiPosition, out int nLength);
    }
    [ReleasedInterface]
    public interface IModuleInstanceSubeditor2 : IModuleInstanceSubeditor
    {
        /// <summary>
        /// Receives the guid of the application that is now online.
        /// </summary>
        void OnlineApplicationChanged(Guid gdOnlineApp);
    }
}
