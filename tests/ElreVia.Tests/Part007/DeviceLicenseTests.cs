/*
 * Runs the licence manager command in batch with a set device address and drives its forms from an
 * Application.Idle handler. The selection wizard gets its device and dongle options checked and is
 * stepped forward twice, and the licence manager dialog that follows is read and closed. The test
 * then checks that both forms came up in that order, that the licence tree had no containers, and
 * that no message was shown on the test thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LicenseManager;
using PELTELOR.ElreVia.Controls.Controls;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.DeviceEditor;
using Xunit;

namespace ElreVia.Tests.Part007
{
    /// <summary>The device side of the licence manager with the stand-in device (no dongle).</summary>
    [Collection("Licences")]
    public class DeviceLicenseTests
    {
        /// <summary>
        /// Reads a private instance field by name; an unknown name makes GetField return null and
        /// the GetValue call throw.
        /// </summary>
        private static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        [Fact]
        public void DeviceChosenInTheWizardHasNoContainers()
        {
            var errors = new List<string>();
            int thread = Thread.CurrentThread.ManagedThreadId;
            // Only messages raised on the test's own thread count as errors; messages from other
            // threads are ignored.
            Action<string, string> onMessage = (caption, text) => { if (Thread.CurrentThread.ManagedThreadId == thread) errors.Add(caption + ": " + text); };
            var seen = new List<string>();
            int ticks = 0;
            EventHandler idle = (s, e) =>
            {
                // After 1000 idle ticks every open form is closed, so a form the handler can't
                // answer ends the test instead of hanging it.
                if (++ticks > 1000)
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Close();
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (form is LicenseManagerSelectionWizardDialog wizard && !seen.Contains("wizard"))
                {
                    seen.Add("wizard");
                    Field<RadioButton>(wizard, "_rbDevice").Checked = true;
                    Field<RadioButton>(wizard, "_rbDongle").Checked = true;
                    wizard.Wizard.PerformNext();
                    wizard.Wizard.PerformNext();
                }
                else if (form is LicenseManagerDialog dialog && !seen.Contains("manager") && ticks > 20)
                {
                    seen.Add("manager");
                    seen.Add("containers:" + Field<TreeTableView>(dialog, "_licensesView").Model.Sentinel.ChildCount);
                    dialog.Close();
                }
            };
            // The device address is set before the command runs and reset to null in the finally
            // block.
            SelectDeviceService.Address = "h6-licence-device";
            MessageService.MessageShown += onMessage;
            Application.Idle += idle;
            try
            {
                var command = (IStandardCommand)ComponentModel.Singleton.CreateInstance(typeof(LicenseManagerCommand));
                // ExecuteBatch returns once the forms the command opens have closed, which the
                // idle handler arranges.
                command.ExecuteBatch(new string[0]);
            }
            finally
            {
                Application.Idle -= idle;
                MessageService.MessageShown -= onMessage;
                SelectDeviceService.Address = null;
            }
            // seen holds the forms in the order they were handled, then the container count as
            // text.
            Assert.Equal(new[] { "wizard", "manager", "containers:0" }, seen);
            Assert.Empty(errors);
        }
    }
}
