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

    [Fact]
    public void The_s10_module_tab_goes_away_when_another_gm_car_is_picked()
    {
        var shared = new SharedViewModel { ModeloCarro = "S10", ModeloModulo = "6T_S10" };
        shared.ModeloCarro = "Captiva";
        shared.ModeloModulo = "6T_G1";
        Assert.False(shared.IsS10Visible);
    }

    [Fact]
    public void The_gm_module_tabs_follow_the_car_before_a_module_is_picked()
    {
        var shared = new SharedViewModel { ModeloCarro = "Prisma" };
        Assert.False(shared.Is6TG1Visible);
        Assert.True(shared.Is6TG3Visible);
    }
}
