// Stand-in for the IDE's communication page of the device editor (PELTELOR.ElreVia.DeviceEditor): the
// address of the device, and the favourite devices, managed in part 007's SimpleComFavoritesDialog
// and kept in the user options by 007's DeviceCommunicationHelper (found by name, as the IDE finds
// the parts), so they last across runs with --options FILE.
using System;
using System.Reflection;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.DeviceEditor
{
    public class CommunicationPage : Panel
    {
        private const BindingFlags Internal = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic;

        public CommunicationPage(string stAddress)
        {
            var favorites = new Button { Text = "Favourite devices...", Dock = DockStyle.Top, Width = 160 };
            favorites.Click += (s, e) => ManageFavorites();
            Controls.Add(favorites);
            Controls.Add(new TextBox { Text = stAddress, ReadOnly = true, Dock = DockStyle.Top });
            Controls.Add(new Label { Text = "Device address:", Dock = DockStyle.Top });
        }

        /// <summary>Opens the favourites dialog with the stored favourite devices; OK stores its list.</summary>
        public void ManageFavorites()
        {
            Type helper = StandInDeviceEditorView.PartType("DeviceCommunicationHelper");
            object favorites = helper.GetMethod("LoadFavorites", Internal).Invoke(null, new object[] { false });
            Type dialogType = StandInDeviceEditorView.PartType("SimpleComFavoritesDialog");
            using (var dialog = (Form)Activator.CreateInstance(dialogType, Internal, null, new[] { favorites, false }, null))
            {
                if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                    helper.GetMethod("SaveFavorites", Internal).Invoke(null, new[] { dialogType.GetMethod("GetFavorites", Internal).Invoke(dialog, null), false });
            }
        }
    }
}
