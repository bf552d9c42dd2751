/*
 * Prints a text report of device permissions for every group. The constructor walks the rights
 * object tree once per permission, in the order View, Modify, Execute, then add/remove children.
 * It writes marked lines into one string, and a StringReader over that string is kept. PrintPage
 * reads lines from the reader until the page is full, turning each line's marker into colour and
 * weight. The reader's position carries over between calls, so each page continues where the
 * previous one stopped. A return of true means more lines remain.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using PELTELOR.ElreVia.Core.Online;
using System.Text;
using PELTELOR.ElreVia.Core.Printing;

namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    class RightsManagementPrintPainter : IPrintPainter
    {
        /// <summary>
        /// The whole report is built here, once, so later changes to the device data do not appear
        /// in an instance that already exists.
        /// </summary>
        internal RightsManagementPrintPainter(IDeviceUserManagement userMgmt, IDeviceRightsManagement rightsMgmt)
        {
            if (userMgmt == null)
            {
                throw new ArgumentNullException("userMgmt");
            }
            if (rightsMgmt == null)
            {
                throw new ArgumentNullException("rightsMgmt");
            }
            StringBuilder sb = new StringBuilder();
            BuildString(sb, DevicePermissions.View, Strings.PermissionView, rightsMgmt.TopLevelObjects, 0, userMgmt);
            BuildString(sb, DevicePermissions.Modify, Strings.PermissionModify, rightsMgmt.TopLevelObjects, 0, userMgmt);
            BuildString(sb, DevicePermissions.Execute, Strings.PermissionExecute, rightsMgmt.TopLevelObjects, 0, userMgmt);
            BuildString(sb, DevicePermissions.AddRemoveChildren, Strings.PermissionAddRemoveChildren, rightsMgmt.TopLevelObjects, 0, userMgmt);
            _reader = new StringReader(sb.ToString());
        }

        static void BuildString(StringBuilder sb, DevicePermissions permission, string stPermission, IDeviceRightsObject[] objects, int nIndent, IDeviceUserManagement userMgmt)
        {
            Debug.Assert(sb != null);
            Debug.Assert(stPermission != null);
            // The heading line starts with "*", which PrintPage strips before drawing the line in
            // bold. The indentation follows the marker, so at level 0 the line is just "*" plus
            // the permission name.
            sb.Append("*");
            for (int n = 0; n < nIndent; ++n)
            {
                sb.Append("     ");
            }
            sb.AppendLine(stPermission);
            // Objects are listed one level below their permission heading.
            BuildString(sb, permission, objects, nIndent + 1, userMgmt);
        }

        /// <summary>
        /// For each object, this writes its indented name, then one line per group carrying a
        /// three-character marker, then recurses into ChildObjects one level deeper. A null array
        /// ends the recursion for that branch.
        /// </summary>
        static void BuildString(StringBuilder sb, DevicePermissions permission, IDeviceRightsObject[] objects, int nIndent, IDeviceUserManagement userMgmt)
        {
            Debug.Assert(sb != null);
            Debug.Assert(userMgmt != null);
            if (objects != null)
            {
                foreach (IDeviceRightsObject obj in objects)
                {
                    for (int n = 0; n < nIndent; ++n)
                    {
                        sb.Append("     ");
                    }
                    sb.AppendLine(obj.Name);
                    foreach (IDeviceGroup group in userMgmt.GroupList)
                    {
                        DevicePermissions grantedRights;
                        DevicePermissions deniedRights;
                        string stPermissionState;
                        if (obj.GetPermissions(group.Name, out grantedRights, out deniedRights))
                        {
                            // The mask test needs every bit of the permission. Granted is checked
                            // first, and "xxx" covers both "neither set" and "no entry for this
                            // group".
                            if ((grantedRights & permission) == permission)
                            {
                                stPermissionState = "+++";
                            }
                            else if ((deniedRights & permission) == permission)
                            {
                                stPermissionState = "---";
                            }
                            else
                            {
                                stPermissionState = "xxx";
                            }
                        }
                        else
                        {
                            stPermissionState = "xxx";
                        }
                        sb.Append(stPermissionState);
                        // The marker comes before the indentation, so PrintPage can detect it at
                        // the line start. One extra level places group lines under their object.
                        for (int n = 0; n < nIndent + 1; ++n)
                        {
                            sb.Append("     ");
                        }
                        sb.AppendLine(string.Format(Strings.Group, group.Name));
                    }
                    BuildString(sb, permission, obj.ChildObjects, nIndent + 1, userMgmt);
                }
            }
        }
        #region IPrintPainter implementation

        public bool PrintPage(Graphics g, Rectangle pageRect, out int nConsumedHeight)
        {
            using (Font normalFont = new Font(FontFamily.GenericSansSerif, 8.25f))
            {
                using (Font boldFont = new Font(normalFont, FontStyle.Bold))
                {
                    const string stHeight = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789_";
                    // The line height comes from measuring a sample string in the normal font,
                    // plus one pixel of spacing.
                    int nLineHeight = g.MeasureString(stHeight, normalFont).ToSize().Height + 1;

                    int nY = pageRect.Top;
                    while (_reader.Peek() >= 0)
                    {
                        // Peek does not consume the line, so a line that does not fit starts the
                        // next page. Example: top 100, bottom 400, line height 14 gives 21 lines
                        // at y = 100 to 380. The stop comes at 394 because 394 + 14 > 400, with a
                        // consumed height of 294.
                        if (nY + nLineHeight > pageRect.Bottom)
                        {
                            nConsumedHeight = nY - pageRect.Top;
                            return true;
                        }
                        string stText = _reader.ReadLine();
                        Brush brushText;
                        bool bBold;
                        if (stText.StartsWith("+++"))
                        {
                            // The marker is removed and replaced by a ": Granted" suffix drawn in
                            // green. Denied and not-defined lines follow in red and grey.
                            stText = string.Concat(stText.Substring(3), ": ", Strings.Granted);
                            brushText = Brushes.Green;
                            bBold = false;
                        }
                        else if (stText.StartsWith("---"))
                        {
                            stText = string.Concat(stText.Substring(3), ": ", Strings.Denied);
                            brushText = Brushes.Red;
                            bBold = false;
                        }
                        else if (stText.StartsWith("xxx"))
                        {
                            stText = string.Concat(stText.Substring(3), ": ", Strings.NotDefined);
                            brushText = Brushes.Gray;
                            bBold = false;
                        }
                        else if (stText.StartsWith("*"))
                        {
                            // Heading lines lose the "*" and are drawn bold in black.
                            stText = stText.Substring(1);
                            brushText = Brushes.Black;
                            bBold = true;
                        }
                        else
                        {
                            // Lines without a marker are object names, drawn in plain black.
                            brushText = Brushes.Black;
                            bBold = false;
                        }
                        g.DrawString(stText, bBold ? boldFont : normalFont, brushText, pageRect.Left, nY);
                        nY += nLineHeight;
                    }
                    nConsumedHeight = nY - pageRect.Top;
                    // False tells the caller that the report is finished. A later call draws
                    // nothing and returns false, because the reader stays at its end.
                    return false;
                }
            }
        }
        #endregion
        /// <summary>
        /// The position in this reader is the only state kept between pages.
        /// </summary>
        private StringReader _reader;
    }
}
