/*
 * Builds, once per test run, a temporary installation root that holds a settings file, offline
 * help pages, help culture folders and a running LocalHelpServer. The server's URL is written into
 * this process's in-memory appSettings as WebHelpServerUrl. Each test instance then points the
 * component manager at that root, resets the help components' private static caches through
 * reflection, and hooks ShellExecute so that opened URLs land in Opened rather than in a browser.
 * LocalHelpServer uses one accept thread per listener and one thread per connection, and each
 * connection answers requests in a loop until the client closes.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.OnlineHelp;
using PELTELOR.ElreVia.Utilities;
using Xunit;

namespace ElreVia.Tests.Part023
{
    /// <summary>One installation for all online help tests: a root with the repository-locations
    /// settings file, an offline help folder (en) and help culture folders (en, de), and a local
    /// help server on 127.0.0.1 that WebHelpServerUrl points at. Each test starts with the help
    /// caches cleared, web help off, no culture chosen, and records the URLs that would open.</summary>
    [Collection("Projects")]
    public abstract class OnlineHelpTestBase : IDisposable
    {
        protected static readonly string Root = Path.Combine(Path.GetTempPath(), "ElreVia.Tests.Part023." + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Spaces in the path become %20, matching the escaped file URLs that the help code opens,
        /// so "Offline Help" appears as "Offline%20Help".
        /// </summary>
        protected static readonly string OfflineUrl = "file://" + Path.Combine(Root, "Docs", "Offline Help").Replace(" ", "%20");
        /// <summary>
        /// Field initializers run before the static constructor body, so the server already holds
        /// its port when its URL is stored as an app setting.
        /// </summary>
        protected static readonly LocalHelpServer Server = new LocalHelpServer();
        protected readonly List<string> Opened = new List<string>();

        static OnlineHelpTestBase()
        {
            Directory.CreateDirectory(Path.Combine(Root, "Settings"));
            // RepositoryRoot is given relative to the settings, as "../Docs"; the offline help
            // folder lies under Root/Docs.
            File.WriteAllText(Path.Combine(Root, "Settings", "RepositoryLocations.ini"), "[Configuration]\nRepositoryRoot=../Docs\n");
            string en = Path.Combine(Root, "Docs", "Offline Help", "en");
            Directory.CreateDirectory(en);
            File.WriteAllText(Path.Combine(en, "index.html"), "<html/>");
            // A topic page for offline context help; the server's file list maps the same file
            // name to the "My Publication" publication.
            File.WriteAllText(Path.Combine(en, "_fenvavel_cmd_content.html"), "<html/>");
            Directory.CreateDirectory(Path.Combine(Root, "Online Help", "en"));
            Directory.CreateDirectory(Path.Combine(Root, "Online Help", "de"));
            SetAppSetting("WebHelpServerUrl", Server.Url);
        }

        protected OnlineHelpTestBase()
        {
            ComponentManager.Singleton.RootFolder = Root;
            ComponentManager.Singleton.EffectiveCulture = new CultureInfo("en");
            ((OEMCustomization)Engine.Instance.OEMCustomization).Values.Remove("OnlineHelp/DisableWebHelp");
            // Clearing these private statics makes Common initialize again and forget the web
            // client and culture set by an earlier test. The field names must match the private
            // fields exactly, because GetField finds them only by name.
            SetStatic(typeof(Common), "s_bIsInitialized", false);
            SetStatic(typeof(Common), "s_webHelpClient", null);
            SetStatic(typeof(Common), "s_onlineHelpCultureInfo", null);
            Common.InvalidateCachedFolders();
            SetStatic(typeof(OfflineHelpClient), "s_stRepositoryLocation", string.Empty);
            // New dictionaries, so that server file lists fetched in one test are not reused in
            // the next.
            SetStatic(typeof(WebHelpClient), "_dictServerFiles", new Dictionary<string, string>());
            SetStatic(typeof(WebHelpClient), "_dictServerLibraries", new Dictionary<string, string>());
            // The previous test may have shown help less than a second ago, which would make this
            // test's first request be dropped.
            AllowNextShow();
            OptionsHelper.OnlineHelpFirstTryWeb = false;
            OptionsHelper.OnlineHelpCulture = null;
            // Serves the port again if an earlier test stopped the server; Start returns at once
            // when the server is already listening.
            Server.Start();
            // The browser command "true" exits without doing anything, so opening a URL launches
            // nothing, while UrlOpened still reports the URL.
            ShellExecute.BrowserCommand = "true";
            ShellExecute.UrlOpened += OnUrlOpened;
        }

        /// <summary>
        /// Only the hooks are undone; the root, the files and the server stay for the other tests
        /// in the run.
        /// </summary>
        public void Dispose()
        {
            ShellExecute.UrlOpened -= OnUrlOpened;
            ShellExecute.BrowserCommand = null;
        }

        private void OnUrlOpened(string url)
        {
            lock (Opened)
                Opened.Add(url);
        }

        /// <summary>Moves the service's last show back two seconds, past its one-second guard.</summary>
        protected static void AllowNextShow() => SetStatic(typeof(OnlineHelpService), "_dtLatestShow", DateTime.Now.AddSeconds(-2));

        /// <summary>
        /// Sets a private static field by name; passing null resets a reference-typed field.
        /// </summary>
        protected static void SetStatic(Type type, string field, object value)
            => type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);

        /// <summary>Sets an appSettings entry of this process in memory: Mono's client configuration
        /// keeps the settings read at start and ignores RefreshSection.</summary>
        private static void SetAppSetting(string key, string value)
        {
            // Reaches ConfigurationManager's private configuration system and its nonpublic
            // Configuration property, so the loaded appSettings can be changed in place.
            object system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            var configuration = (Configuration)system.GetType().GetProperty("Configuration", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(system);
            // Removing first makes the entry hold only the new value; the assert then checks that
            // the public AppSettings sees it.
            configuration.AppSettings.Settings.Remove(key);
            configuration.AppSettings.Settings.Add(key, value);
            Assert.Equal(value, ConfigurationManager.AppSettings[key]);
        }
    }

    /// <summary>A web help server on 127.0.0.1: answers HEAD and GET with 200 for "/" and its pages,
    /// 404 otherwise, and keeps connections open; Stop closes them and makes the port refuse
    /// connections, Start serves it again.</summary>
    public sealed class LocalHelpServer
    {
        /// <summary>
        /// Null while stopped; Start and Stop replace it, and each accept thread keeps the listener
        /// it was started with.
        /// </summary>
        private TcpListener _listener;
        /// <summary>
        /// Open connections, so that Stop can close them; guarded by locking the list, because
        /// answer threads remove themselves.
        /// </summary>
        private readonly List<TcpClient> _clients = new List<TcpClient>();

        public Dictionary<string, string> Pages { get; } = new Dictionary<string, string>
        {
            ["/en/listoffiles.json"] = "{\"language\":\"en\",\"mapping\":[{\"project\":\"My Publication\",\"files\":[\"_fenvavel_cmd_content.html\"]}]}",
            ["/en/listofchanges.json"] = "[{\"path\":\"libs/CmpIecTask/Current/index.html\",\"updated\":\"2024-01-01\"}]",
            ["/en/My Publication/_fenvavel_cmd_content.html"] = "<html/>",
        };

        public LocalHelpServer()
        {
            Start();
            // Port is still 0 at this first Start, so the system picks a free port; reading it
            // back here makes every later Start bind that same port, and Url never changes.
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
        }

        public int Port { get; }

        public string Url => "http://127.0.0.1:" + Port + "/";

        public void Start()
        {
            if (_listener != null)
                return;
            var listener = new TcpListener(IPAddress.Loopback, Port);
            // ReuseAddress lets a restart bind the port again right after Stop.
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            _listener = listener;
            // A background thread does not keep the test process alive after the tests end.
            new Thread(() => Serve(listener)) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            // Stopping the listener makes AcceptTcpClient throw in Serve, which ends that accept
            // thread.
            _listener?.Stop();
            _listener = null;
            lock (_clients)
            {
                foreach (TcpClient client in _clients)
                    client.Close();
                _clients.Clear();
            }
        }

        private void Serve(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                // Any failed accept, including the one caused by Stop, ends this loop.
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                lock (_clients)
                    _clients.Add(client);
                new Thread(() => Answer(client)) { IsBackground = true }.Start();
            }
        }

        private void Answer(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                string line;
                // One connection can carry several requests. Each pass reads a request line such
                // as "GET /en/listoffiles.json HTTP/1.1" and writes one response; ReadLine returns
                // null once the client closes.
                while ((line = reader.ReadLine()) != null)
                {
                    string[] request = line.Split(' ');
                    // Skips the header lines up to the blank line that ends them; headers are not
                    // used.
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    // Unescaping lets "/en/My%20Publication/..." match the dictionary key that
                    // contains a space; a request line with no target is treated as "/".
                    string path = request.Length > 1 ? Uri.UnescapeDataString(request[1]) : "/";
                    bool found = path == "/" || Pages.ContainsKey(path);
                    // "/" gets 200 with an empty body, and listed pages get 200 with their text;
                    // for example, "/en/index.html" is not in Pages and gets 404 with an empty
                    // body.
                    byte[] body = Encoding.UTF8.GetBytes(found && path != "/" ? Pages[path] : string.Empty);
                    string head = (found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Type: text/html\r\nContent-Length: " + body.Length + "\r\n\r\n";
                    byte[] headBytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    // A HEAD response carries the body's Content-Length but not the body itself.
                    if (request[0] != "HEAD")
                        stream.Write(body, 0, body.Length);
                }
            }
            catch (Exception)
            {
            }
            // Reached when the client closes or on any error; the client is taken out of the list
            // before it is closed.
            lock (_clients)
                _clients.Remove(client);
            client.Close();
        }
    }
}
