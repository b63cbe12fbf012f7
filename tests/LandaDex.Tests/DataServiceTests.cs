using LandaDex.Models;
using Xunit;

namespace LandaDex.Tests;

[Collection(ApiCollection.Name)]
public class DataServiceTests
{
    private readonly ApiServer _server;

    public DataServiceTests(ApiServer server) => _server = server;

    [Fact]
    public async Task Quota_bar_reads_the_daily_figures_of_the_session_account()
    {
        var token = _server.Store.CreateSession("novo@talbevio.test", "machine-1");

        var user = await new DataService().LoadUserDataAsync(token, false);

        Assert.NotNull(user);
        Assert.Equal(3, user!.MaxRequestsPerDay);
        Assert.InRange(user.DailyRequests, 0, 3);
        Assert.Null(await new DataService().LoadUserDataAsync("token-desconhecido", false));
    }

    [Fact]
    public async Task Version_check_reads_the_required_version_and_asks_for_an_update_only_when_older()
    {
        Assert.Equal(_server.Store.RequiredVersion, await DataService.LoadProjectVersion());

        Assert.True(DataService.IsUpdateRequired("1.0.0", "1.0.1"));
        Assert.False(DataService.IsUpdateRequired("1.0.0", "1.0.0"));
        Assert.False(DataService.IsUpdateRequired("1.2.0", "1.0.0"));
        Assert.False(DataService.IsUpdateRequired("1.0.0", null));
    }
}
