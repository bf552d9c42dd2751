/*
 * Defines the "help additional" command, which opens the external help viewer through
 * Common.StartHelpInChmViewer. It is offered only when the current profile's help extension folder
 * holds at least one .merge file.
 */
using System;
using System.IO;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;

namespace PELTELOR.ElreVia.OnlineHelp.Commands;

[TypeGuid("{5AFC9DF7-CA9C-48E8-B580-B62FC3321CE8}")]
public class AdditionalHelpCommand : IStandardCommand
{
    private static readonly string[] BATCH_COMMAND = new string[2] { "help", "additional" };

    public string[] CreateBatchArguments()
    {
        return System.Array.Empty<string>();
    }

    public string ToolTipText => Name;

    /// <summary>
    /// The folder is checked on each call, so adding or removing .merge files changes visibility
    /// without a restart. Context menus never show this command.
    /// </summary>
    public bool IsVisible(bool bContextMenu)
    {
        if (bContextMenu)
        {
            return false;
        }
        string onlineHelpExtensionFolder = Common.OnlineHelpExtensionFolder;
        if (!Directory.Exists(onlineHelpExtensionFolder))
        {
            return false;
        }
        return Directory.GetFiles(onlineHelpExtensionFolder, "*.merge").Length != 0;
    }

    public System.Drawing.Icon LargeIcon => SmallIcon;

    public string Description => Properties.Resources.AdditionalHelpCommand_Description;

    public string Name => Properties.Resources.AdditionalHelpCommand_Name;

    public bool Enabled => true;

    /// <summary>
    /// The batch form takes no arguments. For example, "help additional x" throws
    /// BatchTooManyArgumentsException with a count of 1 against an expected count of 0.
    /// </summary>
    public void ExecuteBatch(string[] arguments)
    {
        if (arguments == null)
        {
            throw new System.ArgumentNullException("arguments");
        }
        if (arguments.Length != 0)
        {
            throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);
        }

        Common.StartHelpInChmViewer();
    }

    public void AddedToUI()
    {
    }

    public System.Drawing.Icon SmallIcon => APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "PELTELOR.ElreVia.OnlineHelp.Resources.ContentsSmall.ico");

    public void RemovedFromUI()
    {
    }

    public Guid Category => Common.GUID_HELPCOMMANDCATEGORY;

    public string[] BatchCommand => BATCH_COMMAND;
}
