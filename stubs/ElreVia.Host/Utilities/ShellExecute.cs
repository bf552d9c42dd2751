// Stand-in for the Windows shell that opens a URL in the default browser: Mono hands a URL given
// to Process.Start to no browser, so the parts' URL starts are routed here. The browser command
// is the setting BrowserCommand (appSettings of the program's .config; the static property
// overrides it); by default "echo", which prints the URL.
using System;
using System.Configuration;
using System.Diagnostics;

namespace PELTELOR.ElreVia.Utilities
{
    public static class ShellExecute
    {
        /// <summary>Overrides the BrowserCommand setting when set (tests, the host program).</summary>
        public static string BrowserCommand { get; set; }

        /// <summary>Raised with each URL routed to the browser command.</summary>
        public static event Action<string> UrlOpened;

        /// <summary>The start of the browser command with the shell start's file (the URL) as its last argument.</summary>
        public static ProcessStartInfo Route(ProcessStartInfo shellStart)
        {
            string url = shellStart.FileName;
            string command = (BrowserCommand ?? ConfigurationManager.AppSettings["BrowserCommand"] ?? "echo").Trim();
            int space = command.IndexOf(' ');
            string program = space < 0 ? command : command.Substring(0, space);
            string arguments = (space < 0 ? string.Empty : command.Substring(space + 1) + " ") + "\"" + url + "\"";
            UrlOpened?.Invoke(url);
            return new ProcessStartInfo(program, arguments) { UseShellExecute = false };
        }
    }
}
