using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.DUTObject;
using PELTELOR.ElreVia.PLCopenXML.Properties;
using PELTELOR.ElreVia.POUObject;

namespace PELTELOR.ElreVia.PLCopenXML;

/// <summary>
/// Imports POUs and data types of a PLCopen XML file into the primary project. Batch arguments:
/// FILE [TARGET [Replace|Rename|Skip [NAME...]]]: TARGET is the dotted path of the object to add
/// to (empty: the top), the rule resolves name conflicts (default Skip), the names choose the
/// objects (default all). From the menu the file dialog and the import dialog give them.
/// </summary>
[TypeGuid("{A9A9FA09-C081-46E0-BEC7-B1B8275B2E3B}")]
public class ImportPLCopenXMLCommand : IStandardCommand
{
    private static readonly string[] BATCH_COMMAND = { "plcopenxml", "import" };

    public Guid Category => PLCopenXMLCommandCategory.Guid;
    public string Name => Resources.ImportCommand_Name;
    public string Description => Resources.ImportCommand_Description;
    public string ToolTipText => Name;
    public Icon SmallIcon => null;
    public Icon LargeIcon => null;
    public bool Enabled => APEnvironment.Engine.Projects.PrimaryProject != null;
    public string[] BatchCommand => BATCH_COMMAND;

    public void AddedToUI()
    {
    }

    public void RemovedFromUI()
    {
    }

    public bool IsVisible(bool bContextMenu) => !bContextMenu;

    /// <summary>Asks for the file and, in the import dialog, for the objects, the target and the rule.</summary>
    public string[] CreateBatchArguments()
    {
        string path;
        using (var fileDialog = new OpenFileDialog { Filter = Resources.ImportCommand_Filter })
        {
            if (fileDialog.ShowDialog() != DialogResult.OK)
                throw new OperationCanceledException();
            path = fileDialog.FileName;
        }
        IPLCopenXMLFile file = PLCopenXMLFile.Read(path);
        using (var dialog = new ImportDialog())
        {
            dialog.Initialize(file);
            if (dialog.ShowDialog() != DialogResult.OK)
                throw new OperationCanceledException();
            IProject project = APEnvironment.Engine.Projects.PrimaryProject;
            Guid target = dialog.SelectedTargetObjectGuid;
            List<PLCopenXMLImportObjectNode> selected = dialog.GetSelectedObjects().Cast<PLCopenXMLImportObjectNode>().ToList();
            ConflictResolve resolve = selected.FirstOrDefault(n => n.HasConflict)?.Resolve ?? ConflictResolve.Skip;
            var arguments = new List<string> { path, target == Guid.Empty ? string.Empty : APEnvironment.ObjectMgr.GetDottedFullName(project.Handle, target), resolve.ToString() };
            arguments.AddRange(selected.Select(o => o.Name));
            return arguments.ToArray();
        }
    }

    public void ExecuteBatch(string[] arguments)
    {
        if (arguments == null || arguments.Length < 1)
            throw new BatchTooFewArgumentsException(BATCH_COMMAND, arguments?.Length ?? 0, 1);
        IProject project = APEnvironment.Engine.Projects.PrimaryProject ?? throw new InvalidOperationException("No project is open.");
        ConflictResolve resolve = ConflictResolve.Skip;
        if (arguments.Length > 2 && !Enum.TryParse(arguments[2], true, out resolve))
            throw new BatchWrongArgumentTypeException(BATCH_COMMAND, 2, "Replace, Rename or Skip");
        IPLCopenXMLFile file = PLCopenXMLFile.Read(arguments[0]);
        var model = new PLCopenXMLImportObjectsModel(file, arguments.Length <= 3);
        foreach (PLCopenXMLImportObjectNode node in model.Nodes)
            node.Checked |= arguments.Skip(3).Contains(node.ImportObject.Name, StringComparer.OrdinalIgnoreCase);
        Guid target = FindObject(project.Handle, arguments.Length > 1 ? arguments[1] : string.Empty);
        model.Refill(project.Handle, target);
        model.SetConflictResolution(resolve);
        IList<Guid> added = Import(model, project.Handle, target);
        Console.WriteLine(Resources.ImportCommand_Imported, added.Count, arguments[0]);
    }

    /// <summary>
    /// Adds the checked objects under the target as the stand-in's POU and data type objects:
    /// conflicts are skipped, replace the existing object, or come in under their new name.
    /// </summary>
    internal static IList<Guid> Import(PLCopenXMLImportObjectsModel model, int nProjectHandle, Guid target)
    {
        IObjectManager objectMgr = APEnvironment.ObjectMgr;
        var added = new List<Guid>();
        foreach (PLCopenXMLImportObjectNode node in model.GetCheckedObjects())
        {
            IPLCopenXMLImportObject importObject = node.ImportObject;
            if (node.HasConflict && node.Resolve == ConflictResolve.Skip)
                continue;
            if (node.HasConflict && node.Resolve == ConflictResolve.Replace)
            {
                Guid existing = objectMgr.GetAllObjects(nProjectHandle).First(g =>
                {
                    IMetaObjectStub stub = objectMgr.GetMetaObjectStub(nProjectHandle, g);
                    return stub.ParentObjectGuid == target && string.Equals(stub.Name, importObject.Name, StringComparison.OrdinalIgnoreCase);
                });
                objectMgr.RemoveObject(nProjectHandle, existing);
            }
            IObject obj = importObject.IsDataType
                ? new DUT { Declaration = importObject.Declaration }
                : new POU { Declaration = importObject.Declaration, ImplementationText = importObject.Implementation };
            added.Add(objectMgr.AddObject(nProjectHandle, target, Guid.NewGuid(), obj, node.ImportName, -1));
        }
        return added;
    }

    /// <summary>The object at a dotted path of names, Guid.Empty for the empty path.</summary>
    private static Guid FindObject(int nProjectHandle, string stPath)
    {
        IObjectManager objectMgr = APEnvironment.ObjectMgr;
        Guid current = Guid.Empty;
        if (string.IsNullOrEmpty(stPath))
            return current;
        foreach (string stName in stPath.Split('.'))
        {
            current = objectMgr.GetAllObjects(nProjectHandle).FirstOrDefault(g =>
            {
                IMetaObjectStub stub = objectMgr.GetMetaObjectStub(nProjectHandle, g);
                return stub.ParentObjectGuid == current && string.Equals(stub.Name, stName, StringComparison.OrdinalIgnoreCase);
            });
            if (current == Guid.Empty)
                throw new ArgumentException("There is no object '" + stPath + "'.");
        }
        return current;
    }
}
