namespace PELTELOR.ElreVia.BrowserCommands
{
    using PELTELOR.ElreVia.Core.LanguageModel;
    using PELTELOR.ElreVia.OnlineUI;
    using System;

    /// <summary>
    /// The current selection with the online instance path it has in an online editor.
    /// </summary>
    public interface IBrowserCommandHelper4 : IBrowserCommandHelper3
    {
        void GetCurrentSelectionWithInstancePath(WhatToFind expressionTypeToFind, out IExpression6 expFound, out string stExpression, out Guid objectGuid, out IPreCompileContext pcc, out string fullInstancePath);

        string GetSelectedInstancePath(ISourcePosition sourcePosition, OnlineState onlineState);

        string GetSelectedType(ISourcePosition sourcePosition, OnlineState onlineState);
    }
}
