// Stand-in for the IDE's online help service interface, version 2: context help for an object,
// the help cultures and the active one.
using System.Globalization;

namespace PELTELOR.ElreVia.Core.OnlineHelp
{
    public interface IOnlineHelpService2 : IOnlineHelpService
    {
        void ShowIndexResult(string stKeyword, object context);
        void ShowTopic(string stUrl, object context);
        void ShowTopic2(string[] urls, object context);
        bool HasContextSensitiveHelp(object obj, bool bConsiderDefault);
        void ShowContextSensitiveHelp(object obj);
        CultureInfo[] GetAvailableCultures();
        CultureInfo ActiveCulture { get; set; }
    }
}
