/*
 * Static access to the host services of the device communication editor. The first read of any
 * property creates the DependencyBag, which runs injection once. Each property then reads its
 * value from the matching provider; FrameForm reads from the frame form proxy instead.
 */
namespace PELTELOR.ElreVia.DeviceCommunicationEditor
{
    using System;
    using PELTELOR.ElreVia.Core;

    /// <summary>
    /// The host services of the device communication editor, injected once on first use.
    /// </summary>
    internal static class APEnvironment
    {
        /// <summary>
        /// With Lazy's default mode, the bag is created at most once, even when several threads ask
        /// at the same time.
        /// </summary>
        private static readonly Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(() => new DependencyBag());

        public static IEngine Engine
        {
            get { return s_bag.Value.EngineProvider.Value; }
        }

        public static IMessageServiceWithKeys MessageService
        {
            get { return s_bag.Value.MessageServiceProvider.Value; }
        }

        public static PELTELOR.ElreVia.Core.Objects.IObjectManager ObjectMgr
        {
            get { return s_bag.Value.ObjectMgrProvider.Value; }
        }

        public static PELTELOR.ElreVia.Core.Options.IOptionStorage OptionStorage
        {
            get { return s_bag.Value.OptionStorageProvider.Value; }
        }

        public static IWinFormWrapper FrameForm
        {
            get { return s_bag.Value.FrameFormProxy.FrameForm; }
        }
    }
}
