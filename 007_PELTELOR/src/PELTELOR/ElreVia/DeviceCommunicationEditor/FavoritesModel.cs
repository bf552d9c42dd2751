/*
 * Tree-table model behind the favorites dialog, with an identifier column and a description column
 * whose indexes are the constants the nodes switch on in GetValue. Refill and AddFavorite add one
 * FavoriteNode root per FavoriteData and one FavoriteChildNode per description pair, raising an
 * insert event for each child. RemoveFavorite drops a root and ignores null.
 */
using System.Collections.Generic;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.DeviceObject;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.DeviceCommunicationEditor.Properties;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Controls.Common;

namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    internal class FavoritesModel : AbstractTreeTableModel
    {
        /// <summary>
        /// The constructor's AddColumn calls add the columns in this index order, and the nodes map
        /// these indexes to their values.
        /// </summary>
        internal const int COLUMN_IDENTIFIER = 0; //PLC type or gateway
        internal const int COLUMN_DESCRIPTION = 1; //name, system identifier, node address, ip address...

        internal FavoritesModel()
            :base() 
        {
            this.UnderlyingModel.AddColumn(Strings.GenericIdentifier, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, false);
            this.UnderlyingModel.AddColumn(Strings.GenericDescription, HorizontalAlignment.Left, LabelTreeTableViewRenderer.NormalString, TextBoxTreeTableViewEditor.TextBox, false);
        }

        internal void Refill(IList<FavoriteData> infos)
        {
            // Existing roots are cleared first, so a second call replaces the content instead of
            // appending to it. A FavoriteData with a blank identifier makes FavoriteNode throw,
            // which stops the refill partway through.
            this.UnderlyingModel.ClearRootNodes();
            foreach (var item in infos)
            {
                FavoriteNode node = new FavoriteNode(item);
                this.UnderlyingModel.AddRootNode(node);
                foreach (var additional in item.Descriptions)
                {
                    FavoriteChildNode child = new FavoriteChildNode(node, additional.Item1, additional.Item2);
                    node.AddChild(child);
                    // ChildCount - 1 is the index the child was just appended at; for example, a
                    // favorite's second description is raised at index 1.
                    RaiseInserted(new TreeTableModelEventArgs(node, node.ChildCount - 1, child));
                }
            }
        }

        internal void RemoveFavorite(FavoriteNode favorite)
        {
            if (favorite != null)
            {
                this.UnderlyingModel.RemoveRootNode(favorite);
            }
        }

        internal void AddFavorite(FavoriteNode favorite)
        {
            if (favorite != null)
            {
                this.UnderlyingModel.AddRootNode(favorite);
                foreach (var additional in favorite.Data.Descriptions)
                {
                    FavoriteChildNode child = new FavoriteChildNode(favorite, additional.Item1, additional.Item2);
                    favorite.AddChild(child);
                    RaiseInserted(new TreeTableModelEventArgs(favorite, favorite.ChildCount - 1, child));
                }
            }
        }

    }
}
