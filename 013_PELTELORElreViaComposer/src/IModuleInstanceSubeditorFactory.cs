/*
 * Defines a factory that names a subeditor kind by guid, decides for each module instance object
 * whether it is shown and what it is called, creates subeditors, and formats and orders subeditor
 * positions.
 */
using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Composer
{
    /// <summary>
    /// Factory for a <see cref="IModuleInstanceSubeditor"/>.
    /// </summary>
    [ReleasedInterface]
    public interface IModuleInstanceSubeditorFactory{
        Guid SubeditorGuid { get;}
        String GetDisplayName(IModuleInstanceObject mio);
        Boolean IsVisible(IModuleInstanceObject mio);
        IModuleInstanceSubeditor Create();
        string GetPositionText(IModuleInstanceObject mio, uint uiPosition);
        int ComparePositions(uint uiPosition1, uint uiPosition2);
    }

    [ReleasedInterface]
    public interface IModuleInstanceSubeditorFactory2 : IModuleInstanceSubeditorFactory{
		/// <summary>
		/// The extended form creates a subeditor given the hosting module instance editor.
		/// </summary>
		IModuleInstanceSubeditor Create(IModuleInstanceEditor MIE);
    }
}
