using System.Text;
using LandaDex.CoreServices;
using LandaDex.Models;
using LandaDex.ServicesInterfaces;
using Xunit;

namespace LandaDex.Tests;

[Collection(ApiCollection.Name)]
public class FileUploadServiceTests
{
    private readonly ApiServer _server;
    private readonly string _token;
    private readonly FileUploadService _files = new(new TempFolderDialogs());

    public FileUploadServiceTests(ApiServer server)
    {
        _server = server;
        _token = server.Store.CreateSession("cliente@talbevio.test", "machine-files");
        _files.SetAuthToken(_token);
    }

    private async Task<int> RequestsUsed() => (await new DataService().LoadUserDataAsync(_token, false))!.DailyRequests;

    private static async Task<int> QuotaNotifications(Func<Task> calls)
    {
        var count = 0;
        EventHandler counter = (_, _) => count++;
        QuotaUpdateService.QuotaConsumed += counter;
        try { await calls(); }
        finally { QuotaUpdateService.QuotaConsumed -= counter; }
        return count;
    }

    [Fact]
    public async Task Generated_files_come_back_for_the_request_and_each_spends_one_daily_request()
    {
        var before = await RequestsUsed();
        byte[]? powershift = null, database = null;
        var gm = false;

        var notified = await QuotaNotifications(async () =>
        {
            powershift = await _files.SendFieldsToBackend_Powershift("Focus", "2.0", 2014);
            database = await _files.SendField_PowershiftDb("AV6R-7J104-AB");
            gm = await _files.SendFilesToBackend_GM("2.8 Diesel 200Cv", "9BG148GP0LC000001", "S10", "6T_S10",
                new Dictionary<string, string> { ["Ano"] = "2020" });
        });

        Assert.Contains("carro: Focus\nmotor: 2.0\nano: 2014\n", Encoding.UTF8.GetString(powershift!));
        Assert.Contains("filename: AV6R-7J104-AB\n", Encoding.UTF8.GetString(database!));
        Assert.True(gm);
        Assert.Equal(before + 3, await RequestsUsed());
        Assert.Equal(3, notified);
    }

    [Fact]
    public async Task An_upload_reaches_the_server_with_its_ingestion_type_and_both_files()
    {
        var eeprom = Path.GetTempFileName();
        var micro = Path.GetTempFileName();
        var eepromBytes = Enumerable.Range(0, 32768).Select(i => (byte)i).ToArray();
        await File.WriteAllBytesAsync(eeprom, eepromBytes);
        await File.WriteAllBytesAsync(micro, [1, 2, 3]);
        var before = await RequestsUsed();

        Assert.True(await _files.SendOnlyFilesToBackend(ingestion_type: "mb_med17", eepromPath: eeprom, third: micro));

        var upload = _server.Store.Uploads.Last(u => u.IngestionType == "mb_med17");
        Assert.Equal("cliente@talbevio.test", upload.AccountEmail);
        Assert.Equal(["file", "third"], upload.Files.Select(f => f.FieldName));
        Assert.Equal(Path.GetFileName(eeprom), upload.Files[0].FileName);
        Assert.Equal(eepromBytes, upload.Files[0].Data);
        Assert.Equal([1, 2, 3], upload.Files[1].Data);
        Assert.Equal(before + 1, await RequestsUsed());
    }

    [Fact]
    public async Task An_upload_with_a_vin_reaches_the_server_with_that_vin()
    {
        var eeprom = Path.GetTempFileName();

        Assert.True(await _files.SendOnlyFilesToBackend("bmw_mevd17", eeprom, vin: "WBA3A5C50CF256651"));

        Assert.Equal("WBA3A5C50CF256651", _server.Store.Uploads.Last(u => u.IngestionType == "bmw_mevd17").Vin);
    }

    [Fact]
    public async Task Without_a_valid_session_the_file_work_fails_and_the_quota_bar_is_not_told()
    {
        var files = new FileUploadService(new TempFolderDialogs());
        files.SetAuthToken("token-desconhecido");
        var eeprom = Path.GetTempFileName();
        var uploads = _server.Store.Uploads.Count;

        var notified = await QuotaNotifications(async () =>
        {
            Assert.Null(await files.SendFieldsToBackend_Powershift("Focus", "2.0", 2014));
            Assert.False(await files.SendOnlyFilesToBackend("ford_u3000", eeprom));
        });

        Assert.Equal(0, notified);
        Assert.Equal(uploads, _server.Store.Uploads.Count);
    }

    [Fact]
    public async Task The_licence_pre_check_of_file_work_is_refused()
    {
        var validation = new ApiValidationService();
        validation.SetAuthToken(_token);

        Assert.False(await validation.PreValidateRequest("ford_u3000"));
    }

    /// <summary>The program's dialogs without WPF: the folder picker answers a new temporary folder.</summary>
    private sealed class TempFolderDialogs : IDialogService
    {
        public string? SelectFolder(string title) => Directory.CreateTempSubdirectory().FullName;
        public string? SelectFile(string title, string filter) => throw new NotSupportedException();
        public void ShowInfo(string message, string title) => throw new NotSupportedException();
        public void ShowError(string message, string title) => throw new NotSupportedException();
        public void ShowSuccess(string message, string title) => throw new NotSupportedException();
        public Task<bool> ConfirmAsync(string message, string title) => throw new NotSupportedException();
        public bool ShowClonadores(out bool is40KBSelected, out bool is1504KBSelected) => throw new NotSupportedException();
    }
}
