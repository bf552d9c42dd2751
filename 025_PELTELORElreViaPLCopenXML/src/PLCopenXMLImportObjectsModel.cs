using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.PLCopenXML.Properties;

namespace PELTELOR.ElreVia.PLCopenXML;

/// <summary>
/// The rows of the import dialog for a file and a target: one per object of the file. Objects
/// whose name exists under the target are conflicts, resolved by the chosen rule: Replace (the
/// existing object is replaced), Rename (imported under a free name) or Skip (not imported).
/// Checks and rules survive a refill for another target.
/// </summary>
public class PLCopenXMLImportObjectsModel : AbstractTreeTableModel
{
    private readonly List<PLCopenXMLImportObjectNode> _nodes = new List<PLCopenXMLImportObjectNode>();
    private ConflictResolve _conflictResolve = ConflictResolve.Skip;

    /// <param name="bCheckAll">Whether the objects start checked.</param>
    public PLCopenXMLImportObjectsModel(IPLCopenXMLFile file, bool bCheckAll)
    {
        File = file;
        UnderlyingModel.AddColumn(Resources.Column_Object, HorizontalAlignment.Left, null, null, true);
        UnderlyingModel.AddColumn(Resources.Column_ImportAs, HorizontalAlignment.Left, null, null, true);
        foreach (IPLCopenXMLImportObject importObject in file.Objects)
            _nodes.Add(new PLCopenXMLImportObjectNode(Sentinel, importObject) { Checked = bCheckAll });
        Refill(-1, Guid.Empty);
    }

    public IPLCopenXMLFile File { get; }

    internal IList<PLCopenXMLImportObjectNode> Nodes => _nodes;

    /// <summary>The rows again for the target (one selected node; none or several mean the top).</summary>
    public void Refill(ISVNode[]? targetNodes)
    {
        ISVNode target = targetNodes != null && targetNodes.Length == 1 ? targetNodes[0] : null;
        if (target != null)
            Refill(target.ProjectHandle, target.ObjectGuid);
        else
            Refill(APEnvironment.Engine.Projects.PrimaryProject?.Handle ?? -1, Guid.Empty);
    }

    /// <summary>The rows again for the object at the target (Guid.Empty: the top) of a project (-1: none).</summary>
    internal void Refill(int nProjectHandle, Guid target)
    {
        var existing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        if (nProjectHandle >= 0)
        {
            IObjectManager objectMgr = APEnvironment.ObjectMgr;
            foreach (Guid guid in objectMgr.GetAllObjects(nProjectHandle))
            {
                IMetaObjectStub stub = objectMgr.GetMetaObjectStub(nProjectHandle, guid);
                if (stub.ParentObjectGuid == target)
                    existing.Add(stub.Name);
            }
        }
        ExistingNames = existing;
        foreach (PLCopenXMLImportObjectNode node in _nodes)
        {
            node.HasConflict = existing.Contains(node.ImportObject.Name);
            ApplyResolve(node);
        }
        UnderlyingModel.ClearRootNodes();
        foreach (PLCopenXMLImportObjectNode node in _nodes)
            UnderlyingModel.AddRootNode(node);
        RaiseStructureChanged();
    }

    /// <summary>The names under the target at the last refill.</summary>
    internal ISet<string> ExistingNames { get; private set; } = new HashSet<string>();

    public ICollection<IPLCopenXMLImportObject> GetCheckedObjects()
    {
        return _nodes.Where(n => n.Checked).Cast<IPLCopenXMLImportObject>().ToList();
    }

    public IEnumerable<string> GetAllObjectTypes()
    {
        return _nodes.Select(n => n.ImportObject.ObjectType).Distinct().ToList();
    }

    /// <summary>Checks or unchecks the objects of a type (all objects for null).</summary>
    public void SetCheck(string? objectType, bool bChecked)
    {
        foreach (PLCopenXMLImportObjectNode node in _nodes.Where(n => objectType == null || n.ImportObject.ObjectType == objectType))
            node.Checked = bChecked;
        RaiseStructureChanged();
    }

    public ConflictResolve ConflictResolution => _conflictResolve;

    public void SetConflictResolution(ConflictResolve resolve)
    {
        _conflictResolve = resolve;
        foreach (PLCopenXMLImportObjectNode node in _nodes)
            ApplyResolve(node);
        RaiseStructureChanged();
    }

    private void ApplyResolve(PLCopenXMLImportObjectNode node)
    {
        node.Resolve = node.HasConflict ? _conflictResolve : ConflictResolve.Replace;
        node.ImportName = node.ImportObject.Name;
        if (node.HasConflict && _conflictResolve == ConflictResolve.Rename)
        {
            for (int i = 1; ExistingNames.Contains(node.ImportName); i++)
                node.ImportName = node.ImportObject.Name + "_" + i;
        }
    }
}
