using System;

namespace PELTELOR.ElreVia.LibManEditor
{
    /// <summary>
    /// Selects an object of a referenced library and, within it, the named variable.
    /// </summary>
    public interface ILibManEditor3 : ILibManEditor2
    {
        void SelectObject(int projectHandle, Guid objectGuid, string variable);
    }
}
