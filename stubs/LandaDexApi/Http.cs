using System.Text.Json;

namespace LandaDexApi;

/// <summary>Request fields as sent by the program, whatever the body: form or JSON object.</summary>
internal sealed class Fields(List<KeyValuePair<string, string>> pairs)
{
    /// <summary>The last value sent under <paramref name="key"/>, trimmed; null when absent or blank.</summary>
    public string? this[string key] =>
        pairs.LastOrDefault(p => p.Key == key).Value is { } v && !string.IsNullOrWhiteSpace(v) ? v.Trim() : null;

    public bool Has(string key) => pairs.Any(p => p.Key == key);

    public List<string> All(string key) => pairs.Where(p => p.Key == key).Select(p => p.Value).ToList();
}

internal static class Http
{
    internal static IResult Error(int status, string message) =>
        Results.Json(new { success = false, error = message, errors = new[] { message } }, statusCode: status);

    internal static Account AccountOf(HttpContext context) => SessionOf(context).Account;

    internal static Session SessionOf(HttpContext context) => (Session)context.Items[nameof(Session)]!;

    /// <summary>401 unless the request carries the Bearer access token of a session in the store.</summary>
    internal static RouteGroupBuilder RequireBearer(this RouteGroupBuilder group) =>
        group.AddEndpointFilter(async (ctx, next) =>
        {
            var header = ctx.HttpContext.Request.Headers.Authorization.ToString();
            var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : null;
            var session = ctx.HttpContext.RequestServices.GetRequiredService<ApiStore>().FindSession(token);
            if (session == null)
                return Results.Json(new { detail = "Token invalido ou expirado" }, statusCode: 401);
            ctx.HttpContext.Items[nameof(Session)] = session;
            return await next(ctx);
        });

    internal static async Task<Fields> ReadFields(HttpRequest request)
    {
        var pairs = new List<KeyValuePair<string, string>>();
        if (request.HasFormContentType)
        {
            foreach (var (key, values) in await request.ReadFormAsync())
                foreach (var value in values)
                    pairs.Add(new(key, value ?? ""));
            return new Fields(pairs);
        }

        JsonDocument document;
        try
        {
            document = await JsonDocument.ParseAsync(request.Body);
        }
        catch (JsonException)
        {
            return new Fields(pairs);
        }
        using (document)
        {
            var root = document.RootElement;
            if (root.ValueKind == JsonValueKind.Object)
                foreach (var property in root.EnumerateObject())
                    Add(property.Name, property.Value);
        }
        return new Fields(pairs);

        void Add(string key, JsonElement value)
        {
            switch (value.ValueKind)
            {
                case JsonValueKind.String: pairs.Add(new(key, value.GetString()!)); break;
                case JsonValueKind.Array: foreach (var item in value.EnumerateArray()) Add(key, item); break;
                case JsonValueKind.Null: break;
                default: pairs.Add(new(key, value.GetRawText())); break;
            }
        }
    }

    internal static async Task<byte[]> ReadAll(IFormFile file)
    {
        using var buffer = new MemoryStream();
        await file.CopyToAsync(buffer);
        return buffer.ToArray();
    }

    internal static int QueryInt(HttpRequest request, string name, int fallback) =>
        int.TryParse(request.Query[name], out var value) ? value : fallback;
}
