using System.IO.Compression;
using System.Text;

namespace LandaDexApi;

/// <summary>File work (FileUploadService, ApiValidationService). Each call that does work spends one daily request.</summary>
internal static class FileEndpoints
{
    internal static void Map(WebApplication app)
    {
        var store = app.Services.GetRequiredService<ApiStore>();
        var files = app.MapGroup("/api/v1/files").RequireBearer();

        // The licence pre-check of file work: always refused.
        files.MapPost("/pre-validate/", () => Results.Json(new { error = "Licenca invalida para esta operacao" }, statusCode: 403));

        files.MapPost("/powershift/", StandInFile(store, "powershift", ["carro", "motor", "ano"]));
        files.MapPost("/powershift-db/", StandInFile(store, "powershift-db", ["filename"]));
        files.MapPost("/gm/", StandInFile(store, "gm", ["carro", "motor", "ingestion_type"], ["vin", "dados_categoria_operacao"], ["EEPROM.bin", "Micro.bin"]));

        files.MapPost("/upload/", async (HttpContext context) =>
        {
            if (!context.Request.HasFormContentType)
                return Http.Error(400, "Envie multipart/form-data");
            var form = await context.Request.ReadFormAsync();
            var ingestionType = form["ingestion_type"].ToString().Trim();
            if (ingestionType.Length == 0 || form.Files.GetFile("file") == null)
                return Http.Error(400, "Campos ingestion_type e file sao obrigatorios");
            var account = Http.AccountOf(context);
            if (!store.TrySpendRequest(account))
                return QuotaSpent();
            var received = new List<UploadedFile>();
            foreach (var file in form.Files)
                received.Add(new UploadedFile(file.Name, file.FileName, await Http.ReadAll(file)));
            return Results.Json(new { success = true, upload_id = store.AddUpload(account.Email, ingestionType, received, form["vin"].FirstOrDefault()) });
        });
    }

    /// <summary>The handler of a call that answers a file (Powershift, Powershift database), or a zip of the named files (GM).</summary>
    private static Func<HttpContext, Task<IResult>> StandInFile(ApiStore store, string kind, string[] required, string[]? optional = null,
        string[]? zipped = null) =>
        async context =>
        {
            // The stand-in can't make real calibration files: it answers a small text file naming what was asked
            // (one such file per name in a zip, for GM's EEPROM and Micro).
            var fields = await Http.ReadFields(context.Request);
            if (required.Any(key => fields[key] == null))
                return Http.Error(400, "Campos obrigatorios: " + string.Join(", ", required));
            if (!store.TrySpendRequest(Http.AccountOf(context)))
                return QuotaSpent();
            var text = new StringBuilder($"TALBEVIO stand-in file ({kind}), not a real calibration\n");
            foreach (var key in required.Concat(optional ?? []))
                text.Append($"{key}: {fields[key]}\n");
            if (zipped == null)
                return Results.Bytes(Encoding.UTF8.GetBytes(text.ToString()), "application/octet-stream");
            using var zip = new MemoryStream();
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create))
                foreach (var name in zipped)
                    using (var entry = archive.CreateEntry(name).Open())
                        entry.Write(Encoding.UTF8.GetBytes($"{name}\n{text}"));
            return Results.Bytes(zip.ToArray(), "application/zip");
        };

    private static IResult QuotaSpent() => Results.Json(new { error = "Cota diaria esgotada" }, statusCode: 429);
}
