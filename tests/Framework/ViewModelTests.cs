using System.Collections;
using System.Collections.Generic;
using Framework.Common;
using UnityEngine;
using Xunit;

namespace Tests.Jobs;

public class ViewModelTests : FrameworkTest
{
    [Fact]
    public void ServiceVMActionReachesServiceAndModelChangesUpdateObservables()
    {
        var service = Locator.Register(new PersonService()); // the framework's sample feature
        var vm = Add<PersonVM>();
        Engine.Frame();
        Assert.Superset(new HashSet<string> { "Id", "Name", "Friends", "FriendsCount", "ChangeName" }, new HashSet<string>(vm.Observables.Keys));
        Assert.Equal(0, vm.Get<int>("FriendsCount")); // no list yet

        Invoke(vm, "ChangeName", "Ada");
        Assert.Equal("Ada", service.Model.Name);
        Assert.Equal("Ada", vm.Get<string>("Name"));

        service.Model.Friends = new[] { new PersonModel(), new PersonModel() };
        service.Model.RaiseChange();
        Assert.Equal(2, vm.Get<int>("FriendsCount"));
        Assert.Same(service.Model.Friends, vm.Get<IList>("Friends"));
    }
}
