// Stand-in for the IDE's provider interfaces (PELTELOR.ElreVia.Core.ComponentModel).
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace PELTELOR.ElreVia.Core.ComponentModel
{
    public interface IDependencyInjectable
    {
        void InjectionComplete();
    }

    /// <summary>Non-shared: each Create makes a new instance.</summary>
    public interface ISingleInstanceProvider<T>
    {
        T Create();

        /// <summary>Type guid of the class that Create makes (Guid.Empty if none).</summary>
        Guid TypeGuid { get; }
    }

    /// <summary>Shared: one instance per process.</summary>
    public interface ISharedSingleInstanceProvider<T>
    {
        T Value { get; }
    }

    public interface IMultipleInstancesProvider<T>
    {
        IEnumerable<T> Create();
    }

    public interface ISharedMultipleInstancesProvider<T>
    {
        IEnumerable<T> Value { get; }
    }

    /// <summary>Creates the registered class of the given type guid.</summary>
    public interface IAnyInstanceProvider<T>
    {
        T Create(Guid typeGuid);
        T TryCreate(Guid typeGuid);
    }

    public interface IWinFormWrapperProxy
    {
        IWinFormWrapper FrameForm { get; }
    }

    public interface ISpecificTypeInformation
    {
        Type Type { get; }
        Guid TypeGuid { get; }
    }

    public interface IProfileInformation
    {
        string ProfileName { get; }
        Profile Profile { get; }
    }
}
