using LandaDex.Models.ClientArea;
using LandaDex.Models.ClientArea.Services;
using Xunit;

namespace LandaDex.Tests;

[Collection(ApiCollection.Name)]
public class ClientTicketDetailServiceTests
{
    private readonly ApiServer _server;

    public ClientTicketDetailServiceTests(ApiServer server) => _server = server;

    [Fact]
    public async Task Details_bring_the_visible_comments_the_attachments_and_the_status_history()
    {
        var area = await ClientAreaSession.SignInAsync(_server, "cliente@talbevio.test");

        var ticket = await area.TicketDetails.GetTicketDetailsAsync(2);

        Assert.Equal("Clonagem ECU - Fiat Toro", ticket.Title);
        Assert.Equal(150.00m, ticket.PaymentAmount);
        Assert.Contains(ticket.Comments, c => c.Id == 12 && c.AuthorEmail == "staff@talbevio.test");
        Assert.DoesNotContain(ticket.Comments, c => c.Id == 13);
        var attachment = Assert.Single(ticket.Attachments);
        Assert.Equal(("orcamento.txt", "/api/v1/tickets/2/attachments/22/"), (attachment.FileName, attachment.FileUrl));
        Assert.Equal(
            new[] { (ClientTicketStatus.Open, ClientTicketStatus.Open), (ClientTicketStatus.Open, ClientTicketStatus.WaitingForAdmin),
                    (ClientTicketStatus.WaitingForAdmin, ClientTicketStatus.WaitingForCustomer) },
            ticket.StatusHistory.Take(3).Select(h => (h.OldStatus, h.NewStatus)));
    }

    [Fact]
    public async Task Added_comment_is_answered_back_and_listed_with_the_ticket_comments()
    {
        var area = await ClientAreaSession.SignInAsync(_server, "cliente@talbevio.test");
        var message = "Acesso liberado " + Guid.NewGuid().ToString("N")[..8];

        var comment = await area.TicketDetails.AddCommentAsync(1, new CreateTicketCommentRequest { Message = message });

        Assert.Equal((message, "cliente@talbevio.test", false), (comment.Message, comment.AuthorEmail, comment.IsInternal));
        Assert.Contains(await area.TicketDetails.GetTicketCommentsAsync(1), c => c.Id == comment.Id && c.Message == message);
    }

    [Fact]
    public async Task Uploaded_attachment_downloads_as_the_same_bytes()
    {
        var area = await ClientAreaSession.SignInAsync(_server, "cliente@talbevio.test");
        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bin");
        var bytes = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
        await File.WriteAllBytesAsync(path, bytes);

        var uploaded = Assert.Single(await area.TicketDetails.UploadAttachmentsAsync(1, new List<string> { path }, "Dump da EEPROM"));

        Assert.Equal((Path.GetFileName(path), 256L), (uploaded.FileName, uploaded.FileSize));
        Assert.Contains(await area.TicketDetails.GetTicketAttachmentsAsync(1), a => a.Id == uploaded.Id);
        Assert.Equal(bytes, await area.TicketDetails.DownloadAttachmentAsync(1, uploaded.Id));
        File.Delete(path);
    }

    [Fact]
    public void Ticket_page_config_is_read_from_its_file_once_the_service_exists()
    {
        var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Talbevio", "ticket_detail_config.json");
        var saved = File.Exists(path) ? File.ReadAllText(path) : null;
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllText(path, System.Text.Json.JsonSerializer.Serialize(new TicketDetailPageConfig { MaxCommentLength = 2000 }));
        try
        {
            var config = new ClientTicketDetailConfigService(new ClientLoggingService());

            Assert.Equal(2000, config.GetCurrentConfig().MaxCommentLength);
        }
        finally
        {
            if (saved == null) File.Delete(path); else File.WriteAllText(path, saved);
        }
    }

    [Fact]
    public async Task Details_of_an_unknown_or_foreign_ticket_fail_as_not_found()
    {
        var area = await ClientAreaSession.SignInAsync(_server, "cliente@talbevio.test");

        var unknown = await Assert.ThrowsAsync<HttpRequestException>(() => area.TicketDetails.GetTicketDetailsAsync(999999));
        var foreign = await Assert.ThrowsAsync<HttpRequestException>(() => area.TicketDetails.GetTicketDetailsAsync(3));

        Assert.Contains("NotFound", unknown.Message);
        Assert.Contains("NotFound", foreign.Message);
    }
}
