namespace PELTELOR.ElreVia.BrowserCommands
{
    using System;

    /// <summary>
    /// A browse command target that also knows the online instance path of its selection.
    /// </summary>
    public interface IBrowserCommandsTarget2 : IBrowserCommandsTarget
    {
        bool GetSelectionForBrowserCommands(Guid onlineApplication, out BrowserCommandsSelection selection);
    }
}
