using System.Globalization;

namespace PELTELOR.ElreVia.OnlineHelp
{
   /// <summary>
   /// A source of help pages (the web help server or the offline help folder) that the service
   /// shows topics, the main page and searches from.
   /// </summary>
   public interface IHelpClient
   {
      bool IsAvailable { get; }

      bool ShowTopic( string[] urls, object context, CultureInfo culture );

      bool ShowMainTopic( CultureInfo culture );

      bool ShowSearch( string search, object context, CultureInfo culture );
   }
}
