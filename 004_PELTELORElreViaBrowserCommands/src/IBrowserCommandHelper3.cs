namespace PELTELOR.ElreVia.BrowserCommands
{
    using PELTELOR.ElreVia.Core.LanguageModel;
    using System;

    /// <summary>
    /// The current selection for the browse commands (go to definition, cross references...).
    /// </summary>
    public interface IBrowserCommandHelper3
    {
        void GetCurrentSelection(WhatToFind expressionTypeToFind, out string stExpression, out Guid objectGuid, out IPreCompileContext pcc);

        void GetCurrentSelection(WhatToFind expressionTypeToFind, out IExpression6 expFound, out string stExpression, out Guid objectGuid, out IPreCompileContext pcc);

        /// <summary>
        /// The selection given as "projectHandle;objectGuid;position;length".
        /// </summary>
        void GetSelectionFromSelectionString(string selectionString, out string expression, out int projectHandle, out Guid objectGuid, out IPreCompileContext pcc);
    }
}
