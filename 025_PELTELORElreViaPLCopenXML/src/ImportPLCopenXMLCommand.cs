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
/// objects (default all). From the menu (no arguments) the file dialog and the import dialog ask.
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

    /// <summary>The menu runs the command without arguments: ExecuteBatch asks through the dialogs.</summary>
    public string[] CreateBatchArguments() => new string[0];

    public void ExecuteBatch(string[] arguments)
    {
        if (arguments == null)
            throw new ArgumentNullException(nameof(arguments));
        if (arguments.Length == 0 && APEnvironment.Engine.Frame == null)
            throw new BatchTooFewArgumentsException(BATCH_COMMAND, 0, 1);
        IProject project = APEnvironment.Engine.Projects.PrimaryProject ?? throw new InvalidOperationException("No project is open.");
        if (arguments.Length == 0)
        {
            ImportInteractively(project);
            return;
        }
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
        IList<Guid> added = Import(model.GetCheckedObjects(), project.Handle, target);
        APEnvironment.Engine.MessageService.Information(string.Format(Resources.ImportCommand_Imported, added.Count, arguments[0]));
    }

    /// <summary>
    /// The file dialog, then the import dialog: the objects checked there come in as it shows them
    /// (names typed there included) under its target. Cancelling either imports nothing.
    /// </summary>
    private static void ImportInteractively(IProject project)
    {
        string path;
        using (var fileDialog = new OpenFileDialog { Filter = Resources.ImportCommand_Filter })
        {
            if (fileDialog.ShowDialog() != DialogResult.OK)
                return;
            path = fileDialog.FileName;
        }
        using (var dialog = new ImportDialog())
        {
            dialog.Initialize(PLCopenXMLFile.Read(path));
            if (dialog.ShowDialog() != DialogResult.OK)
                return;
            IList<Guid> added = Import(dialog.GetSelectedObjects(), project.Handle, dialog.SelectedTargetObjectGuid);
            APEnvironment.Engine.MessageService.Information(string.Format(Resources.ImportCommand_Imported, added.Count, path));
        }
    }

    /// <summary>
    /// Adds the checked objects (rows of the import model) under the target as the stand-in's POU and
    /// data type objects: conflicts are skipped, replace the existing object, or come in under their
    /// new name. Every object is checked before the first is added: when one can't be placed there
    /// or its name is taken, nothing is added and the exception says which.
    /// </summary>
    internal static IList<Guid> Import(ICollection<IPLCopenXMLImportObject> checkedObjects, int nProjectHandle, Guid target)
    {
        IObjectManager objectMgr = APEnvironment.ObjectMgr;
        IObject parent = target == Guid.Empty ? null : objectMgr.GetObjectToRead(nProjectHandle, target).Object;
        List<IMetaObjectStub> siblings = objectMgr.GetAllObjects(nProjectHandle).Select(g => objectMgr.GetMetaObjectStub(nProjectHandle, g))
            .Where(s => s.ParentObjectGuid == target).ToList();
        List<PLCopenXMLImportObjectNode> nodes = checkedObjects.Cast<PLCopenXMLImportObjectNode>()
            .Where(n => !(n.HasConflict && n.Resolve == ConflictResolve.Skip)).ToList();
        var names = new HashSet<string>(siblings.Select(s => s.Name), StringComparer.OrdinalIgnoreCase);
        names.ExceptWith(nodes.Where(n => n.HasConflict && n.Resolve == ConflictResolve.Replace).Select(n => n.Name));
        var objects = new List<IObject>();
        foreach (PLCopenXMLImportObjectNode node in nodes)
        {
            IObject importedObject = node.IsDataType
                ? new DUT { Declaration = node.Declaration }
                : new POU { Declaration = node.Declaration, ImplementationText = node.Implementation };
            if ((parent != null && !parent.AcceptsChildObject(importedObject.GetType())) || !importedObject.AcceptsParentObject(parent))
                throw new InvalidOperationException(string.Format(Resources.ImportCommand_CannotPlace, node.ImportName));
            if (!importedObject.CheckName(node.ImportName) || !names.Add(node.ImportName))
                throw new InvalidOperationException(string.Format(Resources.ImportCommand_NameTaken, node.ImportName));
            objects.Add(importedObject);
        }
        var added = new List<Guid>();
        for (int i = 0; i < nodes.Count; i++)
        {
            if (nodes[i].HasConflict && nodes[i].Resolve == ConflictResolve.Replace)
                objectMgr.RemoveObject(nProjectHandle, siblings.First(s => string.Equals(s.Name, nodes[i].Name, StringComparison.OrdinalIgnoreCase)).ObjectGuid);
            added.Add(objectMgr.AddObject(nProjectHandle, target, Guid.NewGuid(), objects[i], nodes[i].ImportName, -1));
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
