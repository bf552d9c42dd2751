/*
 * Exercises the online help service, its commands and its option page against the installation
 * that OnlineHelpTestBase prepares, checking the URLs recorded in Opened. Commands are created by
 * type GUID from the component model and run in batch mode, and the service is resolved as
 * IOnlineHelpService2. The tests cover offline and web help, the fallback while the server is
 * stopped, culture choice, how topic URLs are built, the one-second guard between shows, and the
 * OEM switch that disables web help.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Core.Options;
using PELTELOR.ElreVia.OnlineHelp;
using PELTELOR.ElreVia.OnlineHelp.Commands;
using Xunit;

namespace ElreVia.Tests.Part023
{
    public class OnlineHelpTests : OnlineHelpTestBase
    {
        private static IOnlineHelpService2 Service => (IOnlineHelpService2)ComponentModel.Singleton.Resolve(typeof(IOnlineHelpService2), false, false);

        /// <summary>
        /// Creates a new command instance on each call, from the type registered under that GUID.
        /// </summary>
        private static IStandardCommand Command(string guid) => (IStandardCommand)ComponentModel.Singleton.CreateInstance(ComponentModel.Singleton.FindType(new Guid(guid)));

        private static IStandardCommand HelpContents => Command("{c77b06ec-960b-41b7-b53a-66fd0b835665}");

        private static IStandardCommand AdditionalHelp => Command("{5AFC9DF7-CA9C-48E8-B580-B62FC3321CE8}");

        [Fact]
        public void OfflineHelpOpensContentsAndTopicPagesAndLogsAMissingLanguage()
        {
            // With web help off, the contents command opens the English offline index, and context
            // help for a HelpCommand opens its topic page.
            HelpContents.ExecuteBatch(new string[0]);
            Service.ShowContextSensitiveHelp(new HelpCommand());
            Assert.Equal(new[] { OfflineUrl + "/en/index.html", OfflineUrl + "/en/_fenvavel_cmd_content.html" }, Opened);
            Assert.StartsWith("file:///tmp", Opened[0]);

            // No "fr" offline folder exists; the URL is still built for fr, and an error naming
            // the culture is logged.
            Service.ActiveCulture = new CultureInfo("fr");
            var storage = (IMessageStorage)ComponentModel.Singleton.Resolve(typeof(IMessageStorage3), true, false);
            // Cleared so that Assert.Single sees only the message from the next command.
            storage.ClearMessages(OfflineHelpMessage.Category);
            HelpContents.ExecuteBatch(new string[0]);
            Assert.Equal(OfflineUrl + "/fr/index.html", Opened.Last());
            IMessage message = Assert.Single(storage.GetMessages(OfflineHelpMessage.Category));
            Assert.Equal(Severity.Error, message.Severity);
            Assert.Contains("fr", message.Text);
        }

        [Fact]
        public void WebHelpOpensServerTopicAndSearchAndFallsBackToOfflineWhileTheServerIsDown()
        {
            OptionsHelper.OnlineHelpFirstTryWeb = true;
            // With try-web on, the topic's publication comes from the server's listoffiles.json,
            // so the page opens under "My Publication" on the server.
            Service.ShowContextSensitiveHelp(new HelpCommand());
            // Needed between two shows, because the service drops a request made within one second
            // of the last one.
            AllowNextShow();
            // Only the part before "&" reaches the search query, giving q=FB_Init.
            Service.ShowIndexResult("FB_Init&x");
            Assert.Equal(new[] { Server.Url + "en/My Publication/_fenvavel_cmd_content.html", Server.Url + "en/search.html?q=FB_Init" }, Opened);

            // While the port refuses connections, the same request falls back to the offline topic
            // page.
            Server.Stop();
            try
            {
                AllowNextShow();
                Service.ShowContextSensitiveHelp(new HelpCommand());
                Assert.Equal(OfflineUrl + "/en/_fenvavel_cmd_content.html", Opened.Last());
            }
            finally
            {
                // Restarted in finally, so the following steps and later tests find the server
                // even if the assertion failed.
                Server.Start();
            }
            AllowNextShow();
            Service.ShowContextSensitiveHelp(new HelpCommand());
            // After the restart the server URL is used again, so a failed contact does not turn
            // web help off for later requests.
            Assert.Equal(Server.Url + "en/My Publication/_fenvavel_cmd_content.html", Opened.Last());
        }

        [Fact]
        public void OptionPageStoresTryWebFirstAndChoosesTheClient()
        {
            // The option page is created by type GUID and is visible while the OEM value disabling
            // web help is absent.
            var editor = (IOptionEditor2)ComponentModel.Singleton.CreateInstance(ComponentModel.Singleton.FindType(new Guid("{D57D653F-A0FA-4E63-9F26-A82920A27DC0}")));
            Assert.True(editor.IsVisible());
            using (var form = new Form())
            {
                Control control = editor.CreateControl();
                form.Controls.Add(control);
                form.CreateControl();
                // The page has a single check box, the try-web-first option, which starts
                // unchecked after the base reset.
                var box = control.Controls.OfType<CheckBox>().Single();
                Assert.False(box.Checked);
                box.Checked = true;
                string message = null;
                Control failed = null;
                Assert.True(editor.Save(control, ref message, ref failed));
            }
            var storage = (IOptionStorage)ComponentModel.Singleton.Resolve(typeof(IOptionStorage), true, false);
            // Save stored true as OnlineHelpTryWebFirst in that subkey of the Tools option root.
            Assert.Equal(true, storage.GetRootKey(OptionRoot.Tools).CreateSubKey("{56AB6211-D1F9-4e06-80C6-32352B6BE408}")["OnlineHelpTryWebFirst"]);
            HelpContents.ExecuteBatch(new string[0]);
            // With try-web on, contents opens the server root "/", which LocalHelpServer answers
            // with 200.
            Assert.Equal(Server.Url, Opened.Last());

            // Turning the option off through OptionsHelper sends the same command back to the
            // offline index.
            OptionsHelper.OnlineHelpFirstTryWeb = false;
            HelpContents.ExecuteBatch(new string[0]);
            Assert.Equal(OfflineUrl + "/en/index.html", Opened.Last());
        }

        [Fact]
        public void AdditionalHelpIsHiddenWithoutMergeFilesAndReportsThatTheViewerCannotStart()
        {
            // Hidden while the profile's Extensions folder holds no .merge file.
            Assert.False(AdditionalHelp.IsVisible(false));
            string folder = Path.Combine(Root, "Online Help", "Extensions", Profile.Current.Name);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "a.merge"), string.Empty);
            var shown = new List<string>();
            Action<string, string> onShown = (caption, text) => shown.Add(caption + ": " + text);
            MessageService.MessageShown += onShown;
            try
            {
                Assert.True(AdditionalHelp.IsVisible(false));
                // With a merge file present, the command is visible only when asked with false.
                Assert.False(AdditionalHelp.IsVisible(true));
                AdditionalHelp.ExecuteBatch(new string[0]);
                // The viewer cannot start here, so the command reports this as an error through
                // MessageService rather than throwing.
                Assert.Contains(shown, s => s.StartsWith("Error: The help viewer cannot be started"));
                // The command takes no batch arguments, so one extra word is refused.
                Assert.Throws<BatchTooManyArgumentsException>(() => AdditionalHelp.ExecuteBatch(new[] { "x" }));
            }
            finally
            {
                MessageService.MessageShown -= onShown;
                // Root is shared by all tests, so the folder is removed to restore the hidden
                // state for them.
                Directory.Delete(Path.Combine(Root, "Online Help", "Extensions"), true);
            }
        }

        [Fact]
        public void AvailableCulturesAreTheHelpFoldersAndTheActiveCultureIsAnOption()
        {
            // The cultures are the culture folders under "Online Help", here de and en.
            Assert.Equal(new[] { "de", "en" }, Service.GetAvailableCultures().Select(c => c.Name).OrderBy(n => n));
            // Null while no culture is chosen; the folder then follows the effective culture en
            // that the base constructor set.
            Assert.Null(Service.ActiveCulture);
            Assert.Equal(Path.Combine(Root, "Online Help", "en"), Common.GetOnlineHelpFolder(out CultureInfo _));

            // "de-AT" is kept as it was set, but the folder lookup ends at its parent culture
            // "de", which has a folder.
            Service.ActiveCulture = new CultureInfo("de-AT");
            Assert.Equal("de-AT", Service.ActiveCulture.Name);
            Assert.Equal(Path.Combine(Root, "Online Help", "de"), Common.GetOnlineHelpFolder(out CultureInfo culture));
            Assert.Equal("de", culture.Name);
        }

        [Fact]
        public void WebTopicUrlsTakeThePublicationFromTheServerListTheHelpFileOrTheFilePrefix()
        {
            var client = new WebHelpClient();
            // Topics are written "file.chm::/page.htm" and open with the ending .html. The
            // publication comes from the server's list for this file, from the help file name for
            // core.cds.chm and sm.chm, and from the file prefix for plc.chm.
            client.ShowTopic(new[] { "elrevia.chm::/_fenvavel_cmd_content.htm" }, null, new CultureInfo("en"));
            client.ShowTopic(new[] { "core.cds.chm::/c_about.htm" }, null, new CultureInfo("en"));
            // Of two candidate topics only the first is opened, here under the SoftMotion Light
            // publication.
            client.ShowTopic(new[] { "sm.chm::/_sm_light_axis.htm", "sm.chm::/_sm_axis.htm" }, null, new CultureInfo("de"));
            // The culture zh-CN appears as zh-CHS in the server path.
            client.ShowTopic(new[] { "sm.chm::/_sm_axis.htm" }, null, new CultureInfo("zh-CN"));
            client.ShowTopic(new[] { "plc.chm::/page.html" }, null, new CultureInfo("nl"));
            Assert.Equal(new[]
            {
                Server.Url + "en/My Publication/_fenvavel_cmd_content.html",
                Server.Url + "en/ELREVIA Development System/c_about.html",
                Server.Url + "de/ELREVIA SoftMotion Light/_sm_light_axis.html",
                Server.Url + "zh-CHS/ELREVIA SoftMotion/_sm_axis.html",
                Server.Url + "en/plc/page.html",
            }, Opened);
            // A topic without "::" is refused with ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => client.ShowTopic(new[] { "no-separator.htm" }, null, null));
        }

        [Fact]
        public void ShowRequestsWithinOneSecondOfTheLastAreDropped()
        {
            Service.ShowTopic("elrevia.chm::/_fenvavel_cmd_content.htm");
            // Made right after ShowTopic, so this request is dropped and Opened holds a single
            // URL.
            Service.ShowIndexResult("FB_Init");
            Assert.Equal(new[] { OfflineUrl + "/en/_fenvavel_cmd_content.html" }, Opened);

            // 1.1 seconds ago is just past the one-second guard, so this search goes through;
            // offline search opens the index page with a search query.
            SetStatic(typeof(OnlineHelpService), "_dtLatestShow", DateTime.Now.AddSeconds(-1.1));
            Service.ShowIndexResult("FB_Init");
            Assert.Equal(OfflineUrl + "/en/index.html?search=FB_Init", Opened.Last());
        }

        [Fact]
        public void DisableWebHelpHidesTheOptionPageAndForcesOfflineHelp()
        {
            OptionsHelper.OnlineHelpFirstTryWeb = true;
            ((OEMCustomization)Engine.Instance.OEMCustomization).Values["OnlineHelp/DisableWebHelp"] = true;
            // The option page is hidden as well, so the user cannot turn web help back on.
            Assert.False(new OptionEditor().IsVisible());
            HelpContents.ExecuteBatch(new string[0]);
            Assert.Equal(OfflineUrl + "/en/index.html", Opened.Single());
        }
    }
}
