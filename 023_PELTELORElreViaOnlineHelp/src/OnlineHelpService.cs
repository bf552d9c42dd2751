using PELTELOR.ElreVia.OnlineHelp;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.OnlineHelp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace PELTELOR.ElreVia.OnlineHelp
{
   #region OnlineHelpService

   /// <summary>
   /// Contains the implementation of the service <see cref="IOnlineHelpService2"/> based on <see cref="IHelpClient"/>
   /// </summary>
   [TypeGuid( "{EF0330CE-5108-4f66-BA7A-100F9D4AF87D}" )]
   public class OnlineHelpService : IOnlineHelpService2
   {
      /// <summary>
      /// Starts two seconds in the past so that the first show request after loading is never
      /// swallowed by the one-second guard below.
      /// </summary>
      private static DateTime _dtLatestShow = DateTime.Now.AddSeconds( -2 );

      #region IOnlineHelpService2

      public void ShowIndex()
      {
         try
         {
            // GetHelpClient may return null; then nothing is shown and nothing is reported.
            IHelpClient oClient = Common.GetHelpClient( null, null, ActiveCulture );
            if( oClient != null )
               oClient.ShowMainTopic( ActiveCulture );
         }
         catch( Exception ex )
         {
            Common.CannotNavigateOnlineHelp( ex.Message );
         }
      }

      public void ShowContents()
      {
         try
         {
            IHelpClient oClient = Common.GetHelpClient( null, null, ActiveCulture );
            if( oClient != null )
               oClient.ShowMainTopic( ActiveCulture );
         }
         catch( Exception ex )
         {
            Common.CannotNavigateOnlineHelp( ex.Message );
         }
      }

      public void ShowSearch()
      {
         try
         {
            IHelpClient oClient = Common.GetHelpClient( null, null, ActiveCulture );
            if( oClient != null )
               oClient.ShowSearch( "ELREVIA", null, ActiveCulture );
         }
         catch( Exception ex )
         {
            Common.CannotNavigateOnlineHelp( ex.Message );
         }
      }

      public void ShowIndexResult( string stKeyword )
      {
         ShowIndexResult( stKeyword, null );
      }

      public void ShowIndexResult( string stKeyword, object context )
      {
         try
         {
            DateTime dtNow = DateTime.Now;
            // The timestamp is static and shared by ShowIndexResult, ShowTopic and ShowTopic2, so
            // any such request within one second of the last accepted one is dropped. For example,
            // accepted at 10.0 s, dropped at 10.6 s, shown at 11.1 s.
            if( ( dtNow - _dtLatestShow ).TotalMilliseconds < 1000 ) //HighlanderBehavior
               return;
            // This is set before the client is looked up, so a request that then fails still
            // blocks the next second.
            _dtLatestShow = dtNow; //HighlanderBehavior
            IHelpClient oClient = Common.GetHelpClient( null, null, ActiveCulture );
            if( oClient != null )
               oClient.ShowSearch( stKeyword, context, ActiveCulture );
         }
         catch( Exception ex )
         {
            Common.CannotNavigateOnlineHelp( ex.Message );
         }
         return;
      }

      public void ShowHomepage()
      {
         try
         {
            IHelpClient oClient = Common.GetHelpClient( null, null, ActiveCulture );
            if( oClient != null )
               oClient.ShowMainTopic( ActiveCulture );
         }
         catch( Exception ex )
         {
            Common.CannotNavigateOnlineHelp( ex.Message );
         }
      }

      public void ShowTopic( string stUrl )
      {
         ShowTopic( stUrl, null );
      }

      public void ShowTopic( string stUrl, object context )
      {
         try
         {
            DateTime dtNow = DateTime.Now;
            if( ( dtNow - _dtLatestShow ).TotalMilliseconds < 1000 ) //HighlanderBehavior
               return;
            _dtLatestShow = dtNow; //HighlanderBehavior
            IHelpClient oClient = Common.GetHelpClient( new string[] { stUrl }, context, ActiveCulture );
            if( oClient != null )
               oClient.ShowTopic( new string[] { stUrl }, context, ActiveCulture );
         }
         catch( Exception ex )
         {
            Common.CannotNavigateOnlineHelp( ex.Message );
         }
      }

      public void ShowTopic2( string[] urls, object context )
      {
         try
         {
            DateTime dtNow = DateTime.Now;
            if( ( dtNow - _dtLatestShow ).TotalMilliseconds < 1000 ) //HighlanderBehavior
               return;
            _dtLatestShow = dtNow; //HighlanderBehavior
            IHelpClient oClient = Common.GetHelpClient( urls, context, ActiveCulture );
            if( oClient != null )
            {
               urls = Array.ConvertAll( urls, stUrl => stUrl);
               oClient.ShowTopic( urls, context, ActiveCulture );
            }
         }
         catch( Exception ex )
         {
            Common.CannotNavigateOnlineHelp( ex.Message );
         }
      }

      /// <summary>
      /// Searches an object for online help
      /// </summary>
      /// <param name="obj">The object for which help is searched</param>
      /// <param name="considerDefault">If true, then a default url is also considered</param>
      /// <param name="urlFunc">Function which is called when url for object is found</param>
      /// <param name="keywordFunc">Function which is called when keyword for object is found</param>
      /// <returns>True if some help information was found</returns>
      private static bool PerformLookupOnObject( object obj, bool considerDefault,
         Func<IEnumerable<string>, bool> urlFunc, Func<string, bool> keywordFunc )
      {
         // A null object has no help, and every later attempt needs its type.
         if( obj == null )
            return false;
         {
            // 1st attempt: Multiple urls
            IHasAssociatedOnlineHelpTopic2 oHasMultipleAssociatedTopics = obj as IHasAssociatedOnlineHelpTopic2;
            // The order sets priority: multiple URLs, then the single URL, then the keyword, then
            // type attributes, then the default attribute. The first callback that returns true
            // ends the lookup, so the default never wins over explicit help.
            if( oHasMultipleAssociatedTopics != null )
            {
               IEnumerable<string> urls = oHasMultipleAssociatedTopics.GetOnlineHelpUrls();
               if( urlFunc( urls ) )
                  return true;
            }
         }
         {
            // 1st attempt: consider IHasAssociatedOnlineHelpTopic on the object itself
            IHasAssociatedOnlineHelpTopic oHasAssociatedTopic = obj as IHasAssociatedOnlineHelpTopic;
            if( oHasAssociatedTopic != null )
            {
               string stUrl = oHasAssociatedTopic.GetOnlineHelpUrl();
               if( urlFunc( new string[] { stUrl } ) )
                  return true;
               // The keyword is only consulted when urlFunc rejected the single URL.
               string stKey = oHasAssociatedTopic.GetOnlineHelpKeyword();
               if( keywordFunc( stKey ) )
                  return true;
            }
         }
         {
            // 2nd attempt: consider AssociatedOnlineHelpTopicAttribute on the object's type
            IEnumerable<string> urls = obj.GetType().GetCustomAttributes( typeof( AssociatedOnlineHelpTopicAttribute ), true )
               .Select( attr => ( (AssociatedOnlineHelpTopicAttribute)attr ).Url );
            // Attributes are read with inherit set to true, so a topic declared on a base class
            // also applies to derived types. An empty result lets the callback fall through to the
            // next attempt.
            if( urlFunc( urls ) )
               return true;
         }

         // Without considerDefault, the default attribute is never read, so
         // HasContextSensitiveHelp can tell explicit help from default help.
         if( !considerDefault )
            return false;

         {
            // 3rd attempt: consider general AssociatedOnlineHelpDefaultTopicAttribute
            IEnumerable<string> urls = obj.GetType().GetCustomAttributes( typeof( AssociatedOnlineHelpDefaultTopicAttribute ), true )
               .Select( attr => ( (AssociatedOnlineHelpDefaultTopicAttribute)attr ).Url );
            if( urlFunc( urls ) )
               return true;
         }

         return false;
      }

      /// <summary>
      /// Returns if a context-sensitive help for a certain object is available
      /// </summary>
      /// <param name="obj">The object being checked</param>
      /// <param name="bConsiderDefault">If true, the method does not only look for a help topic associated with the object,
      /// but (if there is none) also a default help topic defined by <see cref="AssociatedOnlineHelpDefaultTopicAttribute"/><br/>
      /// If false, the method only check "explicit" help topics for the object, excluding the default ones.</param>
      /// <returns>If the object has a context-sensitive help assigned.</returns>
      public bool HasContextSensitiveHelp( object obj, bool bConsiderDefault )
      {
         // Runs the same lookup as ShowContextSensitiveHelp, but the callbacks only test. A
         // sequence with at least one non-null URL, or a non-null keyword, counts as help.
         return PerformLookupOnObject( obj, bConsiderDefault,
            urls => urls != null && urls.Any( url => url != null ),
            keyword => keyword != null );
      }

      /// <summary>
      /// Opens a context-sensitive help from a certain object
      /// </summary>
      public void ShowContextSensitiveHelp( object obj )
      {
         // The result is ignored; when no help is found, nothing happens.
         PerformLookupOnObject( obj, true,
            delegate( IEnumerable<string> urls )
            {
               if( urls == null )
                  return false;
               // Null URLs are dropped first. For example, {null, "a::/b.htm"} leaves one URL and
               // goes to ShowTopic rather than ShowTopic2.
               string[] arrUrls = urls.Where( url => url != null ).ToArray();
               if( arrUrls.Length > 1 )
               {
                  // Returns true even if the one-second guard suppresses the display, so the
                  // lookup stops either way.
                  ShowTopic2( arrUrls, obj );
                  return true;
               }
               if( arrUrls.Length == 1 )
               {
                  ShowTopic( arrUrls[0], obj );
                  return true;
               }
               return false;
            },
            delegate( string keyword )
            {
               if( keyword != null )
               {
                  ShowIndexResult( keyword, obj );
                  return true;
               }
               else
                  return false;
            } );
      }

      public System.Globalization.CultureInfo[] GetAvailableCultures()
      {
         List<System.Globalization.CultureInfo> lstCultures = new List<System.Globalization.CultureInfo>();
         try
         {
            System.Globalization.CultureInfo ci;
            // Cultures are taken from the names of the sibling folders of the online help folder.
            // Names that CultureInfo rejects are skipped, and any failure while listing gives an
            // empty array.
            foreach( string stDir in System.IO.Directory.GetDirectories( System.IO.Path.GetDirectoryName( Common.GetOnlineHelpFolder( out ci ) ) ) )
            {
               try
               {
                  System.Globalization.CultureInfo cinfo = new System.Globalization.CultureInfo( System.IO.Path.GetFileName( stDir ) );
                  lstCultures.Add( cinfo );
               }
               catch( Exception )
               { }
            }
         }
         catch( Exception )
         { }
         return lstCultures.ToArray();
      }

      /// <summary>
      /// Reads and writes the stored option on every access; null means no culture is chosen.
      /// </summary>
      public System.Globalization.CultureInfo ActiveCulture
      {
         get
         {
            // get from options
            return OptionsHelper.OnlineHelpCulture;
         }
         set
         {
            OptionsHelper.OnlineHelpCulture = value;
         }
      }

      #endregion
   }

   #endregion
}
