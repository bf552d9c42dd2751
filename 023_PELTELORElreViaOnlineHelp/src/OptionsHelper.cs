/*
 * Reads and writes the online help options in one subkey of the Tools option root. It also reads
 * the web help server, default publication and portal settings from appSettings, and uses built-in
 * defaults when a key is absent. OptionKey is looked up again on every access, so each getter and
 * setter goes straight to the option storage. Setting the culture also invalidates Common's cached
 * folders, so later folder lookups follow the new culture.
 */
using PELTELOR.ElreVia.Core.Options;
using System;
using System.Configuration;
using System.Globalization;

namespace PELTELOR.ElreVia.OnlineHelp
{
   /// <summary>
   /// Helper class providing static methods to access the online help options
   /// </summary>
   internal static class OptionsHelper
   {
      #region Options Access

      /// <summary>
      /// Online help culture
      /// </summary>
      public static CultureInfo OnlineHelpCulture
      {
         get
         {
            // Only a stored string counts; an empty name, or one CultureInfo rejects, falls
            // through to null, meaning no culture is chosen.
            if( OptionKey.HasValue( ONLINE_HELP_CULTURE, typeof( string ) ) )
            {
               string culture = (string)OptionKey[ONLINE_HELP_CULTURE];
               if( !string.IsNullOrEmpty( culture ) )
               {
                  try
                  {
                     return new CultureInfo( culture );
                  }
                  catch
                  {
                  }
               }
            }

            // default: culture is undefined
            return null;
         }
         set
         {
            // The culture is stored by its Name, for example "de-DE", which the getter parses back
            // into a CultureInfo.
            OptionKey[ONLINE_HELP_CULTURE] = value != null ? value.Name : null;
            Common.InvalidateCachedFolders();
         }
      }

      public static bool OnlineHelpFirstTryWeb
      {
         get
         {
            // Without a stored bool the default is true, so web help is tried first until the user
            // clears the check box.
            if( OptionKey.HasValue( ONLINE_HELP_TRY_WEB, typeof( bool ) ) )
               return (bool)OptionKey[ONLINE_HELP_TRY_WEB];
            else
               return true;
         }
         set
         {
            OptionKey[ONLINE_HELP_TRY_WEB] = value;
         }
      }

      public static string OnlineHelpServer
      {
         get
         {
            // Any appSettings value that is present, even an empty string, replaces the built-in
            // default; the publication getter below works the same way.
            if( ConfigurationManager.AppSettings["WebHelpServerUrl"] != null )
               return ConfigurationManager.AppSettings["WebHelpServerUrl"];
            else
               return "https://content.docs-portal.example/";
         }
      }

      public static string OnlineHelpDefaultPublication
      {
         get
         {
            if( ConfigurationManager.AppSettings["WebHelpDefaultPublication"] != null )
               return ConfigurationManager.AppSettings["WebHelpDefaultPublication"];
            else
               return "ELREVIA Development System";
         }
      }

      private static readonly string ONLINE_HELP_CULTURE = "OnlineHelpCulture";
      private static readonly string ONLINE_HELP_TRY_WEB = "OnlineHelpTryWebFirst";

      /// <summary>
      /// Option subkey guid
      /// </summary>
      private static readonly string SUB_KEY = "{56AB6211-D1F9-4e06-80C6-32352B6BE408}";

      private static IOptionKey OptionKey
      {
         get
         {
            // Both option properties use this one SUB_KEY, so the culture and the web-first flag
            // are kept side by side.
            return APEnvironment.OptionStorage.GetRootKey( OptionRoot.Tools ).CreateSubKey( SUB_KEY );
         }
      }
      #endregion

      private const string ELREVIA_PORTAL = "www.docs-portal.example";

      /// <summary>
      /// Returns true with a Uri only when WebHelpPortalUrl is configured; if it is absent, or the
      /// Uri constructor throws on a malformed value, portalUri stays null and the result is false.
      /// </summary>
      internal static bool IsOnlineHelpPortalAvailable( string twoLetterIsoLanguageName, out Uri portalUri )
      {
         portalUri = null;
         try
         {
            if( ConfigurationManager.AppSettings["WebHelpPortalUrl"] != null )
            {
               string strPortal = ConfigurationManager.AppSettings["WebHelpPortalUrl"];
               // Only a value ending in ELREVIA_PORTAL gets a language prefix: for "de", every
               // "www" in the string becomes "de". Other languages, such as "en" or "ru", leave
               // the value unchanged.
               if( strPortal.EndsWith( ELREVIA_PORTAL ) && !string.IsNullOrEmpty( twoLetterIsoLanguageName ) )
               {
                  switch( twoLetterIsoLanguageName )
                  {
                     case "de":
                        strPortal = strPortal.Replace( "www", "de" );
                        break;
                     case "fr":
                        strPortal = strPortal.Replace( "www", "fr" );
                        break;
                     case "it":
                        strPortal = strPortal.Replace( "www", "it" );
                        break;
                     case "es":
                        strPortal = strPortal.Replace( "www", "es" );
                        break;
                     // Chinese is matched by the two-letter code "zh", not by the "zh-CHS" folder
                     // code that the offline client uses.
                     case "zh":
                        strPortal = strPortal.Replace( "www", "zh" );
                        break;
                     case "ja":
                        strPortal = strPortal.Replace( "www", "ja" );
                        break;
                     default:
                        break;
                  }
               }
               // A null or empty language name skips the prefix step, and the raw setting still
               // becomes the Uri.
               portalUri = new Uri( strPortal );
               return true;
            }
         }
         catch
         { }
         return false;
      }
   }
}
