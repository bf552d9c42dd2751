/*
 * Opens online help for the desktop application in the system browser, or selects an object in an
 * open library's manager editor, by turning help ids, search strings and library references into
 * addresses on a web help server. Construction fills two static lookup tables from JSON listings
 * on that server: help file name to publication, and lower-case library folder to its real folder
 * name. ShowTopic builds a page path through CreateContentUrl and GetProductName. ShowSearch first
 * tries OpenLibraryHelp, which tries the browser and then the library manager, and otherwise falls
 * back to a search page. Every page it opens goes through OpenBrowser, which skips the same link
 * when it is repeated within two seconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net;
using Newtonsoft.Json;

using PELTELOR.ElreVia.OnlineHelp;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.LibManEditor;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.OnlineHelp
{
    /// <summary>
    /// Help client backed by a web server. The two lookup tables are static and shared by all
    /// instances, while the last-opened link and its time belong to each instance.
    /// </summary>
    [SuppressMessage("Major Code Smell", "S1200:Classes should not be coupled to too many other classes (Single Responsibility Principle)", Justification = "Cannot be changed anymore for compatibility reasons")]
    public class WebHelpClient : IHelpClient
    {
        /// <summary>
        /// Root of every link built here, read once from the options at construction; relative
        /// paths are resolved against it.
        /// </summary>
        private readonly Uri _uriBase;
        /// <summary>
        /// Placeholder value in the server's file listing; it is skipped both as a project name and
        /// as a file name.
        /// </summary>
        private const string NOT_AN_ELEMENT = "__dummy__";
        /// <summary>
        /// Downloaded from "&lt;base&gt;/&lt;language&gt;/" in the language of the help culture,
        /// and parsed into _dictServerFiles.
        /// </summary>
        private const string _stListOfFilesJson = "listoffiles.json";
        /// <summary>
        /// Always downloaded from the "en" folder and parsed into _dictServerLibraries.
        /// </summary>
        private const string _stListOfChangesJson = "listofchanges.json";
        /// <summary>
        /// Together with _lastTime, this lets OpenBrowser skip a repeated link.
        /// </summary>
        private Uri _lastUrl;
        private DateTime _lastTime;
        /// <summary>
        /// Used by IsTopicAvailable in place of the base address when the base is localhost on port
        /// 4200.
        /// </summary>
        private readonly string _stLocalHostWithPort = "http://localhost:8000";
        /// <summary>
        /// Static so that every instance shares one lock, since the tables it guards are static
        /// too.
        /// </summary>
        private static readonly object _syncRoot = new object();

        /// <summary>
        /// Two seconds, the window in which OpenBrowser skips an identical link.
        /// </summary>
        private readonly TimeSpan BLOCK_TIME = new TimeSpan(0, 0, 2);
        /// <summary>
        /// Languages the server is expected to offer; the first entry, "en", is the fallback in
        /// DetermineLanguageCode.
        /// </summary>
        private readonly List<string> WEBHELP_LANGUAGE_CODES = new List<string>(new[] { "en", "de", "fr", "it", "es", "ru", "zh", "ja", });
        /// <summary>
        /// DetermineVersionFromContext passes a version on only when the context assembly has this
        /// major version.
        /// </summary>
        private const int ELREVIA_MAJOR_VERSION = 3;
        /// <summary>
        /// CreateContentUrl prefers an entry that contains this marker when it is given several
        /// help urls.
        /// </summary>
        private readonly string NEW_SCHOOL_LINK = "::/_";

        /// <summary>
        /// Ten seconds; callers multiply by 1000 because the request timeouts are set in
        /// milliseconds.
        /// </summary>
        public static int OnlineTimeoutSeconds
        {
            get { return 10; }
        }

        /// <summary>
        /// Each construction may block on two downloads, each limited by TimedWebClient's timeout.
        /// A failed download leaves an empty table, so the next instance tries again.
        /// </summary>
        public WebHelpClient()
        {
            lock (_syncRoot)  //avoid concurency issues
            {
                // The Uri constructor throws for a malformed option value, and that exception
                // leaves the constructor.
                _uriBase = new Uri(PELTELOR.ElreVia.OnlineHelp.OptionsHelper.OnlineHelpServer);
                // if this is zero or one, then mapping might have gotten dumped, so always ask server:
                if (_dictServerFiles.Count <= 1)
                {
                    // The field is replaced with a new dictionary rather than filled in place.
                    _dictServerFiles = GetFileProjectMappingTableFromServer();
                }
                if (_dictServerLibraries.Count <= 1)
                {
                    _dictServerLibraries = GetLibraryPathsTableFromServer();
                }
            }
        }

        /// <summary>
        /// Counts the server as reachable when it answers a HEAD request to the base address at
        /// all, even with 401 or 404. No answer, a timeout, or a status not listed below, such as
        /// 403 or 500, gives false.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                var bIsAvailable = false;
                // code from http://social.msdn.microsoft.com/Forums/vstudio/en-US/74205090-f0c1-437d-89f4-48cc1bc8e15b/httpwebrequest-check-url-exist-without-get-contents?forum=csharpgeneral
                HttpWebResponse HttpWResp = null;
                try
                {
                    // A HEAD request asks only for the status line and headers, so no page body is
                    // transferred.
                    var HttpWRequest = WebRequest.Create(_uriBase) as HttpWebRequest;
                    // there is no need to get the actual content, so let's use HEAD method
                    HttpWRequest.Method = "HEAD";
                    // it is a good idea to set reasonable timeout
                    HttpWRequest.Timeout = (WebHelpClient.OnlineTimeoutSeconds * 1000);
                    // HttpWebRequest throws a WebException with status ProtocolError for 4xx and
                    // 5xx answers, so those codes arrive through the catch below.
                    HttpWResp = HttpWRequest.GetResponse() as HttpWebResponse;
                    HttpWResp.Close();
                }
                catch (WebException ex)
                {
                    // Timeouts, name resolution failures and refused connections mean no server
                    // answered.
                    if (ex.Status != WebExceptionStatus.ProtocolError)
                    {
                        return false;
                    }
                    //else: this request and response has gotten us http errors 
                    var errResp = ex.Response as HttpWebResponse;
                    if (errResp != null)
                    {
                        // The error response still carries the status code, so it is evaluated
                        // below like a normal response.
                        HttpWResp = errResp;
                        // see for statuscodes: https://msdn.microsoft.com/en-us/library/system.net.httpstatuscode(v=vs.110).aspx
                    }
                }
                catch (Exception ex)
                {
                    // Any other failure, such as a null cast result when the base address is not
                    // HTTP, is logged and reported as unavailable.
                    Debug.WriteLine(string.Format("IsAccessible caught the following Exception: {0}", ex));
                    return false;
                }
                // Stays null only when a protocol error came without a response object, which
                // gives false.
                if (HttpWResp != null)
                {
                    // we got some response back:
                    switch (HttpWResp.StatusCode)
                    {
                        case HttpStatusCode.OK: // 200
                        case HttpStatusCode.MultipleChoices: // 300
                        case HttpStatusCode.MovedPermanently: // 301 OBSOLETED
                        case HttpStatusCode.Found: // 302 
                        case HttpStatusCode.NotModified: // 304 
                        case HttpStatusCode.TemporaryRedirect: // 307
                        case HttpStatusCode.Unauthorized: // 401  
                        case HttpStatusCode.NotFound: // 404 
                            bIsAvailable = true;
                            break;
                    }
                    if (HttpWResp.StatusCode == (HttpStatusCode)308)
                    { // 308 , not supported in .net : https://msdn.microsoft.com/en-us/library/system.net.httpstatuscode(v=vs.110).aspx
                        bIsAvailable = true;
                    }
                }
                if (bIsAvailable)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException from CreateContentUrl when the chosen url lacks
        /// "::/". Null urls give an empty path, so the base address itself is opened.
        /// </summary>
        public bool ShowTopic(string[] urls, object context, CultureInfo culture)
        {
            var stLanguageCode = DetermineLanguageCode(culture);
            var uriLink = BuildContentUri(_uriBase, urls, stLanguageCode);
            return OpenBrowser(uriLink);
        }

        /// <summary>
        /// Opens the portal address returned by the options helper for the language when it reports
        /// the portal available, and the base address otherwise.
        /// </summary>
        public bool ShowMainTopic(CultureInfo culture)
        {
            bool bOpenedSomething;
            Uri uriDownload;
            if (PELTELOR.ElreVia.OnlineHelp.OptionsHelper.IsOnlineHelpPortalAvailable(DetermineLanguageCode(culture), out uriDownload))
            {
                bOpenedSomething = OpenBrowser(uriDownload);
            }
            else
            {
                bOpenedSomething = OpenBrowser(_uriBase);
            }

            return bOpenedSomething;
        }

        /// <summary>
        /// Shows search results for the given search key word.
        /// </summary>
        /// <param name="search">A search string which contains a keyword optionally followed by further part,
        /// that applies a filter to the search. The search string can be created using
        /// <see cref="AssociatedOnlineHelpAttribute.SearchKeyName"/></param>
        /// <param name="context">Context is examined to identify the version. This property is optional and can be <b>null</b>.</param>
        /// <param name="culture">CultureInfo is examined to identify the language. This property is optional.</param>
        public bool ShowSearch(string search, object context, CultureInfo culture)
        {
            var stKeyword = search;
            // True here means a version is passed on only when the context's assembly has major
            // version 3.
            var stVersion = DetermineVersionFromContext(context, true);
            var stLanguageCode = DetermineLanguageCode(culture);
            Uri uriLink;

            // Keyword can be of form <Keyword>[&<SearchKeyName1>=Library=<Libname>(<LibraryVersion>(<Libraryfilename>)[&<SearchKeyName2>=<ObjectId>]]
            // e.g. Debug%20LED&Library=CmpIecTask(3.5.9.0)&Object={23123KA-..12}
            // format defined in Engine.SearchKeyName
            if (!string.IsNullOrEmpty(stKeyword) && stKeyword.Contains("&Library=") && stKeyword.Contains("&Object="))
            {
                string stLibName = string.Empty, stLibLocation = string.Empty;
                Guid gObject = Guid.Empty;
                var stSearchData = stKeyword.Split('&');
                stKeyword = stSearchData[0].Trim();
                SplitSearchKeyword(stSearchData, ref stVersion, ref stLibName, ref stLibLocation, ref gObject);
                if (gObject != Guid.Empty)
                {
                    // When the library help cannot be shown, the code falls through to the plain
                    // search with the keyword part alone.
                    if (OpenLibraryHelp(_uriBase, stLibName, stLibLocation, stKeyword, stVersion, stLanguageCode, gObject))
                    {
                        return true;
                    }
                }
            }

            // Any remaining '&' parts, such as a library part without an object, are cut off, so
            // only the keyword is searched.
            if (!string.IsNullOrEmpty(stKeyword) && stKeyword.Contains("&"))
            {
                stKeyword = stKeyword.Split('&')[0];
            }

            // A null search string becomes an empty query, so the search page opens with "q=" and
            // nothing after it.
            if (stKeyword == null)
            {
                stKeyword = string.Empty;
            }
            uriLink = BuildIndexUrl(_uriBase, stKeyword, stVersion, stLanguageCode);
            return OpenBrowser(uriLink);
        }

        /// <summary>
        /// Reads library and object data from the parts of a split search string. Part 1 must start
        /// with "Library=" and part 2 with "Object=", or that piece is ignored.
        /// </summary>
        private void SplitSearchKeyword(string[] stSearchData, ref string stVersion, ref string stLibName, ref string stLibLocation, ref Guid gObject)
        {
            if (stSearchData[1].StartsWith("Library="))
            {
                var libArr = stSearchData[1].Substring(8).Split(new[] { ',', '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
                // With fewer than three pieces, nothing is set. The library name then stays empty,
                // and OpenLibraryHelp returns false at once.
                if (libArr.Length >= 3)
                {
                    stLibName = libArr[0].Trim();
                    // Replaces the name with the server's spelling of the library folder when the
                    // table knows it.
                    if (_dictServerLibraries.ContainsKey(stLibName))
                    {
                        stLibName = _dictServerLibraries[stLibName];
                    }

                    // The library version replaces the version found from the context, so the
                    // search fallback uses it as well.
                    stVersion = libArr[1].Trim();
                    stLibLocation = libArr[2].Trim();
                }
            }
            if (stSearchData[2].StartsWith("Object="))
            {
                try
                {
                    // Skips the 7 characters of "Object=". An unparsable GUID is swallowed, and
                    // gObject keeps its previous value, which is Guid.Empty when called from
                    // ShowSearch.
                    gObject = new Guid(stSearchData[2].Substring(7));
                }
                catch { }
            }
            else
            {
                gObject = Guid.Empty;
            }
        }

        /// <summary>
        /// Downloads "&lt;base&gt;/&lt;language&gt;/listoffiles.json" and flattens its
        /// project-to-files lists into a file-to-project table. Any failure returns whatever was
        /// collected, often an empty table.
        /// </summary>
        private Dictionary<string, string> GetFileProjectMappingTableFromServer()
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            WebClient wcli = null;
            try
            {
                wcli = new TimedWebClient();
                // Uses the configured help culture, not a per-call culture, because the table is
                // built once for all instances.
                var stLanguageCode = DetermineLanguageCode(PELTELOR.ElreVia.OnlineHelp.OptionsHelper.OnlineHelpCulture);
                // build uri for downloading:
                var str = _uriBase.AbsoluteUri;
                // Without the trailing slash, the language folder would be glued onto the last
                // path segment of the base.
                if (!str.EndsWith(@"/"))
                {
                    str += "/";
                }
                str += stLanguageCode + @"/" + _stListOfFilesJson;
                var data = wcli?.DownloadString(str);
                if (!string.IsNullOrEmpty(data))
                {
                    // The expected JSON is an object with a "language" string and a "mapping"
                    // array of {project, files} entries.
                    var listOfPublications = JsonConvert.DeserializeObject<ImportProjectFileListData>(data);
                    if (listOfPublications != null && listOfPublications.mapping != null && listOfPublications.mapping.Count > 0)
                    {
                        foreach (var mapp in listOfPublications.mapping)
                        {
                            GetFileProjectFromMapping(dict, mapp);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                wcli?.Dispose();
            }

            return dict;
        }

        /// <summary>
        /// Adds each file of one project entry to the table. The first project seen for a file
        /// keeps it, unless a later entry is the default publication. Example: "a.html" under P1
        /// and then under the default publication ends mapped to the default; listed under the
        /// default and then P2, it stays with the default.
        /// </summary>
        private static void GetFileProjectFromMapping(Dictionary<string, string> dict, ImportProjectFileMapping mapp)
        {
            // Entries with no project or with the placeholder name are skipped entirely.
            if (!string.IsNullOrEmpty(mapp.Project) && mapp.Project != NOT_AN_ELEMENT)
            {
                foreach (var stUrl in mapp.Files)
                {
                    if (!string.IsNullOrEmpty(stUrl) && stUrl != NOT_AN_ELEMENT)
                    {
                        if (!dict.ContainsKey(stUrl))
                        {
                            dict.Add(stUrl, mapp.Project);
                        }
                        else
                        {
                            //finding duplicates should not happen, but it does sometimes in online help files. In such cases...:
                            // -- prefer mapping these to the devault help files
                            if (mapp.Project == PELTELOR.ElreVia.OnlineHelp.OptionsHelper.OnlineHelpDefaultPublication)
                            {
                                Debug.WriteLine("WebHelpClient: Updating mapping of '" + stUrl + "' from '" + dict[stUrl] + "' to '" + mapp.Project + "'.");
                                dict[stUrl] = mapp.Project;
                            }
                            else
                            {
                                Debug.WriteLine("WebHelpClient: Cannot add '" + stUrl + "' from '" + mapp.Project + "' to list as list already contains '" + stUrl + "' from '" + dict[stUrl] + "'.");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a table from "libs/&lt;Name&gt;/Current/index.html" entries in
        /// listofchanges.json, keyed by the lower-case folder name. Example:
        /// "libs/CmpFoo/Current/index.html" adds "cmpfoo" → "CmpFoo". An exception part way through
        /// keeps the entries already added, because the dictionary is returned after the catch.
        /// </summary>
        private Dictionary<string, string> GetLibraryPathsTableFromServer()
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            WebClient wcli = null;
            try
            {
                wcli = new TimedWebClient();
                var stLanguageCode = "en"; // must be fixed to english
                // build uri for downloading:
                var str = _uriBase.AbsoluteUri;
                if (!str.EndsWith(@"/"))
                {
                    str += "/";
                }
                str += stLanguageCode + @"/" + _stListOfChangesJson;

                var data = wcli?.DownloadString(str);
                if (string.IsNullOrEmpty(data))
                {
                    return dict;
                }

                var listOfPaths = JsonConvert.DeserializeObject<List<ImportPathUpdated>>(data);
                if (listOfPaths == null || listOfPaths.Count <= 0)
                {
                    return dict;
                }

                foreach (var entry in listOfPaths)
                {
                    // Only the current-version index page of each library counts; other paths in
                    // the change list are ignored.
                    if (entry.Path.StartsWith("libs/") && entry.Path.Contains("/Current/index.html"))
                    {
                        // Skips the 5 characters of "libs/" and keeps the first path segment.
                        var stPath = entry.Path.Substring(5).Split(new[] { '/' })[0];
                        if (!dict.ContainsKey(stPath.ToLower()))
                        {
                            dict.Add(stPath.ToLower(), stPath);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                wcli?.Dispose();
            }

            return dict;
        }

        /// <summary>
        /// Checks with a HEAD request whether the content page for these help urls exists in the
        /// given language. Only status 200 counts, and request failures give false. An exception
        /// from CreateContentUrl is not caught here, because the link is built outside the try.
        /// </summary>
        internal bool IsTopicAvailable(string[] urls, CultureInfo cultureInfo)
        {
            var bIsAvailable = false;

            var stLanguageCode = DetermineLanguageCode(cultureInfo);

            Uri uriLink;
            // On this exact host and port, the check is sent to the fixed localhost address on
            // port 8000 instead of the base.
            if (_uriBase.Port == 4200 && _uriBase.Host == "localhost")
            {
                uriLink = BuildContentUri(new Uri(_stLocalHostWithPort),
                                            urls, stLanguageCode);
            }
            else
            {
                uriLink = BuildContentUri(_uriBase, urls, stLanguageCode);
            }

            var Req = WebRequest.Create(uriLink);
            Req.Method = "HEAD";
            try
            {
                using (var Resp = Req.GetResponse() as HttpWebResponse)
                {
                    // A redirect that is followed automatically ends here with the final page's
                    // status.
                    if (Resp.StatusCode == HttpStatusCode.OK)
                    {
                        bIsAvailable = true;
                    }
                }
            }
            catch { }
            return bIsAvailable;
        }
        /// <summary>
        /// Picks the two-letter language for server paths. The order is the given culture, then the
        /// configured help culture, then the application's effective culture. A language the server
        /// lacks falls back to "en", so "de-AT" gives "de" and "pt-BR" gives "en". A given but
        /// unsupported culture does not fall through to the configured one.
        /// </summary>
        private string DetermineLanguageCode(CultureInfo cultureInfo)
        {
            var stLanguageCode = WEBHELP_LANGUAGE_CODES[0];
            if (cultureInfo == null)
            {
                cultureInfo = PELTELOR.ElreVia.OnlineHelp.OptionsHelper.OnlineHelpCulture;
                if (cultureInfo == null)
                {
                    cultureInfo = ComponentManager.Singleton.EffectiveCulture;
                }
            }

            if (cultureInfo != null
                 && WEBHELP_LANGUAGE_CODES.Contains(cultureInfo.TwoLetterISOLanguageName))
            {
                stLanguageCode = cultureInfo.TwoLetterISOLanguageName;
            }

            return stLanguageCode;
        }

        /// <summary>
        /// When bUseElreviaVersionOnly is set, a version is returned only if the context's
        /// assembly has major version 3. Otherwise the result is null, and the search link gets no
        /// version anchor.
        /// </summary>
        private string DetermineVersionFromContext(object context, bool bUseElreviaVersionOnly)
        {
            string theVersion = null;
            if (context != null)
            {
                System.Version ver = context.GetType().Assembly.GetName().Version;
                if (bUseElreviaVersionOnly)
                {
                    if (ver.Major == ELREVIA_MAJOR_VERSION)
                    {
                        theVersion = ver.ToString();
                    }
                }
                else
                {
                    theVersion = ver.ToString();
                }
            }
            return theVersion;
        }

        /// <summary>
        /// Asks Online Help Server where to find a library help and then opens it
        /// or/and checks if available in intended location in the project and opens it in LibMan
        /// </summary>
        /// <param name="uriBase">Base address of the help server</param>
        /// <param name="stLibName">Name of the library (optional, only if stVersion is given as well)</param>
        /// <param name="stLibLocation">Project specific section of the HelpID within the OH-Server (optional, only if stVersion is given as well)</param>
        /// <param name="stKeyword">string that should be searched for in library-help</param>
        /// <param name="stLibVersion">Version of the Lib that should be examined (typically coming with from search request) (optional)</param>
        /// <param name="stLanguageCode">twoletter code of intended language</param>
        /// <param name="gObject">guid of the keyword, if existing</param>
        /// <returns>true if something has been shown/selected in the Library by this command, otherwise false</returns>
        private bool OpenLibraryHelp(Uri uriBase, string stLibName, string stLibLocation, string stKeyword, string stLibVersion, string stLanguageCode, Guid gObject)
        {
            // The two flags record the browser attempt and the library manager attempt separately;
            // the result is true if either succeeded.
            var bSomethingHasBeenOpened = false;
            var bSomethingHasBeenSelected = false;
            // check params:
            if (string.IsNullOrEmpty(stLibName) || string.IsNullOrEmpty(stLibVersion))
            {
                // Both values are needed to form the library's help path and its project id.
                return false;
            }
            if (string.IsNullOrEmpty(stLanguageCode))
            {
                stLanguageCode = "en";
            }

            // see if we can open it from project specific location:
            WebClient wcli = null;
            try
            {
                wcli = new TimedWebClient();
                if (wcli != null)
                {
                    // The client is disposed in the finally below, after the one or two downloads
                    // in TryDisplayInBrowser.
                    bSomethingHasBeenOpened = TryDisplayInBrowser(uriBase, stLibName, stLanguageCode, wcli);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("Exception occurred when trying to open LibraryOnlineHelp: '" + ex.Message + "'");
            }
            finally
            {
                wcli?.Dispose();
            }

            // if lib help not found in browser then jump to library in LibMan:
            if (!bSomethingHasBeenOpened
                && !string.IsNullOrEmpty(stLibName) && !string.IsNullOrEmpty(stLibVersion) && !string.IsNullOrEmpty(stLibLocation) && gObject != Guid.Empty)
            {
                // STEP2: library id given, check if we find a lib that might be right:
                try
                {
                    // Runs only when the browser showed nothing and location and object are known,
                    // since the library's project id needs the location.
                    bSomethingHasBeenSelected = TryDisplayInLibMan(stLibName, stLibLocation, stKeyword, stLibVersion, gObject);
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Exception occurred when trying to open library in LibMan: '" + ex.Message + "'");
                }
            }
            // Both flags are already computed, so the non-short-circuit operator changes nothing
            // here.
            return bSomethingHasBeenOpened | bSomethingHasBeenSelected;
        }

        /// <summary>
        /// Looks for the library's current index page in the requested language and then in "en",
        /// for example "&lt;base&gt;/de/libs/CmpFoo/Current/index.html" before
        /// "&lt;base&gt;/en/libs/CmpFoo/Current/index.html". Any non-empty body counts as found.
        /// True means the page was found and handed to OpenBrowser.
        /// </summary>
        private bool TryDisplayInBrowser(Uri uriBase, string stLibName, string stLanguageCode, WebClient wcli)
        {
            var bSomethingHasBeenOpened = false;
            // convert uriBase to http, so that we can compose my projectspecific download link;
            var str = _uriBase.AbsoluteUri;
            // The path is built from the _uriBase field as an absolute string, so combining it
            // with the uriBase parameter later yields that absolute address.
            if (!str.EndsWith(@"/"))
            {
                str += "/";
            }
            var stProjectSpecificDownload = string.Empty;
            var theData = string.Empty;
            try
            {
                // A missing page makes DownloadString throw, which is swallowed and leaves theData
                // empty.
                stProjectSpecificDownload = str + stLanguageCode + @"/libs/" + stLibName + @"/Current/index.html";
                theData = wcli.DownloadString(new Uri(stProjectSpecificDownload));
            }
            catch { }
            // english is always in lib help for non-english languages, so if not exists in first language -> download en:
            if (string.IsNullOrEmpty(theData) && stLanguageCode != "en")
            {
                try
                {
                    stProjectSpecificDownload = str + "en/libs/" + stLibName + @"/Current/index.html";
                    // This fallback runs only when the first language was not already "en".
                    theData = wcli.DownloadString(new Uri(uriBase, stProjectSpecificDownload));
                }
                catch { }
            }
            // if found, open it in browser:
            if (!string.IsNullOrEmpty(theData))
            { // if found, open it in browser:
                // The return value of OpenBrowser is not used, so a link skipped as a repeat still
                // counts as opened here.
                OpenBrowser(new Uri(uriBase, stProjectSpecificDownload));
                bSomethingHasBeenOpened = true;
            }

            return bSomethingHasBeenOpened;
        }

        private static bool TryDisplayInLibMan(string stLibName, string stLibLocation, string stKeyword, string stLibVersion, Guid gObject)
        {
            var bSomethingHasBeenSelected = false;
            // search by display name in all opened libs:
            var displayNameToSearch = stLibName.ToLower() + ", " + stLibVersion.ToLower() + " (" + stLibLocation.ToLower() + ")";
            // The primary project is never taken as the library, so only separately opened library
            // projects can match.
            var primaryProjHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;
            Core.IProject foundLib = null;
            foreach (Core.IProject lib in APEnvironment.Engine.Projects.Projects)
            {
                if (string.Compare(lib.Id, displayNameToSearch, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    foundLib = lib;
                    break;
                }
            }

            // select guid in displayedLibs, if found
            if (foundLib == null || foundLib.Handle == primaryProjHandle)
            {
                // No matching library project, or a match that is the primary project itself,
                // means nothing is selected.
                return bSomethingHasBeenSelected;
            }

            // The stub of the object inside the library project is what the editor is asked to
            // select.
            var metaObjectStubNew = APEnvironment.ObjectMgr.GetMetaObjectStub(foundLib.Handle, gObject);
            // find or search Library Manager:
            Guid libGuid = Guid.Empty;
            // FindLibMan is called with false only when the object GUID also exists in the primary
            // project; with true whenever that gives no result.
            if (APEnvironment.ObjectMgr.ExistsObject(primaryProjHandle, gObject))
            {
                libGuid = LibManHelper.FindLibMan(foundLib, false);
            }
            if (libGuid == Guid.Empty)
            {
                libGuid = LibManHelper.FindLibMan(foundLib, true);
            }
            // if found:
            if (libGuid != Guid.Empty)
            {
                // The manager object is looked up in the primary project, not in the library
                // project.
                IMetaObjectStub metaObjectStubLibman = APEnvironment.ObjectMgr.GetMetaObjectStub(primaryProjHandle, libGuid);

                if (metaObjectStubLibman != null)
                {
                    // Set before the editor opens, so an editor without selection support still
                    // gives true.
                    bSomethingHasBeenSelected = true;
                    var libMan = APEnvironment.Engine.Frame.OpenEditorView(metaObjectStubLibman, new Guid(), null) as ILibManEditor;
                    var libMan3 = libMan as ILibManEditor3;
                    // The keyword-aware selection needs ILibManEditor3 and a keyword; otherwise
                    // ILibManEditor2 selects by object alone, and an editor without it selects
                    // nothing.
                    if (libMan3 != null && !string.IsNullOrEmpty(stKeyword))
                    {
                        libMan3.SelectObject(metaObjectStubNew.ProjectHandle, metaObjectStubNew.ObjectGuid, stKeyword);
                    }
                    else
                    {
                        var libMan2 = libMan as ILibManEditor2;
                        libMan2?.SelectObject(metaObjectStubNew.ProjectHandle, metaObjectStubNew.ObjectGuid);
                    }
                }
            }
            return bSomethingHasBeenSelected;
        }

        private Uri BuildIndexUrl(Uri stUriBase, string stKeyword, string stVersion, string stLanguageCode)
        {
            if (string.IsNullOrEmpty(stLanguageCode))
            {
                stLanguageCode = "en";
            }
            if (stLanguageCode == "zh")
            {
                stLanguageCode = "zh-CHS";
            }
            var stHref = stLanguageCode + "/search.html?q=" + stKeyword;
            System.Version tmp;
            if (System.Version.TryParse(stVersion, out tmp))
            {
                stHref += "#version_" + stVersion;
            }
            // The Uri(base, relative) constructor follows relative URI resolution, so a base path
            // without a trailing slash loses its last segment.
            return new Uri(stUriBase, stHref);
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException, passed on from CreateContentUrl, for a url without
        /// "::/".
        /// </summary>
        private Uri BuildContentUri(Uri stUriBase, string[] urls, string stLanguageCode)
        {
            var stHref = CreateContentUrl(urls, stLanguageCode);
            return new Uri(stUriBase, stHref);
        }

        private string CreateContentUrl(string[] urls, string stLanguageCode)
        {
            if (urls == null)
            {
                return string.Empty;
            }

            string stUsedUrl = urls[0]; // per default always "12_c\c_about_template.htm::/c_about.htm" for compatibilty
                                        // check if there is the new style link entry (has been added only in recently edited help files)
            if (urls.Length > 1)
            {
                // The first entry containing the marker wins; if none does, urls[0] stays.
                foreach (var entry in urls)
                {
                    if (entry.Contains(NEW_SCHOOL_LINK))
                    {
                        stUsedUrl = entry;
                        break;
                    }
                }
            }
            // Empty pieces are removed, so a url that starts or ends with "::/" yields one part
            // and is rejected.
            var arrParts = stUsedUrl.Split(new[] { "::/" }, StringSplitOptions.RemoveEmptyEntries);
            if (arrParts.Length != 2)
            {
                // The exception reports the first entry as its value, whichever entry was used.
                throw new ArgumentOutOfRangeException("urls", urls[0], "AssociatedOnlineHelp-urls must contain '::/'!");
            }

            var stProduct = arrParts[0];
            var stUrl = arrParts[1];
            // Server pages use ".html", so a trailing ".htm" gains an "l"; other endings are kept.
            if (stUrl.EndsWith(".htm"))
            {
                stUrl += "l";
            }

            // Runs after the extension change, because the server table is keyed by the ".html"
            // file names.
            stProduct = GetProductName(stProduct, stUrl);

            if (string.IsNullOrEmpty(stLanguageCode))
            {
                stLanguageCode = "en";
            }
            // Same language mapping as in BuildIndexUrl; only "zh" is renamed.
            if (stLanguageCode == "zh")
            {
                stLanguageCode = "zh-CHS";
            }

            return stLanguageCode + "/" + stProduct + "/" + stUrl;
        }

        /// <summary>
        /// The server mapping has priority. Otherwise ".chm" and anything after it is cut off, and
        /// a name starting with "core." or equal to "elrevia" becomes the default publication. A
        /// file name prefix from the table below overrides all of that.
        /// </summary>
        private string GetProductName(string stProduct, string stUrl)
        {
            // Example without a server entry: "core.main.chm" becomes "core.main", then "elrevia",
            // then the default publication. A file name starting with "_visu_" then replaces it
            // with the table's entry.
            string stProductName;
            // get publication from mapping, if available:
            if (_dictServerFiles != null && _dictServerFiles.ContainsKey(stUrl))
            {
                // Server entries skip both the ".chm" rules and the prefix table.
                stProductName = _dictServerFiles[stUrl];
            }
            else
            {
                stProductName = stProduct;
                // IndexOf finds the first ".chm", so everything from it onward is dropped.
                if (stProduct.Contains(".chm"))
                {
                    stProductName = stProduct.Substring(0, stProduct.IndexOf(".chm"));
                }
                if (stProductName.StartsWith("core."))
                {
                    stProductName = "elrevia";
                }
                //      make "elrevia" to default product in webhelp
                if (stProductName == "elrevia")
                {
                    stProductName = PELTELOR.ElreVia.OnlineHelp.OptionsHelper.OnlineHelpDefaultPublication;
                }
                // The table is built anew on every call; keys are compared with the start of the
                // file name, not the product.
                Dictionary<string, string> d_names = new Dictionary<string, string>()
            {
                {"ac_", "ELREVIA Application Composer"},
                {"_cas_", "ELREVIA Automation Server"},
                {"_bacnet_", "ELREVIA BACnet"},
                {"_can_", "ELREVIA CANbus"},
                {"_fenvavel_cfc_", "ELREVIA CFC"},
                {"_fenvavel_cmd_cfc_", "ELREVIA CFC"},
                {"_bbb_", "ELREVIA Control for BeagleBone SL"},
                {"_empc_", "ELREVIA Control for emPC-A-iMX6 SL"},
                {"_iot", "ELREVIA Control for IOT2000 SL"},
                {"_lnxarm_", "ELREVIA Control for Linux ARM SL"},
                {"_lnxarm64_", "ELREVIA Control for Linux ARM64 SL"},
                {"_lnx_", "ELREVIA Control for Linux SL"},
                {"_pfc", "ELREVIA Control for PFCx SL"},
                {"_next", "ELREVIA Control for PLCnext SL"},
                {"_rbp_", "ELREVIA Control for Raspberry Pi SL"},
                {"_tp6_", "ELREVIA Control for WAGO TP600 SL"},
                {"depictor_", "ELREVIA Depictor"},
                {"_eglnx_", "ELREVIA Edge Gateway for Linux"},
                {"eplan_", "ELREVIA EPLAN Exchange"},
                {"_ecat_", "ELREVIA EtherCAT"},
                {"_ecad_", "ELREVIA EtherCAT"},
                {"_enic_", "ELREVIA EtherNetIP"},
                {"_enad_", "ELREVIA Ethernet Adapter"},
                {"_git_", "ELREVIA Git"},
                {"_inst_", "ELREVIA Installer"},
                {"_iolk_", "ELREVIA IO-Link"},
                {"_fenvavel_fbd_ld_il", "ELREVIA LD FBD"},
                {"_fenvavel_cmd_fbd_ld_il", "ELREVIA LD FBD"},
                {"_mod_", "ELREVIA Modbus"},
                {"_memtools_", "ELREVIA Memory Tools"},
                {"_pbdp_", "ELREVIA PROFIBUS"},
                {"_prf_", "ELREVIA Profiler"},
                {"_pnio_", "ELREVIA PROFINET"},
                {"_rdncy_", "ELREVIA Redundancy"},
                {"_fenvavel_redundancy_", "ELREVIA Redundancy"},
                {"_fenvavel_edt_redundancy_", "ELREVIA Redundancy"},
                {"_rtslext_", "ELREVIA Control SL Extension"},
                {"sil2_", "ELREVIA Safety SIL2"},
                {"sil3_", "ELREVIA Safety Extension"},
                {"_csa_", "ELREVIA Security Agent"},
                {"_serc_", "ELREVIA Sercos"},
                {"_sm_light_", "ELREVIA SoftMotion Light"},
                {"_sm_", "ELREVIA SoftMotion"},
                {"_san_", "ELREVIA Static Analysis"},
                {"_sto_", "ELREVIA Store"},
                {"_svn_", "ELREVIA SVN"},
                {"_tm_", "ELREVIA Test Manager"},
                {"_uml_", "ELREVIA UML"},
                {"_visu_", "ELREVIA Visualization"},
            };

                // A file name can match more than one key, as with "_sm_light_" and "_sm_"; the
                // loop stops at the first match it enumerates.
                foreach (string key in d_names.Keys)
                {
                    if (stUrl.StartsWith(key))
                    {
                        stProductName = d_names[key];
                        break;
                    }
                }
            }
            // A null can come from a server entry or from the default publication option;
            // returning an empty string keeps the path concatenation in CreateContentUrl working.
            if (stProductName == null)
            {
                stProductName = string.Empty;
            }

            return stProductName;
        }

        /// <summary>
        /// Opens the browser. Checks for having started the same link within the 
        /// last BLOCK_TIME seconds. Avoids duplicate launches due to inconsistent
        /// help codes in ELREVIA solution (context help of partly empty description fields).
        /// </summary>
        /// <param name="uriLink">URI.</param>
        public bool OpenBrowser(Uri uriLink)
        {
            // Returns false when the link is skipped as a repeat or when the process start throws.
            var bHasBeenOpened = false;
            // Local time is used only for the two-second difference, not stored beyond _lastTime.
            var now = DateTime.Now;

            // Uri's == operator compares addresses by value. Example: the same link at 0 s and 1.5
            // s opens once; a third call at 2.5 s opens again.
            if (uriLink == _lastUrl && now - _lastTime < BLOCK_TIME)
            {
                // block repeated links
                return bHasBeenOpened;
            }

            // Recorded before the launch, so a failed start still blocks the same link for two
            // seconds.
            _lastUrl = uriLink;
            _lastTime = now;

            // start the default browser
            try
            {
                // The busy cursor is shown during the launch and reset in finally, even when the
                // start throws.
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.AppStarting;
                // The start info carries only the link text; it is passed through
                // ShellExecute.Route before Process.Start.
                Process.Start(PELTELOR.ElreVia.Utilities.ShellExecute.Route(new ProcessStartInfo(uriLink.ToString())));
                bHasBeenOpened = true;
            }
            catch (Exception)
            {
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
            return bHasBeenOpened;
        }

        /// <summary>
        /// Help file name (with ".html") to publication name. It is read by GetProductName and
        /// replaced by the constructor when it has at most one entry.
        /// </summary>
        private static Dictionary<string, string> _dictServerFiles = new Dictionary<string, string>();
        /// <summary>
        /// Lower-case library folder name to the folder name as spelled on the server, read by
        /// SplitSearchKeyword.
        /// </summary>
        private static Dictionary<string, string> _dictServerLibraries = new Dictionary<string, string>();

        /// <summary>
        /// A web client whose downloads give up after the same time as the availability check.
        /// </summary>
        private class TimedWebClient : WebClient
        {
            protected override WebRequest GetWebRequest(Uri address)
            {
                var request = base.GetWebRequest(address);
                // The timeout is in milliseconds, so 10 seconds becomes 10000.
                request.Timeout = WebHelpClient.OnlineTimeoutSeconds * 1000;
                return request;
            }
        }
    }// end of class WebHelpClient

    /// <summary>
    /// Root object of listoffiles.json; only mapping is used when the table is built.
    /// </summary>
    public class ImportProjectFileListData
    {
        #region Properties
        // ReSharper disable InconsistentNaming
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "naming has to match elements of json-file")]
        public string language { get; set; }
        /// <summary>
        /// Each element lists one project and its files; GetFileProjectFromMapping skips null or
        /// placeholder names.
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "naming has to match elements of json-file")]
        public List<ImportProjectFileMapping> mapping { get; set; }
        // ReSharper restore InconsistentNaming
        #endregion

        #region SetGet
        #endregion
    }

    /// <summary>
    /// list of files per project
    /// </summary>
    public class ImportProjectFileMapping
    {
        #region Properties
        /// <summary>
        /// Compared with the placeholder name and with the default publication when duplicates are
        /// resolved.
        /// </summary>
        [JsonProperty("project")]
        public string Project { get; set; }
        [JsonProperty("files")]
        public List<string> Files { get; set; }
        #endregion

        #region SetGet
        #endregion
    }

    /// <summary>
    /// One element of the array in listofchanges.json; only Path is read.
    /// </summary>
    public class ImportPathUpdated
    {
        #region Properties
        /// <summary>
        /// Only paths of the form "libs/&lt;Name&gt;/.../Current/index.html" add a library entry.
        /// </summary>
        [JsonProperty("path")]
        public string Path { get; set; }
        /// <summary>
        /// Kept as raw text; nothing here parses it as a date.
        /// </summary>
        [JsonProperty("updated")]
        public string Timestamp { get; set; }
        #endregion

        #region SetGet
        #endregion
    }
}// end of namespace PELTELOR.ElreVia.OnlineHelp
