/*
 * Orders tree table nodes by the label text in column 0, using ordinal comparison that ignores
 * case. Both arguments must be ITreeTableNode instances whose column-0 value is an
 * IconLabelTreeTableViewCellData, otherwise the casts throw InvalidCastException.
 */
using System;
using System.Collections;
using PELTELOR.ElreVia.Controls.Controls;

namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    class NodeLabelComparer : IComparer
    {
        /// <summary>
        /// A single shared instance is enough because the comparer holds no state.
        /// </summary>
        internal static readonly IComparer SINGLETON = new NodeLabelComparer();

        #region IComparer Members

        public int Compare(object x, object y)
        {
            IconLabelTreeTableViewCellData labelX = (IconLabelTreeTableViewCellData)((ITreeTableNode)x).GetValue(0);
            IconLabelTreeTableViewCellData labelY = (IconLabelTreeTableViewCellData)((ITreeTableNode)y).GetValue(0);
            return string.Compare(labelX.Label.ToString(), labelY.Label.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
