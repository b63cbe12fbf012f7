using LandaDexApi;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace LandaDex.Tests;

/// <summary>
/// The product server's stand-in hosted in-process on a free loopback port; the program's AppConfig is pointed at it
/// through its environment variable. Tests begin behind the licence: they create sessions in the store directly.
/// </summary>
public sealed class ApiServer : IAsyncLifetime
{
    private WebApplication _app = null!;

    public ApiStore Store { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        _app = LandaDexApiHost.Build(0);
        await _app.StartAsync();
        Environment.SetEnvironmentVariable("LANDADEX_APIBASEURL", _app.Urls.First());
        Store = _app.Services.GetRequiredService<ApiStore>();
    }

    public async Task DisposeAsync() => await _app.DisposeAsync();
}

[CollectionDefinition(Name)]
public class ApiCollection : ICollectionFixture<ApiServer>
{
    public const string Name = "api";
}
