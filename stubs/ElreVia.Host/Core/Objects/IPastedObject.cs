// Stand-in for the IDE's pasted object interfaces (PELTELOR.ElreVia.Core.Objects): one object on
// its way into a project by paste or import.
using System;

namespace PELTELOR.ElreVia.Core.Objects
{
    public interface IPastedObject
    {
        Guid OldParentSVNodeGuid { get; }
        Guid ParentSVNodeGuid { get; set; }
        Guid OldObjectGuid { get; }
        Guid ObjectGuid { get; }
        int PastePosition { get; set; }
        IObject Object { get; set; }
        string Name { get; }
        IObjectProperty[] Properties { get; }
    }

    public interface IPastedObject2 : IPastedObject
    {
        void ChangeName(string stNewName);
        Guid SrcParentSVNodeGuid { get; }
        int SrcChildIndex { get; }
        void RemoveProperty(Guid gdProperty);
    }

    public interface IPastedObject3 : IPastedObject2
    {
        ActionContext ActionContext { get; }
    }

    /// <summary>Why an object is added (plain add, paste, import...).</summary>
    public enum ActionContext
    {
        None,
        Add,
        Paste,
        Import,
        Undo,
    }
}
