using System.Reflection;
using System.Text.Json;

namespace LandaDexApi;

/// <summary>Client area basics: health, access check and the profile (ClientAuthService, ClientProfileService).</summary>
internal static class ClientAreaEndpoints
{
    // Text fields of the profile the update may set, under their snake_case keys (the e-mail, the login, stays).
    private static readonly Dictionary<string, PropertyInfo> TextFields = typeof(Profile).GetProperties()
        .Where(p => p.PropertyType == typeof(string)
            && p.Name is not (nameof(Profile.Email) or nameof(Profile.TimeZone) or nameof(Profile.Language)))
        .ToDictionary(p => JsonNamingPolicy.SnakeCaseLower.ConvertName(p.Name));

    internal static void SetText(Profile profile, string key, string? value) => TextFields[key].SetValue(profile, value);

    internal static void Map(WebApplication app)
    {
        var store = app.Services.GetRequiredService<ApiStore>();
        var client = app.MapGroup("/api/v1/client").RequireBearer();

        app.MapGet("/api/health/", () => Results.Json(new { status = "ok" }));

        client.MapGet("/access-check/", () => Results.Json(new { success = true }));

        client.MapGet("/profile/", (HttpContext context) =>
            Results.Json(new { success = true, data = Http.AccountOf(context).Profile }));

        // ClientProfileService sends its fields as a form; JSON objects work too.
        client.MapPost("/profile/update/", async (HttpContext context) =>
        {
            var fields = await Http.ReadFields(context.Request);
            var profile = Http.AccountOf(context).Profile;
            lock (store.Gate)
            {
                foreach (var key in TextFields.Keys.Where(fields.Has))
                    SetText(profile, key, fields[key]);
                if (fields.Has("internet_speed_mbps"))
                    profile.InternetSpeedMbps = int.TryParse(fields["internet_speed_mbps"], out var mbps) ? mbps : null;
                // Lists are replaced, never changed in place, so a profile being served is never modified under it.
                if (fields.Has("scanners_brand"))
                    profile.Scanners = Equipment(fields, "scanners");
                if (fields.Has("programmers_brand"))
                    profile.Programmers = Equipment(fields, "programmers");
                profile.UpdatedAt = DateTimeOffset.UtcNow;
            }
            return Results.Json(new { success = true, message = "Perfil atualizado", data = profile });
        });
    }

    private static List<Equipment> Equipment(Fields fields, string prefix)
    {
        var brands = fields.All(prefix + "_brand");
        var models = fields.All(prefix + "_model");
        return brands.Select((brand, i) => new Equipment { Marca = brand, Modelo = i < models.Count ? models[i] : "" }).ToList();
    }
}
