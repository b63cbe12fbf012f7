using LandaDex.CoreServices.Navigation;
using Xunit;

namespace LandaDex.Tests;

public class NavigationStateTests
{
    [Fact]
    public void Breadcrumb_joins_the_route_parts_that_are_set_in_upper_case()
    {
        var state = new NavigationState { Brand = "vag", System = "tcm", Module = "dq200", Operation = "Edit" };
        Assert.Equal("VAG > TCM > DQ200 > EDIT", state.GetBreadcrumb());

        var brandOnly = new NavigationState { Brand = "Ford", System = "" };
        Assert.Equal("FORD", brandOnly.GetBreadcrumb());
    }
}
