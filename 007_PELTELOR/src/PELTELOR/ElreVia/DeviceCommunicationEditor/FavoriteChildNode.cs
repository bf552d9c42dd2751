/*
 * Leaf row of the favorites tree that shows one key/value description pair under a favorite, with
 * the key in the identifier column and the value in the description column. FavoritesModel creates
 * one of these for each entry in a FavoriteData's Descriptions and attaches it with
 * FavoriteNode.AddChild. The node has no children and is read-only, and it ignores SetValue and
 * SwapChildren.
 */
using System;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Controls.Common;
using PELTELOR.ElreVia.DeviceCommunicationEditor.Properties;
using PELTELOR.ElreVia.DeviceObject;

namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    internal class FavoriteChildNode : ITreeTableNode
    {
        private ITreeTableNode _parent;
        /// <summary>
        /// A new value for each instance; the dialog records it to remember which rows were
        /// expanded across reorders.
        /// </summary>
        private Guid _uniqueID = Guid.NewGuid();
        private string _stKey = string.Empty;
        private string _stValue = string.Empty;

        internal FavoriteChildNode(ITreeTableNode parent, string stKey, string stValue)
        {
            // A null parent throws ArgumentException before any field is assigned.
            if (parent == null)
            {
                throw new ArgumentException("Cannot add node as parent is null!");
            }
            _parent = parent;
            _stKey = stKey;
            _stValue = stValue;
        }

        public Guid UniqueID { get => _uniqueID; }


        #region ITreeTableNode Member
        public int ChildCount { get => 0; }
        public ITreeTableNode GetChild(int nIndex)
        {
            return null;
        }

        public int GetIndex(ITreeTableNode node)
        {
            return -1;
        }

        public object GetValue(int nColumnIndex)
        {
            switch (nColumnIndex)
            {
                case FavoritesModel.COLUMN_IDENTIFIER:
                    return _stKey;
                case FavoritesModel.COLUMN_DESCRIPTION:
                    return _stValue;
                default:
                    break;
            }
            return null;
        }

        public bool HasChildren => false;

        public bool IsEditable(int nColumnIndex)
        {
            return false;
        }

        public ITreeTableNode Parent { get => _parent; }
        public void SetValue(int nColumnIndex, object value)
        {
        }

        public void SwapChildren(int nIndex1, int nIndex2)
        {
            //nothing to do here
        }
        #endregion
    }
}
