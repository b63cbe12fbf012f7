using System.Net;
using System.Text.Json;

namespace LandaDexApi;

/// <summary>Builds the stand-in server; used by Program.Main and by tests hosting it in-process.</summary>
public static class LandaDexApiHost
{
    private static string SettingsPath => Path.Combine(AppContext.BaseDirectory, "LandaDexApi.appsettings.json");

    /// <summary>The port from the settings file (default 5080).</summary>
    public static int ConfiguredPort() =>
        new ConfigurationBuilder().AddJsonFile(SettingsPath, optional: true).Build().GetValue("Port", 5080);

    /// <summary>
    /// Builds the app listening on 127.0.0.1:<paramref name="port"/> (0 = a free port; read the real URL from app.Urls
    /// after StartAsync). The store is the singleton <see cref="ApiStore"/> in app.Services.
    /// </summary>
    public static WebApplication Build(int port = 0)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.Configuration.Sources.Clear();
        builder.Configuration.AddJsonFile(SettingsPath, optional: true);
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower);

        var settings = builder.Configuration;
        builder.Services.AddSingleton(new ApiStore
        {
            MaintenanceMode = settings.GetValue("MaintenanceMode", false),
            MaintenanceMessage = settings["MaintenanceMessage"] ?? "Sistema em manutencao. Tente novamente em instantes.",
            RequiredVersion = settings["RequiredVersion"] ?? "1.0.0",
        });

        var app = builder.Build();
        AuthEndpoints.Map(app);
        FileEndpoints.Map(app);
        ClientAreaEndpoints.Map(app);
        TicketEndpoints.Map(app);
        return app;
    }
}
