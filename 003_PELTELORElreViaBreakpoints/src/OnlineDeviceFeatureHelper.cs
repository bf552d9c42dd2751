/*
 * Forwards online feature queries for the active application to the online manager, so the
 * breakpoint commands can check Breakpoints support in their IsVisible and Enabled checks.
 */
using System.Windows.Forms;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Commands;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.LanguageModelUtilities;
using PELTELOR.ElreVia.MessageService;
using PELTELOR.ElreVia.OnlineUI;
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.OptionStorage;
using PELTELOR.ElreVia.Core.Online;


namespace PELTELOR.ElreVia.Breakpoints
{
    internal static class OnlineDeviceFeatureHelper 
	{
		#region Methoden
		internal static bool CheckFeatureSupport(OnlineFeatureEnum feature)
		{
            // Nothing is cached, so each call asks about whichever application is active at that
            // moment.
            return APEnvironment.OnlineMgr.CheckActiveApplicationFeatureSupport(feature);
		}
		#endregion Methoden
	}
}
