/*
 * Defines the "help contents" command, which shows the help contents through whichever online help
 * service Common.CreateOnlineHelpService picks. The command is shown in menus but never in context
 * menus.
 */
using System;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;

namespace PELTELOR.ElreVia.OnlineHelp.Commands;

[TypeGuid("{c77b06ec-960b-41b7-b53a-66fd0b835665}")]
[AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_content.htm")]
[AssociatedOnlineHelpTopic("elrevia.chm::/Contents.htm")]
[AssociatedOnlineHelpTopic("core.Onlinehelp.help.chm::/Contents....htm")]
public class HelpCommand : IStandardCommand
{
    private static readonly string[] BATCH_COMMAND = new string[2] { "help", "contents" };

    public string[] CreateBatchArguments()
    {
        return System.Array.Empty<string>();
    }

    public string ToolTipText => Name;

    public bool IsVisible(bool bContextMenu)
    {
        return !bContextMenu;
    }

    public System.Drawing.Icon LargeIcon => SmallIcon;

    public string Description => Properties.Resources.HelpCommand_Description;

    public string Name => Properties.Resources.HelpCommand_Name;

    public bool Enabled => true;

    /// <summary>
    /// Rejects null arguments and any arguments at all, then lets the chosen service open its
    /// contents page. An OEM-configured service type takes the place of the built-in
    /// OnlineHelpService.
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

        Common.CreateOnlineHelpService().ShowContents();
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
