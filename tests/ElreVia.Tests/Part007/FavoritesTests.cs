/*
 * Tests the favourite devices dialog and the helper that saves and loads favourites. Private click
 * handlers and toolstrip button fields are reached by reflection, and the add-device form that the
 * add handler opens is answered from an Application.Idle handler. The second test points option
 * storage at a temporary file, saves two favourites, reads them back through a fresh storage and
 * through LoadFavorites, and deletes the file in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.DeviceCommunicationEditor;
using PELTELOR.ElreVia.DeviceObject;
using Xunit;

namespace ElreVia.Tests.Part007
{
    /// <summary>The favourite devices dialog: add through the add-device form, move and delete.</summary>
    public class FavoritesTests
    {
        /// <summary>
        /// Invokes a private click handler with the dialog as sender and empty event arguments; an
        /// unknown name makes GetMethod return null and the Invoke call throw.
        /// </summary>
        private static void Click(SimpleComFavoritesDialog dialog, string stHandler) =>
            typeof(SimpleComFavoritesDialog).GetMethod(stHandler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, new object[] { dialog, EventArgs.Empty });

        /// <summary>
        /// Reads a private ToolStripButton field so its Enabled state can be checked.
        /// </summary>
        private static ToolStripButton Button(SimpleComFavoritesDialog dialog, string stName) =>
            (ToolStripButton)typeof(SimpleComFavoritesDialog).GetField(stName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);

        [Fact]
        public void AddMoveAndDeleteFavoriteDevices()
        {
            var infos = new List<FavoriteData> { DeviceCommunicationHelper.CreateBasicPlc("PLC_A", DeviceTrackingMode.Name, string.Empty) };
            using (var dialog = new SimpleComFavoritesDialog(infos, false))
            {
                // The one entry is selected at the start and has nothing above it, so move-up is
                // disabled.
                Assert.False(Button(dialog, "_btnMoveUp").Enabled);
                EventHandler idle = (s, e) =>
                {
                    // Answers the add-device form with IP tracking and an address; setting
                    // DialogResult closes the modal form and lets the add handler go on.
                    if (Application.OpenForms.OfType<AddDeviceForm>().FirstOrDefault() is AddDeviceForm form)
                    {
                        form.TrackingMode = DeviceTrackingMode.IP;
                        form.Address = "192.168.0.5:1217";
                        form.DialogResult = DialogResult.OK;
                    }
                };
                Application.Idle += idle;
                try
                {
                    // The handler shows the add-device form modally, so this call returns only
                    // after the idle handler has closed it.
                    Click(dialog, "_btnAdd_Click");
                }
                finally
                {
                    Application.Idle -= idle;
                }
                // The new favourite is appended after PLC_A under its address as identifier, with
                // the tracking mode chosen in the form.
                Assert.Equal(new[] { "PLC_A", "192.168.0.5:1217" }, dialog.GetFavorites().Select(f => f.Identifier));
                Assert.Equal(DeviceTrackingMode.IP, dialog.GetFavorites()[1].AddDeviceMode);

                // The first row is selected: it moves down and stays selected, so delete removes it.
                Click(dialog, "_btnMoveDown_Click");
                Assert.Equal(new[] { "192.168.0.5:1217", "PLC_A" }, dialog.GetFavorites().Select(f => f.Identifier));
                Click(dialog, "_btnDelete_Click");
                Assert.Equal(new[] { "192.168.0.5:1217" }, dialog.GetFavorites().Select(f => f.Identifier));
            }
        }

        [Fact]
        public void FavoritesAreKeptInTheOptionFile()
        {
            // A guid in the file name keeps the temporary option file apart from those of other
            // runs.
            string stFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ElreVia.Tests.Part007." + Guid.NewGuid().ToString("N") + ".xml");
            OptionStorage.File = stFile;
            try
            {
                // One favourite tracked by node address with an address value, and one tracked by
                // name with an empty address.
                var favorites = new List<FavoriteData>
                {
                    DeviceCommunicationHelper.CreateBasicPlc("[0001]", DeviceTrackingMode.NodeAddress, "0001"),
                    DeviceCommunicationHelper.CreateBasicPlc("PLC_B", DeviceTrackingMode.Name, string.Empty)
                };
                DeviceCommunicationHelper.SaveFavorites(favorites, false);

                // A new storage (the next run of the program) reads them from the file.
                object saved = new OptionStorage().GetRootKey(OptionRoot.User).OpenSubKey("DeviceCommunicationEditor")["FavoriteDevices"];
                // The value read through the new storage must equal the one held by the running
                // APEnvironment storage.
                Assert.Equal((string[])APEnvironment.OptionStorage.GetRootKey(OptionRoot.User).OpenSubKey("DeviceCommunicationEditor")["FavoriteDevices"], (string[])saved);
                IList<FavoriteData> loaded = DeviceCommunicationHelper.LoadFavorites(false);
                Assert.Equal(new[] { "[0001]", "PLC_B" }, loaded.Select(f => f.Identifier));
                // The node address and tracking mode of the first favourite survive the round trip
                // through the file.
                Assert.Equal("0001", loaded[0].ElreviaAddress);
                Assert.Equal(DeviceTrackingMode.NodeAddress, loaded[0].AddDeviceMode);
                Assert.Equal(favorites[1].Descriptions, loaded[1].Descriptions);
                // The list saved with false is not returned when loading with true.
                Assert.Empty(DeviceCommunicationHelper.LoadFavorites(true));
            }
            finally
            {
                OptionStorage.File = null;
                // File.Delete does not throw when the file was never written.
                System.IO.File.Delete(stFile);
            }
        }
    }
}
