using Framework.Common;
using Xunit;

namespace Tests.Common;

// Locator is static: each test has its own service types.
public class LocatorTests
{
    interface IInstanceService { }
    interface ITypeService { }
    interface ITransientTypeService { }
    interface ISingleFactoryService { }
    interface ITransientFactoryService { }
    class Service : IInstanceService, ITypeService, ITransientTypeService, ISingleFactoryService, ITransientFactoryService { }
    class OtherService : ITypeService { }
    class PlainService { }

    [Fact]
    public void RegisteredInstanceIsReturned()
    {
        var service = new Service();

        Assert.Same(service, Locator.Register<IInstanceService>(service));
        Assert.Same(service, Locator.Get<IInstanceService>());
        Assert.True(Locator.Exists<IInstanceService>());
    }

    [Fact]
    public void RegisteredTypeIsBuiltOnceOrPerGetWhenTransient()
    {
        Locator.Register<ITypeService, Service>();
        var first = Locator.Get<ITypeService>();
        Assert.IsType<Service>(first);
        Assert.Same(first, Locator.Get<ITypeService>());

        Locator.Register<ITypeService, OtherService>();
        Assert.IsType<OtherService>(Locator.Get<ITypeService>());

        Locator.Register<ITransientTypeService>(typeof(Service), true);
        var a = Locator.Get<ITransientTypeService>();
        Assert.IsType<Service>(a);
        Assert.NotSame(a, Locator.Get<ITransientTypeService>());
    }

    [Fact]
    public void FactoryIsCalledOnceOrPerGetWhenTransient()
    {
        int single = 0, transient = 0;
        Locator.Register<ISingleFactoryService>(() => { single++; return new Service(); });
        Locator.Register<ITransientFactoryService>(() => { transient++; return new Service(); }, true);

        Assert.Same(Locator.Get<ISingleFactoryService>(), Locator.Get<ISingleFactoryService>());
        Assert.NotSame(Locator.Get<ITransientFactoryService>(), Locator.Get<ITransientFactoryService>());
        Assert.Equal((1, 2), (single, transient));
    }

    [Fact]
    public void UnregisteredConcreteClassIsBuiltOnFirstGet()
    {
        Assert.False(Locator.Exists<PlainService>());

        var service = Locator.Get<PlainService>();

        Assert.NotNull(service);
        Assert.Same(service, Locator.Get<PlainService>());
        Assert.True(Locator.Exists<PlainService>());
    }
}
