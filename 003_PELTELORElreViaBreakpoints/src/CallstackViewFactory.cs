using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;
using System;
using System.Drawing;
using PELTELOR.ElreVia.Core;

namespace PELTELOR.ElreVia.Breakpoints {
    /// <summary>
    /// Provides a dockable tab window to inspect the details of the callstack in the current environment
    /// </summary>
    [TypeGuid("{3060F8FC-A541-4840-A60F-3E4CF3FAB824}")]
    public class CallstackViewFactory : IViewFactory {
        /// <summary>
        /// Must return a large icon image or null if not supported.
        /// </summary>
        public Icon LargeIcon {
            // The small icon is reused because there is no separate large image.
            get {
                return SmallIcon;
            }
        }

        /// <summary>
        /// Must return a description for the view (source and use case) or null if not supported.
        /// </summary>
        public string Description {
            get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "CallstackViewFactoryDescription"); }
        }

        /// <summary>
        /// Factory method to create a new IView instance.
        /// </summary>
        public IView Create() {
            return new CallstackView();
        }

        /// <summary>
        /// Returns a human readable name for the view.
        /// </summary>
        public string Name {
            // Returns the same resource text as Description.
            get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "CallstackViewFactoryDescription"); }
        }

        /// <summary>
        /// Must return a small icon image or null if not supported.
        /// </summary>
        public Icon SmallIcon {
            get { return APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "PELTELOR.ElreVia.Breakpoints.Resources.CallstackViewSmall.ico"); }
        }//DLLGenerator Generated Last Entry

        /// <summary>
        /// Returns the GUID that is used to identify the view type.
        /// </summary>
        public static Guid TypeGuid
            => ((TypeGuidAttribute)typeof(CallstackViewFactory).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid;
    }
}
