/*
 * Provides a custom control for the "DontAskAgain" setting through the custom control provider
 * interface, with a single sub-control ID. The constructor creates one DontAskAgainControl and
 * registers that ID. ControlPanel exposes the whole control, and ControlToSelect exposes its
 * DontAskAgain child as the control to focus. GetValue returns null with no allowed values, and
 * SetValue ignores what it is given, so no value passes through this provider.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Storage;
using PELTELOR.ElreVia.Core;

namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    /// <summary>
    /// Provides a custom control for DontAskAgain settings of message services.
    /// </summary>
    public class DontAskAgainProvider : PELTELOR.ElreVia.Core.ICustomControlProvider
    {
        /// <summary>
        /// The single sub-control ID, added to _controlIDs in the constructor and returned through
        /// SubControlIDs.
        /// </summary>
        internal static string DONT_ASK_AGAIN = "DontAskAgain";

        DontAskAgainControl _control;

        System.Collections.Generic.List<string> _controlIDs = new System.Collections.Generic.List<string>();

        string _stValue = string.Empty;

        public DontAskAgainProvider()
        {
            // The control is created once per provider, so ControlPanel and ControlToSelect always
            // refer to the same instance.
            _control = new DontAskAgainControl();
            _controlIDs.Add(DONT_ASK_AGAIN);
        }

        public Control ControlPanel
        {
            get
            {
                return _control;
            }
        }

        public Control ControlToSelect
        {
            get
            {
                return _control.DontAskAgain;
            }
        }

        public System.Collections.Generic.IList<string> SubControlIDs
        {
            get
            {
                return _controlIDs;
            }
        }

        public string GetValue(string stSubControlID, out System.Collections.Generic.IList<string> AllowedValues)
        {
            AllowedValues = null;
            return null;
        }

        public void SetValue(string stSubControlID, string stValue)
        {
        }
    }
}
