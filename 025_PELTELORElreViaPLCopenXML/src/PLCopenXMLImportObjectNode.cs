using System;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.PLCopenXML;

/// <summary>
/// A row of the import dialog: one object of the file. Column 0 shows the check and the object,
/// column 1 what the import does with it (the name it is imported as, or skipped); the name can
/// be edited there. As an IPLCopenXMLImportObject it is the object with what the import does.
/// </summary>
public class PLCopenXMLImportObjectNode : ITreeTableNode, IPLCopenXMLImportObject
{
    private readonly ITreeTableNode _parent;

    internal PLCopenXMLImportObjectNode(ITreeTableNode parent, IPLCopenXMLImportObject importObject)
    {
        _parent = parent;
        ImportObject = importObject;
        ImportName = importObject.Name;
    }

    public IPLCopenXMLImportObject ImportObject { get; }

    public string Name => ImportObject.Name;
    public string ObjectType => ImportObject.ObjectType;
    public bool IsDataType => ImportObject.IsDataType;
    public string Declaration => ImportObject.Declaration;
    public string Implementation => ImportObject.Implementation;

    public bool Checked { get; set; }

    /// <summary>True when an object of the same name exists at the target.</summary>
    public bool HasConflict { get; internal set; }

    public ConflictResolve Resolve { get; internal set; } = ConflictResolve.Skip;

    /// <summary>The name the object gets in the project.</summary>
    public string ImportName { get; internal set; }

    public bool HasChildren => false;
    public int ChildCount => 0;
    public ITreeTableNode Parent => _parent;
    public ITreeTableNode GetChild(int nIndex) => throw new ArgumentOutOfRangeException(nameof(nIndex));
    public int GetIndex(ITreeTableNode node) => -1;

    public object GetValue(int nColumnIndex)
    {
        if (nColumnIndex == 0)
            return (Checked ? "[x] " : "[ ] ") + ImportObject.Name + " (" + ImportObject.ObjectType + ")";
        return HasConflict && Resolve == ConflictResolve.Skip ? Properties.Resources.ResolveConflict_SkipAll : ImportName;
    }

    public bool IsEditable(int nColumnIndex) => nColumnIndex == 1;

    public void SetValue(int nColumnIndex, object value)
    {
        if (nColumnIndex == 1 && value is string name && name.Length > 0)
            ImportName = name;
    }

    public void SwapChildren(int nIndex1, int nIndex2)
    {
    }
}
