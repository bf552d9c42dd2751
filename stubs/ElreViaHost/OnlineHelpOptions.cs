// The online help options of the host program, each through the help service that the component
// model hands out (part 023's OnlineHelpService): --context-help TYPE (a registered class by name
// or type guid), --help-search KEYWORD, --help-cultures. What would open goes to the browser
// command (setting BrowserCommand; by default the URL is printed).
using System;
using System.Linq;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.OnlineHelp;

namespace PELTELOR.ElreVia.HostProgram
{
    public static class OnlineHelpOptions
    {
        public static IOnlineHelpService2 Service => (IOnlineHelpService2)ComponentModel.Singleton.Resolve(typeof(IOnlineHelpService2), false, false);
    }

    public class ContextHelpOption : HostOption
    {
        public override string Name => "--context-help";
        public override int ArgumentCount => 1;
        public override string Help => "--context-help TYPE";
        public override bool Batch => true;

        public override int Run(string[] arguments)
        {
            var model = ComponentModel.Singleton;
            Type type = Guid.TryParse(arguments[0], out Guid guid) ? model.FindType(guid)
                : model.RegisteredTypes.FirstOrDefault(t => t.Name == arguments[0] || t.FullName == arguments[0]);
            if (type == null)
            {
                Console.Error.WriteLine("No registered class " + arguments[0]);
                return 1;
            }
            OnlineHelpOptions.Service.ShowContextSensitiveHelp(model.CreateInstance(type));
            return 0;
        }
    }

    public class HelpSearchOption : HostOption
    {
        public override string Name => "--help-search";
        public override int ArgumentCount => 1;
        public override string Help => "--help-search KEYWORD";
        public override bool Batch => true;

        public override int Run(string[] arguments)
        {
            OnlineHelpOptions.Service.ShowIndexResult(arguments[0]);
            return 0;
        }
    }

    public class HelpCulturesOption : HostOption
    {
        public override string Name => "--help-cultures";
        public override bool Batch => true;

        public override int Run(string[] arguments)
        {
            IOnlineHelpService2 service = OnlineHelpOptions.Service;
            Console.WriteLine("Available: " + string.Join(" ", service.GetAvailableCultures().Select(c => c.Name)));
            Console.WriteLine("Active: " + (service.ActiveCulture?.Name ?? "(none)"));
            return 0;
        }
    }
}
