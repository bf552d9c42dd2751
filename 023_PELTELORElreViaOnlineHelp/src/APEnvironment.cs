/*
 * Gives the online help code static access to the host's shared services, the active profile name
 * and a factory for online help services. Every member reads from one DependencyBag, which is
 * built on first use by the Lazy field at the bottom of the class. The injection framework fills
 * the bag's attributed properties while the bag is being constructed. Each getter then asks the
 * matching provider for its value on every call, so the properties hold no copies of their own.
 */
using System;
using System.Runtime.InteropServices;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.OnlineHelp;

namespace PELTELOR.ElreVia.OnlineHelp;

internal static class APEnvironment
{
    public static IMessageServiceWithKeys MessageService
    {
        get
        {
            return s_bag.Value.MessageServiceProvider.Value;
        }
    }
    public static PELTELOR.ElreVia.Core.Options.IOptionStorage OptionStorage { get => s_bag.Value.OptionStorageProvider.Value; }
    public static IEngine9 Engine
    {
        get
        {
            return s_bag.Value.EngineProvider.Value;
        }
    }
    public static IObjectManager ObjectMgr { get => s_bag.Value.ObjectMgrProvider.Value; }


    public static string ProfileName { get => s_bag.Value.ProfileInformation.ProfileName; }

    /// <summary>
    /// Creates the online help service registered under typeGuid through the injected any-instance
    /// provider. Common uses this when the OEM customization names a service type.
    /// </summary>
    public static IOnlineHelpService CreateOnlineHelpService(Guid typeGuid)
    {
        return s_bag.Value.AnyOnlineHelpServiceProvider.Create(typeGuid);
    }

    public static IMessageStorage3 MessageStorage
    {
        get
        {
            return s_bag.Value.MessageStorageProvider.Value;
        }
    }

    /// <summary>
    /// Lazy with the default thread-safety mode builds the bag once, even when threads race.
    /// Construction, and so dependency injection, is put off until the first member is read.
    /// </summary>
    private static Lazy<DependencyBag> s_bag = new Lazy<DependencyBag>(
        () =>
        {
            return new DependencyBag();
        });
}

internal class DependencyBag : IDependencyInjectable
{
    /// <summary>
    /// InjectDependencies fills every attributed property below, so the bag is ready as soon as
    /// construction returns.
    /// </summary>
    public DependencyBag()
    {
        ComponentModel.Singleton.InjectDependencies(this, GetType());
    }
    public void InjectionComplete()
    {
    }

    [InjectSingleInstance(Shared = true)]
    public ISharedSingleInstanceProvider<PELTELOR.ElreVia.Core.Options.IOptionStorage> OptionStorageProvider { get; private set; }

    [InjectSingleInstance(Shared = true)]
    public ISharedSingleInstanceProvider<IEngine9> EngineProvider { get; private set; }
    [InjectSingleInstance(Shared = true)]
    public ISharedSingleInstanceProvider<IMessageServiceWithKeys> MessageServiceProvider { get; private set; }
    [InjectSingleInstance(Shared = true)]
    public ISharedSingleInstanceProvider<IObjectManager> ObjectMgrProvider { get; private set; }

    /// <summary>
    /// Holds the active profile. Its ProfileName becomes the last folder of
    /// Common.OnlineHelpExtensionFolder.
    /// </summary>
    [InjectActiveProfile]
    public IProfileInformation ProfileInformation { get; private set; }
    [InjectAnyInstance]
    public IAnyInstanceProvider<IOnlineHelpService> AnyOnlineHelpServiceProvider { get; private set; }
    [InjectSingleInstance(Shared = true)]
    public ISharedSingleInstanceProvider<IMessageStorage3> MessageStorageProvider { get; private set; }
}
