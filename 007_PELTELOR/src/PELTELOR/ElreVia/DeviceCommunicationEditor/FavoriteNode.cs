/*
 * Top-level row of the favorites tree that wraps one FavoriteData. Its identifier column shows the
 * data's Identifier and its description column shows a localized name of the tracking mode. The
 * data's description pairs appear as FavoriteChildNode rows added through AddChild. Parent always
 * returns null, and the dialog checks this before reordering. The node ignores edits and child
 * swaps, so reordering is done on the model's sentinel instead.
 */
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Controls.Common;
using PELTELOR.ElreVia.DeviceCommunicationEditor.Properties;
using PELTELOR.ElreVia.DeviceObject;

namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    internal class FavoriteNode : ITreeTableNode
    {
        private FavoriteData _data;
        private List<ITreeTableNode> _children = new List<ITreeTableNode>();
        /// <summary>
        /// A new value for each instance; the dialog keys its saved expansion state on it.
        /// </summary>
        private Guid _uniqueID = Guid.NewGuid();

        internal FavoriteNode(FavoriteData data)
        {
            //nullcheck data
            if (data == null || string.IsNullOrWhiteSpace(data.Identifier))
            {
                throw new ArgumentException("Invalid data for creating a favorite node!");
            }            
            _data = data;
        }

        public Guid UniqueID { get => _uniqueID; }
        internal FavoriteData Data { get => _data; }

        public void AddChild(FavoriteChildNode node)
        {
            _children.Add(node);
        }
        #region ITreeTableNode Member
        public int ChildCount { get => _children.Count; }
        public ITreeTableNode GetChild(int nIndex)
        {
            // Out-of-range indexes, including negative ones, return null instead of throwing.
            if (nIndex > -1 && nIndex < _children.Count)
            {
                return _children[nIndex];
            }
            return null;
        }

        public int GetIndex(ITreeTableNode node)
        {
            if (_children.Contains(node))
            {
                return _children.IndexOf(node);
            }
            return -1;
        }

        public object GetValue(int nColumnIndex)
        {
            switch (nColumnIndex)
            {
                case FavoritesModel.COLUMN_IDENTIFIER:
                        return _data.Identifier;
                case FavoritesModel.COLUMN_DESCRIPTION:
                    // Modes without a branch here, such as SystemAddress, show an empty
                    // description.
                    if (_data.AddDeviceMode == DeviceTrackingMode.IP)
                    {
                        return Strings.Mode_AddDevice_IP_TCP;
                    }
                    else if (_data.AddDeviceMode == DeviceTrackingMode.NodeAddress)
                    {
                        return Strings.Mode_AddDevice_NodeAddress;
                    }
                    else if (_data.AddDeviceMode == DeviceTrackingMode.Name)
                    {
                        return Strings.Mode_AddDevice_Name;
                    }
                    return string.Empty;
                default:
                    break;
            }
            return null;
        }

        public bool HasChildren { get => _children.Count > 0; }

        public bool IsEditable(int nColumnIndex)
        {
            return false;
        }

        public ITreeTableNode Parent { get => null; }
        public void SetValue(int nColumnIndex, object value)
        {
        }

        public void SwapChildren(int nIndex1, int nIndex2)
        {
        }
        #endregion

        /// <summary>
        /// Joins only the pairs where both parts are non-blank, each as key, colon, value and a
        /// trailing space. For pairs ("Name","PLC1") and ("Slot","") the result is "Name: PLC1 ".
        /// </summary>
        private string FormatDescription()
        {
            string description = string.Empty;
            if (_data.Descriptions != null)
            {
                foreach (var item in _data.Descriptions)
                {
                    if (!string.IsNullOrWhiteSpace(item.Item1) && !string.IsNullOrWhiteSpace(item.Item2))
                    {
                        description = description + item.Item1 + ": " + item.Item2 + " ";
                    }
                }
            }
            return description;
        }
    }
}
