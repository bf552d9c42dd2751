using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Input;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.IniFiles;
using System.Globalization;
using PELTELOR.ElreVia.OnlineHelp;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Core.Messages;
using System.Collections.Generic;

namespace PELTELOR.ElreVia.OnlineHelp
{
   /// <summary>
   /// Implementation of IHelpClient using the file repository help provider.
   /// </summary>
   public class OfflineHelpClient : IHelpClient
   {
      #region Constructor / Privates / Members

      /// <summary>
      /// The help-key is "RepositoryRoot".
      /// </summary>
      private const string REPOSITORY_ENTRY = "RepositoryRoot";
      /// <summary>
      /// The help section-key is "Configuration".
      /// </summary>
      private const string REPOSITORY_SECTION = "Configuration";
      /// <summary>
      /// Keeps the calculated absolute path to the document repository.
      /// </summary>
      private static string s_stRepositoryLocation = string.Empty;
      /// <summary>
      /// same url may not be called twice in BLOCK_TIMESPAN
      /// </summary>
      private string _lastUrl;
      /// <summary>
      /// Keeps the last invokation time of ShowTopic
      /// </summary>
      private DateTime _lastTime;
      /// <summary>
      /// same url may not be called twice in BLOCK_TIME
      /// </summary>
      readonly TimeSpan BLOCK_TIME = new TimeSpan( 0, 0, 2 );

      /// <summary>
      /// OfflineHelp directory name
      /// </summary>
      private const string OFFLINEHELP_DIRNAME = "Offline Help";

      /// <summary>
      /// General Directory contains headers/images/styles for offline help
      /// </summary>
      readonly string DOKU_DIR;

      /// <summary>
      /// General Url to be loaded after language prefix to display help
      /// </summary>
      readonly string DOKU_BASE_URL;

      /// <summary>
      /// Checked once, at construction, so installing or removing the folder later is not
      /// reflected.
      /// </summary>
      readonly bool _dokuAccessible;

      #endregion

      #region IOnlineHelpService implementation

      #region Init

      /// <summary>
      /// Constructor
      /// </summary>
      public OfflineHelpClient()
      {
         DOKU_DIR = GetRepositoryLocation();
         DOKU_BASE_URL = "file:///" + DOKU_DIR.Replace( "\\", "/" ).TrimStart( '/' ).Replace( " ", "%20" );
         _dokuAccessible = Directory.Exists( DOKU_DIR );
      }

      /// <summary>
      /// Returns whether the offline help directory exists
      /// </summary>
      public bool IsAvailable
      {
         get
         {
            return _dokuAccessible;
         }
      }

      #endregion

      /// <summary>
      /// Shows a specific topic of the compiled help
      /// </summary>
      public bool ShowTopic( string[] urls, object context, CultureInfo culture )
      {
         string isoTwoLetterLanguageName = DetermineLanguageCode( culture );
         if( urls == null )
            return false;

         // The first URL is the default; with several URLs, the first one containing "::/_" is
         // preferred.
         string url = urls[0];
         string NEW_SCHOOL_LINK = "::/_";
         if( urls.Length > 1 )
         {
            foreach( string s in urls )
            {
               if( s.Contains( NEW_SCHOOL_LINK ) )
               {
                  url = s;
                  break;
               }
            }
         }

         // The URL must split around "::/" into exactly two non-empty parts. For example,
         // "x.chm::/a/b.htm" gives "a/b.htm". Anything else throws, and the service reports it
         // through its catch.
         String[] parts = url.Split( new string[] { "::/" }, StringSplitOptions.RemoveEmptyEntries );
         if( parts.Length != 2 )
            throw new ArgumentOutOfRangeException( "urls", urls[0], "AssociatedOnlineHelp-urls must contain '::/'!" );
         string stRelUrl = parts[1];
         // Topics ending in ".htm" are opened as ".html" files, so "a/b.htm" becomes "a/b.html".
         if( stRelUrl.EndsWith( ".htm" ) )
            stRelUrl += "l";

         // The result is the base URL, then "/" and the language code, then the relative topic,
         // for example ".../en/a/b.html".
         return OpenBrowser( DOKU_BASE_URL + "/" + isoTwoLetterLanguageName + "/" + stRelUrl );
      }

      /// <summary>
      /// Opens the main-topic of the compiled help.
      /// </summary>
      public bool ShowMainTopic( CultureInfo culture )
      {
         string isoTwoLetterLanguageName = DetermineLanguageCode( culture );
         return OpenBrowser( DOKU_BASE_URL + "/" + isoTwoLetterLanguageName + "/index.html" );
      }

      /// <summary>
      /// Shows the search window of the compiled help.
      /// </summary>
      public bool ShowSearch( string search, object context, CultureInfo culture )
      {
         //workaround: cut off additional keywords (within DoBrowse2 always a part 0 is added - possible change to this service needed)
         string keyword = search;
         string isoTwoLetterLanguageName = DetermineLanguageCode( culture );
         // Only the text before the first '&' is searched, so "FB_Init&x" becomes "FB_Init". A
         // null keyword becomes an empty search.
         if( !string.IsNullOrEmpty( keyword ) && keyword.Contains( "&" ) )
            keyword = ( keyword.Split( new char[] { '&' } ) )[0];
         if( keyword == null )
            keyword = string.Empty;
         string stUrl = DOKU_BASE_URL + "/" + isoTwoLetterLanguageName + "/index.html?search=" + keyword;
         return OpenBrowser( stUrl );
      }

      #endregion

      #region private help

      /// <summary>
      /// Determines the directory with the path to the help documentation.
      /// </summary>
      public static string GetRepositoryLocation()
      {
         // The location is computed once per process and cached in a static. Later calls only log
         // a message if the folder has disappeared, and still return the cached path.
         if( !string.IsNullOrEmpty( s_stRepositoryLocation ) )
         {
            if( !Directory.Exists( s_stRepositoryLocation ) )
            {
               APEnvironment.MessageStorage.AddMessage( OfflineHelpMessage.Category,
                  new OfflineHelpMessage( string.Format( Strings.OfflineHelp_OfflineHelpNotInstalled, new object[] { } ), Severity.Error ) );
            }
            // repositoryLocation already determined
            return s_stRepositoryLocation;
         }

         // Any failure while reading the ini file is swallowed and leads to the default location
         // below.
         try
         {
            // check existence of "RepositoryLocations.ini":
            string stPathToSettings = Path.Combine( ComponentManager.Singleton.RootFolder, "Settings" );

            string stIniPath = Path.Combine( stPathToSettings, "RepositoryLocations.ini" );
            if( AuthFile.Exists( stIniPath ) )
            {
               // read RepositoryRoot =
               IniFile oIniFile = new IniFile();
               oIniFile.Load( stIniPath );

               IniSection oSection = oIniFile.ReadSection( REPOSITORY_SECTION );
               if( oSection != null )
               {
                  IniSectionEntry oEntry = oSection.GetSectionEntry( REPOSITORY_ENTRY );
                  if( oEntry != null )
                  {
                     //if relative path, make absolute
                     string stRepoPath = EnsureAbsolutePath( stPathToSettings, oEntry.GetValue() );
                     // The help lives in the "Offline Help" subfolder of the configured root.
                     s_stRepositoryLocation = Path.Combine( stRepoPath, OFFLINEHELP_DIRNAME );
                  }
               }
            }
         }
         catch
         { }

         // fall-back
         if( string.IsNullOrEmpty( s_stRepositoryLocation ) )
            s_stRepositoryLocation = Path.Combine( System.Environment.GetFolderPath(
               Environment.SpecialFolder.CommonApplicationData ), "ELREVIA", OFFLINEHELP_DIRNAME );

         return s_stRepositoryLocation;
      }

      /// <summary>
      /// Ensures an absolute path to repository
      /// </summary>
      private static string EnsureAbsolutePath( string stRootPath, string stRepoPath )
      {
         string stAbsPath;

         // A path rooted only by "\" without a drive counts as relative to the Settings folder, so
         // "\Docs" becomes Settings\Docs. Drive and UNC paths are used as given, and GetFullPath
         // resolves ".." segments.
         if( !Path.IsPathRooted( stRepoPath ) || "\\".Equals( Path.GetPathRoot( stRepoPath ) ) )
         {
            // relative local path
            if( stRepoPath.StartsWith( Path.DirectorySeparatorChar.ToString() ) )
               stRepoPath = stRepoPath.TrimStart( new char[] { Path.DirectorySeparatorChar } );
            stAbsPath = Path.Combine( stRootPath, stRepoPath );
         }
         else
         {
            // absolute path
            stAbsPath = stRepoPath;
         }
         return Path.GetFullPath( stAbsPath );
      }

      /// <summary>
      /// Opens help documents in the browser
      /// </summary>
      private bool OpenBrowser( string stUrl )
      {
    		bool result = false;
         DateTime now = DateTime.Now;
         // The same URL within two seconds is ignored and returns false, while a different URL
         // opens at once. This guard is per instance, unlike the service's static one-second
         // guard.
         if( stUrl == _lastUrl && ( now - _lastTime ) < BLOCK_TIME )
            return false;
        // Recorded before the launch, so a failed launch still blocks a retry of the same URL for
        // two seconds.
        _lastUrl = stUrl;
        _lastTime = now;
    		try
    		{
			   // The busy cursor is shown only while the start is attempted, and finally always
			   // restores it. A failed start returns false without any message.
			   Mouse.OverrideCursor = Cursors.AppStarting;
               Process.Start(ShellExecute.Route(new ProcessStartInfo(stUrl)));
    			result = true;
    		}
    		catch (Exception )
    		{
    		}
    		finally
    		{
    			Mouse.OverrideCursor = null;
    		}
    		return result;
      }

      #endregion

      #region Language Code

      /// <summary>
      /// the language codes of the available web help languages
      /// </summary>
      readonly List<string> WEBHELP_LANGUAGE_CODES = new List<string>( new string[] { "en", "de", "fr", "it", "es", "ru", "zh-CHS", "ja" } );

      /// <summary>
      /// Get the helpset and corresponding language for a passed cultureInfo
      /// </summary>
      private string DetermineLanguageCode( CultureInfo cultureInfo )
      {
         // Falls back to "en", the first entry, when no culture matches.
         string foundLanguage = WEBHELP_LANGUAGE_CODES[0];

         // The culture is taken from the argument, then from the stored option, then from the
         // effective culture of the component manager.
         if( cultureInfo == null )
         {
            cultureInfo = OptionsHelper.OnlineHelpCulture;
            if( cultureInfo == null )
            {
               cultureInfo = ComponentManager.Singleton.EffectiveCulture;
            }
         }

         if( cultureInfo != null )
         {

            foreach( string lang in WEBHELP_LANGUAGE_CODES )
            {
               // Matched on the prefix of the two-letter name, so "zh" finds "zh-CHS" and "de-AT"
               // finds "de". A language not in the list keeps "en".
               if( lang.StartsWith( cultureInfo.TwoLetterISOLanguageName, StringComparison.InvariantCulture ) )
               {
                  // A missing language folder only logs an error, and the language is still used.
                  // The static path is set here because the constructor has already called
                  // GetRepositoryLocation.
                  if( !Directory.Exists( Path.Combine( s_stRepositoryLocation, lang ) ) )
                  {
                     APEnvironment.MessageStorage.AddMessage( OfflineHelpMessage.Category,
                         new OfflineHelpMessage( string.Format( Strings.OfflineHelp_LanguageNotAvailable, lang ), Severity.Error ) );
                  }

                  foundLanguage = lang;
                  break;
               }
            }
         }

         return foundLanguage;
      }
      #endregion
   }
}
