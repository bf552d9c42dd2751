// Stand-in for the link between the IDE's text editor and its IEC helpers (the hover and the inline
// monitoring of the IEC text editor): the stand-in text editor asks the registered helper for the
// quick tip of the identifier under the mouse and, while it is online, for the monitoring boxes of
// its text.
using System;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.Core.Views
{
    public interface ITextEditorHelper
    {
        /// <summary>The quick tip of the identifier at the line and column of the control's text, or null.</summary>
        QuickTipData GetQuickTip(SynEdControl control, bool bDeclaration, Guid objectGuid, int nLine, int nColumn);

        /// <summary>A box per variable of the control's text that is monitored in the instance (empty:
        /// the object's own program) of the logged-in application.</summary>
        IInlineTextBox[] CreateInlineTextBoxes(SynEdControl control, Guid objectGuid, Guid applicationGuid, string stInstancePath);
    }
}
