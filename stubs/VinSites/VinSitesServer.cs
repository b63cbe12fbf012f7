// Stand-in for the VIN look-up sites (Partslink24, Kolhosniki, Keplaca), which can't be had here. Answers the paths
// that LandaDex's Partslink24Service, KolhosnikiService and KeplacaService call and the pages its VIN look-ups open
// in the browser or in the app, from vinsites.json: logins checked against its accounts, random session cookies checked
// on every query, vehicles looked up by VIN.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace VinSites;

public static class VinSitesServer
{
    /// <summary>`dotnet run --project stubs/VinSites`: serves the sites at vinsites.json's Port until stopped.</summary>
    public static void Main() => Start().WaitForShutdown();

    /// <summary>Starts the sites on 127.0.0.1 at the given port (0: a free one, read back from Urls), else vinsites.json's Port.</summary>
    public static WebApplication Start(int? port = null)
    {
        var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "vinsites.json")))!;
        var sessions = new ConcurrentDictionary<string, string>(); // session id -> site
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port ?? (int)data["Port"]!}");
        var app = builder.Build();

        // A login form that matches one of the site's accounts field by field opens a session, handed out as a cookie
        async Task<IResult> Login(HttpRequest request, HttpResponse response, string site, string cookie)
        {
            var form = await request.ReadFormAsync();
            if (!data[site]!["Accounts"]!.AsArray().Any(a => a!.AsObject().All(f => form[f.Key] == (string?)f.Value)))
                return Results.Text("Login invalido", statusCode: 401);
            var id = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            sessions[id] = site;
            response.Cookies.Append(cookie, id);
            return Results.Text("OK");
        }

        bool InSession(HttpContext ctx, string site, string cookie) =>
            ctx.Request.Cookies.TryGetValue(cookie, out var id) && sessions.TryGetValue(id, out var s) && s == site;

        JsonNode? Vehicle(string site, string vin) => data[site]!["Vehicles"]!.AsArray()
            .FirstOrDefault(v => string.Equals((string?)v!["Vin"], vin.Trim(), StringComparison.OrdinalIgnoreCase));

        // The public page of a VIN: the vehicle's fields as a table
        IResult Page(JsonNode? v) => v is null
            ? Results.Content("<html><body><p>Chassi nao encontrado</p></body></html>", "text/html", statusCode: 404)
            : Results.Content("<html><body><table>" + string.Concat(v.AsObject().Where(f => f.Value is JsonValue)
                .Select(f => $"<tr><th>{WebUtility.HtmlEncode(f.Key)}</th><td>{WebUtility.HtmlEncode((string?)f.Value)}</td></tr>"))
                + "</table></body></html>", "text/html");

        // Partslink24: company id, user and password; JSESSIONID; the VIN looked up in the brand's catalogue
        app.MapPost("/partslink24/user/login.do", (HttpRequest request, HttpResponse response) =>
            Login(request, response, "Partslink24", "JSESSIONID"));
        app.MapGet("/partslink24/vin-search", (HttpContext ctx, string serviceName, string vin) =>
        {
            if (!InSession(ctx, "Partslink24", "JSESSIONID"))
                return Results.Unauthorized();
            var v = Vehicle("Partslink24", vin);
            return Results.Json((string?)v?["Service"] == serviceName
                ? new JsonObject { ["Status"] = "VEHICLE_IDENTIFIED", ["Vehicle"] = v!.DeepClone() }
                : new JsonObject { ["Status"] = "VEHICLE_NOT_FOUND" });
        });
        // The pages the program opens in the browser: the login form and the vehicle's catalogue page
        app.MapGet("/partslink24/user/login.do", () => Results.Content(
            "<html><body><form method=\"post\"><input name=\"accountLogin\"><input name=\"userLogin\"><input name=\"password\" type=\"password\"><button>Login</button></form></body></html>", "text/html"));
        app.MapGet("/partslink24/launchCatalog.do", (string service, string vin) =>
            Page(Vehicle("Partslink24", vin) is { } v && (string?)v["Service"] == service ? v : null));

        // Kolhosniki: login and password; PHPSESSID; the answer's State: 0 data, 2 wrong length, 1 invalid VIN,
        // 9 a VIN it can't verify (not in its data)
        app.MapPost("/kolhosniki/login.php", (HttpRequest request, HttpResponse response) =>
            Login(request, response, "Kolhosniki", "PHPSESSID"));
        app.MapPost("/kolhosniki/ajax/vin.php", async (HttpContext ctx) =>
        {
            if (!InSession(ctx, "Kolhosniki", "PHPSESSID"))
                return Results.Unauthorized();
            var vin = (await ctx.Request.ReadFormAsync())["vin"].ToString().Trim();
            var v = Vehicle("Kolhosniki", vin);
            return Results.Json(vin.Length != 17 ? new JsonObject { ["State"] = 2 }
                : !vin.All(char.IsAsciiLetterOrDigit) ? new JsonObject { ["State"] = 1 }
                : v is null ? new JsonObject { ["State"] = 9 }
                : new JsonObject { ["State"] = 0, ["Vehicle"] = v.DeepClone() });
        });
        app.MapGet("/kolhosniki/vin/{vin}", (string vin) => Page(Vehicle("Kolhosniki", vin)));

        // Keplaca: the public page of a chassis number
        app.MapGet("/keplaca/chassi/{vin}", (string vin) => Page(Vehicle("Keplaca", vin)));

        app.Start();
        return app;
    }
}
