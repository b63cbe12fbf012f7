using LandaDex.Models.ClientArea;
using Xunit;

namespace LandaDex.Tests;

[Collection(ApiCollection.Name)]
public class ClientProfileServiceTests
{
    private readonly ApiServer _server;

    public ClientProfileServiceTests(ApiServer server) => _server = server;

    [Fact]
    public async Task Updated_profile_is_read_back_with_its_fields_and_equipment()
    {
        var area = await ClientAreaSession.SignInAsync(_server, "staff@talbevio.test");
        var profile = await area.Profile.GetProfileAsync();
        Assert.Equal(("Ana Souza", true), (profile!.FullName, profile.IsStaff));

        profile.Celular = "11977776666";
        profile.InternetSpeedMbps = 500;
        profile.FiscalCep = "20040-020";
        profile.Scanners = new List<EquipmentInfo> { new() { Marca = "Launch", Modelo = "X431" }, new() { Marca = "Autel", Modelo = "MS906" } };
        Assert.True(await area.Profile.UpdateProfileAsync(profile));

        var read = await area.Profile.GetProfileAsync();
        Assert.Equal(("11977776666", 500, "20040-020", "Ana Souza"), (read!.Celular, read.InternetSpeedMbps, read.FiscalCep, read.FullName));
        Assert.Equal(new (string?, string?)[] { ("Launch", "X431"), ("Autel", "MS906") }, read.Scanners.Select(s => (s.Marca, s.Modelo)));
    }

    [Fact]
    public async Task A_bad_token_reads_no_profile()
    {
        var area = await ClientAreaSession.SignInWithTokenAsync("token-invalido");

        Assert.Null(area.CurrentUser);
        Assert.Null(await area.Profile.GetProfileAsync());
    }
    [Fact]
    public async Task Health_check_fails_while_the_server_is_unreachable()
    {
        var url = Environment.GetEnvironmentVariable("LANDADEX_APIBASEURL");
        Environment.SetEnvironmentVariable("LANDADEX_APIBASEURL", "http://127.0.0.1:1");
        try
        {
            var area = await ClientAreaSession.SignInWithTokenAsync(_server.Store.CreateSession("cliente@talbevio.test", "machine-health"));

            Assert.False(await area.HealthCheckAsync());
            Assert.False(area.AreaStatus.IsOnline);
            Assert.NotNull(area.AreaStatus.ErrorMessage);
        }
        finally
        {
            Environment.SetEnvironmentVariable("LANDADEX_APIBASEURL", url);
        }
    }

    [Fact]
    public async Task After_logout_the_session_token_is_refused()
    {
        var token = _server.Store.CreateSession("cliente@talbevio.test", "machine-logout");
        var area = await ClientAreaSession.SignInWithTokenAsync(token);
        Assert.NotNull(area.CurrentUser);

        await area.LogoutAsync();

        Assert.Null(await (await ClientAreaSession.SignInWithTokenAsync(token)).Profile.GetProfileAsync());
    }
}
