using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Views;
using System;
using System.Drawing;
using PELTELOR.ElreVia.Core;

namespace PELTELOR.ElreVia.Breakpoints {
    /// <summary>
    /// Provides a dockable tab window to inspect the details of the breakpoints in the current environment
    /// </summary>
    [TypeGuid("{DF48A931-91FB-4e9e-B733-A80EEE0654BA}")]
    public class BreakpointViewFactory : IViewFactory {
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
            get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "BreakpointViewFactoryDescription"); }
        }

        /// <summary>
        /// Factory method to create a new IView instance.
        /// </summary>
        public IView Create() {
            return new BreakpointView();
        }

        /// <summary>
        /// Returns a human readable name for the view.
        /// </summary>
        public string Name {
            // Returns the same resource text as Description.
            get { return APEnvironment.Engine.ResourceManager.GetString(typeof(Strings), "BreakpointViewFactoryDescription"); }
        }

        /// <summary>
        /// Must return a small icon image or null if not supported.
        /// </summary>
        public Icon SmallIcon {
            get { return APEnvironment.Engine.ResourceManager.GetIcon(GetType(), "PELTELOR.ElreVia.Breakpoints.Resources.BreakpointViewSmall.ico"); }
        }

        /// <summary>
        /// Returns the GUID that is used to identify the view type.
        /// </summary>
        public static Guid TypeGuid
            => ((TypeGuidAttribute)typeof(BreakpointViewFactory).GetCustomAttributes(typeof(TypeGuidAttribute), false)[0]).Guid; //DLLGenerator Generated Last Entry
    }
}
