using System;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// Selects an object of a referenced library in the library manager editor.
    /// </summary>
    public interface ILibManEditor2 : ILibManEditor
    {
        void SelectObject(int projectHandle, Guid objectGuid);
    }
}
