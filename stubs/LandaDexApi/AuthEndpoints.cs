namespace LandaDexApi;

/// <summary>Login, password reset, session, refresh, logout, activation, fiscal document, VIN permission, quota, maintenance and version.</summary>
internal static class AuthEndpoints
{
    internal static void Map(WebApplication app)
    {
        var store = app.Services.GetRequiredService<ApiStore>();
        var v1 = app.MapGroup("/api/v1");
        var auth = app.MapGroup("/api/v1").RequireBearer();

        v1.MapGet("/maintenance/status/", () =>
            Results.Json(new { maintenance_mode = store.MaintenanceMode, message = store.MaintenanceMessage }));

        v1.MapGet("/version/", () => Results.Json(new { version = store.RequiredVersion }));

        // The licence server always refuses: the right password gets license_valid:false, an error naming the licence and no tokens.
        v1.MapPost("/auth/login/", async (HttpRequest request) =>
        {
            var fields = await Http.ReadFields(request);
            var account = store.CheckPassword(fields["email"], fields["password"]);
            if (account == null)
                return Results.Json(new { error = "Credenciais invalidas" }, statusCode: 401);
            return Results.Json(new Dictionary<string, object?>
            {
                ["license_valid"] = false,
                ["error"] = "Licenca nao encontrada para esta conta",
                ["email"] = account.Email,
                ["cpf_required"] = false,
                ["machine_id"] = null,
                ["valid_until"] = null,
                ["PlanCategory"] = null,
                ["consulta_vin_kolhosniki_allowed"] = false,
                ["consulta_vin_partslink24_allowed"] = false,
            });
        });

        // "Esqueci minha senha": the stand-in sends no mail; it records the request of a registered account and answers
        // every e-mail alike.
        app.MapGet("/accounts/password_reset/", () => ResetPage(null));

        app.MapPost("/accounts/password_reset/", async (HttpRequest request) =>
        {
            var email = (await Http.ReadFields(request))["email"];
            if (email == null)
                return ResetPage("Informe o seu e-mail.");
            if (store.FindAccount(email) is { } account)
                lock (store.Gate)
                    store.PasswordResets.Add(new PasswordReset(account.Email, DateTimeOffset.UtcNow));
            return Page("<p>Se o e-mail estiver cadastrado, as instrucoes para redefinir a senha foram enviadas.</p>");
        });

        // Machine activation is the licence server's: refused.
        v1.MapPost("/client/register/", () =>
            Results.Json(new { error = "Ativacao indisponivel: licenca nao encontrada" }, statusCode: 403));

        v1.MapPost("/auth/refresh/", async (HttpRequest request) =>
        {
            var access = store.Refresh((await Http.ReadFields(request))["refresh"]);
            return access == null
                ? Results.Json(new { detail = "Refresh token invalido ou expirado" }, statusCode: 401)
                : Results.Json(new { access });
        });

        app.MapGroup("/api/auth").RequireBearer().MapPost("/logout/", (HttpContext context) =>
        {
            store.EndSession(Http.SessionOf(context));
            return Results.Json(new { success = true });
        });

        auth.MapGet("/auth/session/", (HttpContext context) =>
        {
            var session = Http.SessionOf(context);
            var account = session.Account;
            return Results.Json(new Dictionary<string, object?>
            {
                ["valid"] = true,
                ["cpf_required"] = !account.HasDocument,
                ["email"] = account.Email,
                ["machine_id"] = session.MachineId,
                ["valid_until"] = session.ValidUntil.ToString("yyyy-MM-dd"),
                ["PlanCategory"] = account.PlanCategory,
                ["consulta_vin_kolhosniki_allowed"] = account.Profile.IsStaff,
                ["consulta_vin_partslink24_allowed"] = account.Profile.IsStaff,
            });
        });

        auth.MapPost("/client/update-cpf/", async (HttpContext context) =>
        {
            var fields = await Http.ReadFields(context.Request);
            var documento = fields["documento"];
            if (documento == null)
                return Http.Error(400, "Documento obrigatorio");
            var profile = Http.AccountOf(context).Profile;
            lock (store.Gate)
            {
                if (documento.Count(char.IsDigit) == 14)
                    profile.Cnpj = documento;
                else
                    profile.Cpf = documento;
                // Address fields go to the profile's fiscal_* fields; empty ones leave the stored values.
                foreach (var key in new[] { "cep", "logradouro", "numero", "complemento", "bairro", "cidade", "cidade_ibge", "estado" })
                    if (fields[key] != null)
                        ClientAreaEndpoints.SetText(profile, "fiscal_" + key, fields[key]);
                profile.UpdatedAt = DateTimeOffset.UtcNow;
            }
            return Results.Json(new { success = true });
        });

        auth.MapGet("/auth/consulta-vin-allowed/", (HttpContext context) =>
            Results.Json(new { partslink24_allowed = Http.AccountOf(context).Profile.IsStaff }));

        auth.MapGet("/client/user-data/", (HttpContext context) =>
        {
            var (used, max) = store.Quota(Http.AccountOf(context));
            return Results.Json(new { daily_requests = used, max_requests_per_day = max });
        });
    }

    private static IResult ResetPage(string? message) => Page((message == null ? "" : $"<p>{message}</p>")
        + "<form method=\"post\"><input name=\"email\" type=\"email\"><button>Enviar</button></form>");

    private static IResult Page(string body) =>
        Results.Content($"<html><body><h1>Redefinir senha</h1>{body}</body></html>", "text/html");
}
