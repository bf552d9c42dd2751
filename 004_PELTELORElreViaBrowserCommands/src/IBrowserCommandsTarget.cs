namespace PELTELOR.ElreVia.BrowserCommands
{
    using PELTELOR.ElreVia.Core.LanguageModel;
    using System;

    /// <summary>
    /// A view or control that gives the browse commands its own selection.
    /// </summary>
    public interface IBrowserCommandsTarget
    {
        bool GetSelectionForBrowserCommands(out string stExpression, out Guid objectGuid, out IPreCompileContext pcc);
    }
}
