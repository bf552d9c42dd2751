/*
 * Resolves help locations and chooses how help is delivered. Folder and file paths are built from
 * the install root, the preferred UI culture and OEM customization values, and each one is cached
 * in a static field until InvalidateCachedFolders clears it. GetHelpClient picks a web client or
 * an offline client, with a single reachability probe of the help server whose outcome is kept for
 * the process's lifetime. StartHelpInChmViewer launches OnlineHelp2.exe with a command line
 * assembled from those cached paths. Callers must be able to reach APEnvironment.Engine, because
 * OEM values and command-line options are read from it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using System.Net;
using System.Threading;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.OnlineHelp;

namespace PELTELOR.ElreVia.OnlineHelp;

internal abstract class Common
{
    internal static void StartHelpInChmViewer()
    {
        // GetProcessById throws when the stored id no longer names a running process, which resets
        // the id to -1. The launch below runs whether or not the old process is alive.
        if (s_nRemoteOnlineHelpProcessId != -1)
        {
            try
            {
                Process.GetProcessById(s_nRemoteOnlineHelpProcessId);
            }
            catch
            {
                s_nRemoteOnlineHelpProcessId = -1;
            }
        }
        try
        {
            string fileName = Path.Combine(PELTELOR.ElreVia.Core.Components.ComponentManager.Singleton.CommonFolder, "OnlineHelp2.exe");
            string stLogFile = APEnvironment.Engine.CommandLineManager.GetOption("onlinehelplogfile");
            LStringBuilder lStringBuilder = new LStringBuilder();
            // The argument string comes out like ` --pid=1234 --rootchm="...\Online Help\de\X.chm"
            // --culture="de" --extensionfolder="..."`. The fallback and log file switches are
            // appended only when their values are non-empty.
            lStringBuilder.AppendFormat(" --pid={0}", Process.GetCurrentProcess().Id);
            System.Globalization.CultureInfo cultureInfo;
            // The culture returned here is the one whose folder was actually found, which may be a
            // parent or the "en" default rather than the UI culture.
            lStringBuilder.AppendFormat(" --rootchm=\"{0}\"", GetOnlineHelpRootChm(out cultureInfo));
            if (!string.IsNullOrEmpty(OnlineHelpFallbackRootChm))
            {
                lStringBuilder.AppendFormat(" --fallbackrootchm=\"{0}\"", OnlineHelpFallbackRootChm);
            }
            lStringBuilder.AppendFormat(" --culture=\"{0}\"", cultureInfo);
            lStringBuilder.AppendFormat(" --extensionfolder=\"{0}\"", OnlineHelpExtensionFolder);
            if (!string.IsNullOrEmpty(stLogFile))
            {
                lStringBuilder.AppendFormat(" --logfile=\"{0}\"", stLogFile);
            }
            s_nRemoteOnlineHelpProcessId = Process.Start(fileName, lStringBuilder.ToString()).Id;
        }
        catch (Exception ex)
        {
            string message = string.Format(Properties.Resources.CannotStartOnlineHelp, ex.Message);
            APEnvironment.MessageService.Error(message, "CannotStartOnlineHelp", ex.Message);
        }
    }

    /// <summary>
    /// An OEM DisableWebHelp value of true forces offline help. Otherwise web help is tried only
    /// when the user option asks for it, and the server is probed only on the first call. When the
    /// probe found no server, or the web client turns down the request, the offline client is used.
    /// That result can be null when offline help isn't available either.
    /// </summary>
    internal static IHelpClient GetHelpClient(string[] urls, object context, System.Globalization.CultureInfo activeCulture)
    {
        if (APEnvironment.Engine.OEMCustomization.HasValue("OnlineHelp", "DisableWebHelp") && (APEnvironment.Engine.OEMCustomization.GetBoolValue("OnlineHelp", "DisableWebHelp") == true))
        {
            return GetOfflineHelpClient();
        }
        if (OptionsHelper.OnlineHelpFirstTryWeb)
        {
            if (!s_bIsInitialized)
            {
                s_webHelpClient = CreateWebHelpClient();
            }
            if (s_webHelpClient != null)
            {
                return GetWebHelpClient(urls, context, activeCulture) ?? GetOfflineHelpClient();
            }
            if (s_webHelpClient != null)
            {
                return s_webHelpClient;
            }
        }
        return GetOfflineHelpClient();
    }
    private static WebHelpClient CreateWebHelpClient()
    {
        // The flag is set before probing, so a failed probe is not repeated. s_webHelpClient then
        // stays null until the process restarts.
        s_bIsInitialized = true;

        bool bReachable = false;
        HttpWebResponse? httpWebResponse = null;
        try
        {
            if (WebRequest.Create(OptionsHelper.OnlineHelpServer) is HttpWebRequest httpWebRequest)
            {
                httpWebRequest.Method = "HEAD";
                // OnlineTimeoutSeconds is converted to milliseconds, the unit
                // HttpWebRequest.Timeout expects.
                httpWebRequest.Timeout = WebHelpClient.OnlineTimeoutSeconds * 1000;
                httpWebResponse = httpWebRequest.GetResponse() as HttpWebResponse;
                httpWebResponse.Close();
            }
        }
        catch (WebException ex)
        {
            // A ProtocolError means the server answered with an HTTP error status, so it counts as
            // reachable. Timeouts, DNS failures and other transport errors count as unreachable.
            if (ex.Status != WebExceptionStatus.ProtocolError)
            {
                return null;
            }
            bReachable = true;
        }
        catch (Exception ex)
        {
            Debug.WriteLine($"CreateWebHelpClient caught the following Exception: {ex}");
            return null;
        }
        if (httpWebResponse != null)
        {
            // Success, redirect, 401 and 404 responses all show that a server answered. Any other
            // status leaves bReachable false and yields null.
            switch (httpWebResponse.StatusCode)
            {
                case HttpStatusCode.OK:
                case HttpStatusCode.MultipleChoices:
                case HttpStatusCode.MovedPermanently:
                case HttpStatusCode.Found:
                case HttpStatusCode.NotModified:
                case HttpStatusCode.TemporaryRedirect:
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.NotFound:
                    bReachable = true;
                    break;
            }
        }
        if (bReachable)
        {
            return new WebHelpClient();
        }
        return null;
    }

    private static WebHelpClient GetWebHelpClient(string[] urls, object context, System.Globalization.CultureInfo activeCulture)
    {
        // When a topic is being looked up, the client is returned if it has the topic or if the
        // service is up at all. Without urls and context, only overall availability decides.
        if (urls != null && context != null)
        {
            if (s_webHelpClient.IsTopicAvailable(urls, activeCulture))
            {
                return s_webHelpClient;
            }
            if (!s_webHelpClient.IsAvailable)
            {
                return null;
            }
            return s_webHelpClient;
        }
        if (s_webHelpClient.IsAvailable)
        {
            return s_webHelpClient;
        }
        return null;
    }

    /// <summary>
    /// Builds a fresh OfflineHelpClient on each call and returns null when it reports itself
    /// unavailable, so callers must handle null.
    /// </summary>
    internal static IHelpClient GetOfflineHelpClient()
    {
        IHelpClient helpClient = new OfflineHelpClient();
        if (!helpClient.IsAvailable)
        {
            return null;
        }
        return helpClient;
    }

    internal static void CannotNavigateOnlineHelp(string stReason)
    {
        string message = string.Format(Properties.Resources.CannotNavigateOnlineHelp, stReason);
        APEnvironment.MessageService.Error(message, "CannotNavigateOnlineHelp", stReason);
    }

    /// <summary>
    /// Walks from the option culture, or else the UI culture, through its parents until the
    /// invariant culture. For example, de-AT checks "Online Help\de-AT" and then "Online Help\de".
    /// When no folder exists, "en" is assumed without checking that it exists. The folder and
    /// culture are cached together, and a null in either triggers recomputation.
    /// </summary>
    internal static string GetOnlineHelpFolder(out System.Globalization.CultureInfo onlineHelpCultureInfo)
    {
        if (s_stOnlineHelpFolder == null || s_onlineHelpCultureInfo == null)
        {
            string path = Path.Combine(ComponentManager.Singleton.RootFolder, "Online Help");

            for (System.Globalization.CultureInfo cultureInfo = OptionsHelper.OnlineHelpCulture ?? Thread.CurrentThread.CurrentUICulture; !object.Equals(cultureInfo, System.Globalization.CultureInfo.InvariantCulture); cultureInfo = cultureInfo.Parent)
            {
                string stCultureFolder = Path.Combine(path, cultureInfo.Name);
                if (Directory.Exists(stCultureFolder))
                {
                    s_stOnlineHelpFolder = stCultureFolder;
                    s_onlineHelpCultureInfo = cultureInfo;
                    break;
                }
            }
            if (s_stOnlineHelpFolder == null)
            {
                s_stOnlineHelpFolder = Path.Combine(path, "en");
                s_onlineHelpCultureInfo = new System.Globalization.CultureInfo("en");
            }
        }
        onlineHelpCultureInfo = s_onlineHelpCultureInfo;
        return s_stOnlineHelpFolder;
    }

    internal static string OnlineHelpUrlPrefix
    {
        get
        {
            // Built from the cached folder, for example `ms-its:C:\App\Online Help\de\`.
            // GetOnlineHelpFolder is called first only to make sure s_stOnlineHelpFolder is set.
            if (s_stOnlineHelpUrlPrefix == null)
            {
                GetOnlineHelpFolder(out var _);
                s_stOnlineHelpUrlPrefix = $"ms-its:{s_stOnlineHelpFolder}\\";
            }
            return s_stOnlineHelpUrlPrefix;
        }
    }
    internal static string GetOnlineHelpRootChm(out System.Globalization.CultureInfo onlineHelpCultureInfo)
    {
        if (s_stOnlineHelpRootChm == null || s_onlineHelpCultureInfo == null)
        {
            string stChmName;
            // The OEM ChmName wins. Otherwise the product path component takes a .chm extension,
            // so "Foo" becomes "Foo.chm".
            if (APEnvironment.Engine.OEMCustomization.HasValue("OnlineHelp", "ChmName"))
            {
                stChmName = APEnvironment.Engine.OEMCustomization.GetStringValue("OnlineHelp", "ChmName");
            }
            else
            {
                stChmName = Path.ChangeExtension(APEnvironment.Engine.OEMCustomization.ProductPathComponent, ".chm");
            }
            // Passing the field as the out argument refreshes the cached culture together with the
            // folder.
            GetOnlineHelpFolder(out s_onlineHelpCultureInfo);
            s_stOnlineHelpRootChm = Path.Combine(s_stOnlineHelpFolder, stChmName);
        }
        onlineHelpCultureInfo = s_onlineHelpCultureInfo;
        return s_stOnlineHelpRootChm;
    }

    internal static string OnlineHelpFallbackRootChm
    {
        get
        {
            if (s_stOnlineHelpFallbackRootChm == null)
            {
                string stFallbackChmName = null;
                if (APEnvironment.Engine.OEMCustomization.HasValue("OnlineHelp", "FallbackChmName"))
                {
                    stFallbackChmName = APEnvironment.Engine.OEMCustomization.GetStringValue("OnlineHelp", "FallbackChmName");
                }
                // When no fallback is configured, an empty string is cached so that OEM
                // customization is not queried again. Callers treat empty as "no fallback".
                if (stFallbackChmName != null)
                {
                    GetOnlineHelpFolder(out var _);
                    s_stOnlineHelpFallbackRootChm = Path.Combine(s_stOnlineHelpFolder, stFallbackChmName);
                }
                else
                {
                    s_stOnlineHelpFallbackRootChm = string.Empty;
                }
            }
            return s_stOnlineHelpFallbackRootChm;
        }
    }

    internal static string OnlineHelpExtensionFolder
    {
        get
        {
            if (s_stOnlineHelpExtensionFolder == null)
            {
                // Produces RootFolder\Online Help\Extensions\<active profile name>. This is the
                // folder AdditionalHelpCommand searches for .merge files.
                s_stOnlineHelpExtensionFolder = Path.Combine(Path.Combine(Path.Combine(ComponentManager.Singleton.RootFolder, "Online Help"), "Extensions"), APEnvironment.ProfileName);
            }
            return s_stOnlineHelpExtensionFolder;
        }
    }

    internal static IOnlineHelpService CreateOnlineHelpService()
    {
        if (APEnvironment.Engine.OEMCustomization.HasValue("Frame", "OnlineHelpService"))
        {
            // The OEM value is cast to Guid directly, so it must be stored as a Guid and not as a
            // string.
            return APEnvironment.CreateOnlineHelpService((Guid)(APEnvironment.Engine.OEMCustomization.GetValue("Frame", "OnlineHelpService")));
        }
        return new OnlineHelpService();
    }

    /// <summary>
    /// The culture field is not cleared here. Clearing s_stOnlineHelpFolder is still enough,
    /// because GetOnlineHelpFolder recomputes both values whenever either one is null.
    /// </summary>
    internal static void InvalidateCachedFolders()
    {
        s_stOnlineHelpFolder = null;
        s_stOnlineHelpUrlPrefix = null;
        s_stOnlineHelpRootChm = null;
        s_stOnlineHelpFallbackRootChm = null;
        s_stOnlineHelpExtensionFolder = null;
    }

    internal static readonly Guid GUID_HELPCOMMANDCATEGORY = new Guid("{AB91AD5B-A221-457b-B0A7-04DEC62342CB}");
    /// <summary>
    /// True once the web server probe has run, whatever its outcome.
    /// </summary>
    private static bool s_bIsInitialized;
    /// <summary>
    /// -1 means no viewer process is known to be running.
    /// </summary>
    private static int s_nRemoteOnlineHelpProcessId = -1;
    private static WebHelpClient? s_webHelpClient;
    private static System.Globalization.CultureInfo? s_onlineHelpCultureInfo;
    private static string? s_stOnlineHelpFolder;
    private static string? s_stOnlineHelpUrlPrefix;
    private static string? s_stOnlineHelpRootChm;
    private static string? s_stOnlineHelpFallbackRootChm;
    private static string? s_stOnlineHelpExtensionFolder;
}
