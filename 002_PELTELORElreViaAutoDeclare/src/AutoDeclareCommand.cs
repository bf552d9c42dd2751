/*
 * Declares a variable through the auto-declare service at the selection of the editor view in
 * front. It is enabled only when a frame has a front editor view and the application is not
 * online, and it is hidden in context menus. ExecuteBatch reads the selection and may shift it one
 * column left when given "-1". It then uses the editor's own auto-declare service if it offers
 * one, else a new AutoDeclareService.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Drawing;

using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.AutoDeclare
{
  /// <summary>
  /// The command for declaring a variable via auto declare.
  /// </summary>
  [TypeGuid("{A0D49995-418D-4935-BF03-7803E7D1EC06}")]
  [AssociatedOnlineHelpTopic("elrevia.chm::/_fenvavel_cmd_declare_variable.htm")]
  [AssociatedOnlineHelpTopic("core.AutoDeclare.SmartCoding.chm::/autodeclare.htm")]
  public class AutoDeclareCommand : IStandardCommand
  {
    public void AddedToUI()
    {
      // Debug-only check; release builds do nothing here.
      Debug.Assert(APEnvironment.Engine.Frame != null);
    }

    public void RemovedFromUI()
    {
      Debug.Assert(APEnvironment.Engine.Frame != null);
    }

    /// <summary>
    /// Command string for command execution in batch file.
    /// </summary>
    private static readonly string[] BATCH_COMMAND = new string[] { "autodeclare" };

    /// <summary>
    /// Creates batch arguments.
    /// </summary>
    public string[] CreateBatchArguments()
    {
      // A single empty string is not "-1", so ExecuteBatch then uses the selection position
      // unchanged.
      return new string[] { "" };
    }

    /// <summary>
    /// Brings back what to consider
    /// </summary>
    public string[] ConsiderAfterWordBatchArguments()
    {
      // ExecuteBatch treats "-1" as a request to move the position one column left before
      // declaring.
      return new string[] { "-1" };
    }

    /// <seealso cref="PELTELOR.ElreVia.Core.Commands.ICommand.ToolTipText"/>
    public string ToolTipText
    {
      get
      {
        return this.Name;
      }
    }

    /// <seealso cref="PELTELOR.ElreVia.Core.Commands.ICommand.LargeIcon"/>
    public Icon LargeIcon
    {
      get
      {
        return this.SmallIcon;
      }
    }

    /// <seealso cref="PELTELOR.ElreVia.Core.Commands.ICommand.Description"/>
    public string Description
    {
      get
      {
        return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "AutoDeclareCommandDescription");
      }
    }

    /// <seealso cref="PELTELOR.ElreVia.Core.Commands.ICommand.IsVisible"/>
    public bool IsVisible(bool bContextMenu)
    {
      // Shown in menus and toolbars, never in a context menu.
      return !bContextMenu;
    }

    /// <seealso cref="PELTELOR.ElreVia.Core.Commands.ICommand.Name"/>
    public string Name
    {
      get
      {
        return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "AutoDeclareCommandName");
      }
    }

    /// <seealso cref="PELTELOR.ElreVia.Core.Commands.ICommand.Enabled"/>
    public bool Enabled
    {
      get
      {
        // Short-circuit order matters: EditorViewInFront is only read once Frame is known to be
        // non-null.
        return APEnvironment.Engine.Frame != null && APEnvironment.Engine.Frame.EditorViewInFront != null && !ApplicationInfo.ApplicationIsOnline();
      }
    }

    /// <inheritdoc/>
    public void ExecuteBatch(string[] arguments)
    {
      if (arguments == null)
        throw new ArgumentNullException("arguments");

      // At most one argument is accepted; an empty array declares at the cursor.
      if (arguments.Length > 1)
        throw new BatchTooManyArgumentsException(this.BatchCommand, arguments.Length, 1);

      // Without a frame there is no editor to work in, so the batch run fails with an
      // interactive-only exception.
      if (APEnvironment.Engine.Frame == null)
        throw new BatchInteractiveException(this.BatchCommand);

      IEditorView editorView = APEnvironment.Engine.Frame.EditorViewInFront;
      // Enabled demands a front editor view, but here that is only asserted in debug builds.
      Debug.Assert(editorView != null);
      long position;
      int length;
      editorView.GetSelection(out position, out length);
      if (arguments.Length > 0 && arguments[0] == "-1")
      {
        long lLine;
        short shColumn;
        Utilities.PositionHelper.SplitPosition(position, out lLine, out shColumn);
        shColumn -= 1;
        position = Utilities.PositionHelper.CombinePosition(lLine, shColumn);
      }

      IAutoDeclareService autoDeclareService = null;
      // A customized service may still come back null, and the null check below then falls back to
      // the default service.
      if (editorView is IHasCustomizedAutoDeclareService)
      {
        autoDeclareService = ((IHasCustomizedAutoDeclareService)editorView).GetCustomizedAutoDeclareService();
      }
      if (autoDeclareService == null)
      {
        autoDeclareService = new AutoDeclareService();
      }
      autoDeclareService.Invoke(editorView, position, length, true, null);
    }

    /// <seealso cref="PELTELOR.ElreVia.Core.Commands.ICommand.SmallIcon"/>
    public Icon SmallIcon
    {
      get
      {
        return null;
      }
    }

    static readonly Guid GUID_SMARTCODINGCOMMANDCATEGORY = new Guid("{EF2C3A50-5BA7-4f7d-A0E1-E702DF97C610}");
    public Guid Category
    {
      get { return GUID_SMARTCODINGCOMMANDCATEGORY; }
    }

    public string[] BatchCommand
    {
      get { return BATCH_COMMAND; }
    }

    public static Guid TypeGuid
    {
      // The attribute is read by reflection on each access. Index 0 relies on the TypeGuid
      // attribute declared on this class.
      get { return ((Core.Components.TypeGuidAttribute)typeof(AutoDeclareCommand).GetCustomAttributes(typeof(Core.Components.TypeGuidAttribute), false)[0]).Guid; }
    }
  }
}
