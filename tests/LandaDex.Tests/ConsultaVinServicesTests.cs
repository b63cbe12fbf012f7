using LandaDex.CoreServices.Vin;
using LandaDex.ViewModels.Consulta;
using VinSites;
using Xunit;

namespace LandaDex.Tests;

/// <summary>The VIN look-up services against the sites' stand-in, hosted here on a free loopback port.</summary>
public class ConsultaVinServicesTests
{
    static ConsultaVinServicesTests()
    {
        var url = VinSitesServer.Start(0).Urls.First();
        foreach (var site in new[] { "Partslink24", "Kolhosniki", "Keplaca" })
            Environment.SetEnvironmentVariable($"LANDADEX_{site.ToUpperInvariant()}BASEURL", $"{url}/{site.ToLowerInvariant()}");
    }

    [Fact]
    public async Task Partslink24_with_the_configured_login_finds_a_known_vin_and_reports_an_unknown_one()
    {
        var service = new Partslink24Service();
        var login = await service.LoginAsync();
        Assert.True(login!.Success);

        var known = await service.ConsultarVinAsync("WVWZZZ1KZAW123456", "vw_parts", login.Cookies!);
        Assert.Equal(("Golf VI", "CAXA", ""), (known!.Modelo, known.EngineCode, known.Erro));

        // Not in that brand's catalogue: the view model shows Erro
        var unknown = await service.ConsultarVinAsync("WVWZZZ1KZAW123456", "bmw_parts", login.Cookies!);
        Assert.False(unknown!.TemDados);
        Assert.NotEmpty(unknown.Erro);
    }

    [Fact]
    public async Task Partslink24_refuses_a_wrong_password_and_a_session_it_did_not_issue()
    {
        var service = new Partslink24Service();
        Environment.SetEnvironmentVariable("LANDADEX_PARTSLINK24PASSWORD", "errada");
        try
        {
            var login = await service.LoginAsync();
            Assert.False(login!.Success);
            Assert.NotEmpty(login.ErrorMessage!);
        }
        finally
        {
            Environment.SetEnvironmentVariable("LANDADEX_PARTSLINK24PASSWORD", null);
        }

        var forged = new List<Partslink24CookieItem> { new() { Name = "JSESSIONID", Value = "forjado" } };
        var result = await service.ConsultarVinAsync("WVWZZZ1KZAW123456", "vw_parts", forged);
        Assert.False(result!.TemDados);
        Assert.NotEmpty(result.Erro);
    }

    [Fact]
    public async Task Kolhosniki_with_the_configured_login_finds_a_known_vin_and_answers_state_9_for_an_unknown_one()
    {
        var service = new KolhosnikiService();
        var session = await service.LoginAsync();
        Assert.False(string.IsNullOrEmpty(session));

        var known = await service.ConsultarAsync("WAUZZZ8K9BA012345", session!);
        Assert.Equal(("A4 Avant", "CDNC", ""), (known!.Modelo, known.EngineCode, known.ErroKolhosniki));

        var unknown = await service.ConsultarAsync("WAUZZZ8K9BA999999", session!);
        Assert.False(unknown!.TemDados);
        Assert.Equal("state:9", unknown.ErroKolhosniki);
    }

    [Fact]
    public async Task Kolhosniki_gives_no_session_for_a_wrong_password_and_no_data_for_a_session_it_did_not_issue()
    {
        var service = new KolhosnikiService();
        Environment.SetEnvironmentVariable("LANDADEX_KOLHOSNIKIPASSWORD", "errada");
        try
        {
            Assert.Null(await service.LoginAsync());
        }
        finally
        {
            Environment.SetEnvironmentVariable("LANDADEX_KOLHOSNIKIPASSWORD", null);
        }

        Assert.Null(await service.ConsultarAsync("WAUZZZ8K9BA012345", "forjado"));
    }

    [Fact]
    public void ValidarVin_takes_17_letters_or_digits_around_blanks_in_every_service()
    {
        foreach (var validar in new Func<string, bool>[]
                 { new Partslink24Service().ValidarVin, new KolhosnikiService().ValidarVin, new KeplacaService().ValidarVin })
        {
            Assert.True(validar(" 9bgks48u0kg123456 "));
            Assert.False(validar("9BGKS48U0KG12345"));
            Assert.False(validar("9BGKS48U0KG12345-"));
        }
    }

    [Fact]
    public void ObterServicePorVin_picks_the_brand_of_the_view_models_list_from_the_wmi()
    {
        var service = new Partslink24Service();
        var servicos = Partslink24MarcaItem.ListaPadrao().Select(m => m.Service).ToList();

        Assert.Equal("vw_parts", service.ObterServicePorVin("9BWZZZ377VT004251"));
        Assert.Equal("bmw_parts", service.ObterServicePorVin("wba3a5c50df123456"));
        Assert.Contains("vw_parts", servicos);
        Assert.Contains("bmw_parts", servicos);
        Assert.Null(service.ObterServicePorVin("9BGKS48U0KG123456"));
    }
}
