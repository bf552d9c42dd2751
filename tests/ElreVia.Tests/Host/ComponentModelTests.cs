/*
 * Tests the component model's dependency injection on a bag of provider properties. The model
 * scans the assembly that holds TestService, and TestBag's constructor asks it to fill each
 * attributed property; InjectionComplete must have run by the end of that constructor. The tests
 * check three things: a shared provider keeps handing back one instance while a non-shared one
 * creates a new object on each call, a provider of any instance finds an implementation by the
 * GUID of its TypeGuid attribute and gives null for an unknown GUID, and providers of an interface
 * nothing implements act one way when optional and another way when required.
 */
using System;
using System.Linq;
using PELTELOR.ElreVia.Core.ComponentModel;
using PELTELOR.ElreVia.Core.Components;
using Xunit;

namespace ElreVia.Tests.Host
{
    public interface ITestService { }

    public interface IUnregisteredService { }

    /// <summary>
    /// The first test passes this GUID to AnyProvider.Create, so the two strings must stay equal.
    /// </summary>
    [TypeGuid("{3f0b8a52-0c61-4d7e-a1d4-7d9f0c2b1e01}")]
    public class TestService : ITestService { }

    public class TestBag : IDependencyInjectable
    {
        /// <summary>
        /// Injection runs inside the constructor, so every provider and Completed are already set
        /// when a test first reads the bag.
        /// </summary>
        public TestBag(ComponentModel model) { model.InjectDependencies(this, GetType()); }

        public bool Completed { get; private set; }

        public void InjectionComplete() { Completed = true; }

        [InjectSingleInstance(Shared = true)]
        public ISharedSingleInstanceProvider<ITestService> SharedProvider { get; private set; }

        [InjectSingleInstance(Shared = false, Optional = false)]
        public ISingleInstanceProvider<ITestService> NewProvider { get; private set; }

        [InjectSingleInstance(Shared = true, Optional = true)]
        public ISharedSingleInstanceProvider<IUnregisteredService> OptionalProvider { get; private set; }

        /// <summary>
        /// This one is not optional. The second test expects it to be injected all the same and to
        /// throw only when Create finds no implementation.
        /// </summary>
        [InjectSingleInstance]
        public ISingleInstanceProvider<IUnregisteredService> RequiredProvider { get; private set; }

        /// <summary>
        /// An optional multiple-instances provider of an unimplemented interface must give an empty
        /// result from Create, not null and not an exception.
        /// </summary>
        [InjectMultipleInstances(Optional = true)]
        public IMultipleInstancesProvider<IUnregisteredService> NoneProvider { get; private set; }

        [InjectAnyInstance]
        public IAnyInstanceProvider<ITestService> AnyProvider { get; private set; }
    }

    public class ComponentModelTests
    {
        /// <summary>
        /// The model scans only the test assembly, where TestService is the implementation of
        /// ITestService shown here.
        /// </summary>
        private static ComponentModel NewModel() => new ComponentModel(new[] { typeof(TestService).Assembly });

        [Fact]
        public void FillsBagWithSharedAndNewInstances()
        {
            var bag = new TestBag(NewModel());
            Assert.True(bag.Completed);
            // With Shared = true, two reads of Value must give the same object.
            Assert.Same(bag.SharedProvider.Value, bag.SharedProvider.Value);
            Assert.IsType<TestService>(bag.NewProvider.Create());
            Assert.NotSame(bag.NewProvider.Create(), bag.NewProvider.Create());
            Assert.IsType<TestService>(bag.AnyProvider.Create(new Guid("3f0b8a52-0c61-4d7e-a1d4-7d9f0c2b1e01")));
            Assert.Null(bag.AnyProvider.TryCreate(Guid.NewGuid()));
        }

        [Fact]
        public void OptionalIsNullAndMissingRequiredNamesTheInterface()
        {
            var bag = new TestBag(NewModel());
            Assert.Null(bag.OptionalProvider.Value);
            Assert.Empty(bag.NoneProvider.Create());
            // The required provider throws InvalidOperationException at Create, and its message
            // must contain the interface's full name.
            var ex = Assert.Throws<InvalidOperationException>(() => bag.RequiredProvider.Create());
            Assert.Contains(typeof(IUnregisteredService).FullName, ex.Message);
        }

        [Fact]
        public void PartBagFailsItsMissingRequiredProvider()
        {
            // Part 008's bag asks for ISFCObjectDummy, which no component implements.
            Type environment = typeof(PELTELOR.ElreVia.CompatibilityRoot.ISFCObjectDummy).Assembly.GetType("PELTELOR.ElreVia.CompatibilityRoot.APEnvironment");
            // The method is called by reflection, so its exception arrives wrapped in
            // TargetInvocationException, and the name is checked on InnerException.
            var ex = Assert.Throws<System.Reflection.TargetInvocationException>(() => environment.GetMethod("CreateSFCAttribute").Invoke(null, null));
            Assert.Contains("ISFCObjectDummy", ex.InnerException.Message);
        }
    }
}
