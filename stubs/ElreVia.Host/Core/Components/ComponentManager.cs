// Stand-in for the IDE's component manager (PELTELOR.ElreVia.Core.Components): the installation
// folders, the UI culture and the plug-in cache. The root is the program's folder unless the host program or a test
// sets another.
using System;
using System.Globalization;
using System.IO;
using System.Threading;

namespace PELTELOR.ElreVia.Core.Components
{
    public class ComponentManager
    {
        private string _stRootFolder;
        private CultureInfo _effectiveCulture;

        public static ComponentManager Singleton { get; } = new ComponentManager();

        /// <summary>The installed plug-ins (none unless the host program or a test registers some).</summary>
        public PlugInCache PlugInCache { get; } = new PlugInCache();

        public InformationalProfileList InformationalProfileList { get; } = new InformationalProfileList();

        public string RootFolder
        {
            get => _stRootFolder ?? AppDomain.CurrentDomain.BaseDirectory;
            set => _stRootFolder = value;
        }

        /// <summary>The folder of the shared programs (e.g. the help viewer).</summary>
        public string CommonFolder => Path.Combine(RootFolder, "Common");

        /// <summary>The UI culture of the IDE; the thread's UI culture unless set.</summary>
        public CultureInfo EffectiveCulture
        {
            get => _effectiveCulture ?? Thread.CurrentThread.CurrentUICulture;
            set => _effectiveCulture = value;
        }
    }
}
