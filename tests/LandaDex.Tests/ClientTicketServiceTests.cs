using LandaDex.Models.ClientArea;
using Xunit;

namespace LandaDex.Tests;

[Collection(ApiCollection.Name)]
public class ClientTicketServiceTests
{
    private readonly ApiServer _server;

    public ClientTicketServiceTests(ApiServer server) => _server = server;

    [Fact]
    public async Task Created_ticket_carries_its_form_fields_into_the_details()
    {
        var area = await ClientAreaSession.SignInAsync(_server, "cliente@talbevio.test");

        var created = await area.Tickets.CreateTicketAsync(new ClientServiceRequest
        {
            ServiceId = "PROGRAMACAO_VW_Motor", CarBrand = "VW", CarModel = "Polo", CarYear = 2020, ModuleType = "Motor",
            PartNumber = "04C906025", ChassisVin = "9BWAG45U0LT000002", AnydeskId = "1455912345",
            DtcCodes = new[] { "P0300", "P0171" }, ScheduleDate = "2025-12-20", ScheduleTime = "09:30",
            Description = "Falha de ignicao no cilindro 1",
        });

        Assert.NotNull(created);
        Assert.Equal(ClientTicketStatus.Open, created!.Status);
        var detail = await area.TicketDetails.GetTicketDetailsAsync(created.Id);
        Assert.Equal("Falha de ignicao no cilindro 1", detail.Description);
        Assert.Equal(("VW", "Polo", "Motor", "04C906025", "1455912345"),
            (detail.CarBrand, detail.CarModel, detail.ModuleType, detail.PartNumber, detail.AnydeskId));
        Assert.Equal("P0300, P0171", detail.DtcCodes);
        Assert.Equal(new DateTime(2025, 12, 20, 9, 30, 0), detail.ScheduleAt);
    }

    [Fact]
    public async Task Files_in_the_create_request_are_uploaded_to_the_new_ticket()
    {
        var area = await ClientAreaSession.SignInAsync(_server, "cliente@talbevio.test");
        var files = new List<string>();
        foreach (var name in new[] { "dump.bin", "foto.png" })
        {
            files.Add(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + name));
            await File.WriteAllBytesAsync(files[^1], new byte[] { 1, 2, 3 });
        }

        var created = await area.Tickets.CreateTicketAsync(new ClientServiceRequest { Description = "Com anexos", Attachments = files });

        var detail = await area.TicketDetails.GetTicketDetailsAsync(created!.Id);
        Assert.Equal(files.Select(Path.GetFileName), detail.Attachments.Select(a => a.FileName));
        files.ForEach(File.Delete);
    }

    [Fact]
    public async Task My_tickets_come_a_page_at_a_time_filtered_by_status_and_by_search()
    {
        var area = await ClientAreaSession.SignInAsync(_server, "cliente@talbevio.test");
        var word = "busca" + Guid.NewGuid().ToString("N")[..8];
        var mine = await area.Tickets.CreateTicketAsync(new ClientServiceRequest { Description = "Chamado " + word });

        var first = await area.Tickets.GetMyTicketsAsync(1, 1);
        var second = await area.Tickets.GetMyTicketsAsync(2, 1);
        Assert.Single(first);
        Assert.Single(second);
        Assert.NotEqual(first[0].Id, second[0].Id);

        var open = await area.Tickets.GetMyTicketsAsync(1, 100, "ABERTO");
        Assert.Contains(open, t => t.Id == 1);
        Assert.DoesNotContain(open, t => t.Id == 2);
        Assert.All(open, t => Assert.Equal(ClientTicketStatus.Open, t.Status));
        var byStatus = await area.Tickets.GetTicketsByStatusAsync(ClientTicketStatus.Open, 1, 100);
        Assert.Equal(open.Select(t => t.Id), byStatus.Select(t => t.Id));

        Assert.Equal(mine!.Id, Assert.Single(await area.Tickets.GetMyTicketsAsync(1, 20, search: word)).Id);
        Assert.Equal(mine.Id, Assert.Single(await area.Tickets.SearchTicketsAsync(word)).Id);
    }

    [Fact]
    public async Task Staff_reads_every_account_tickets_through_the_admin_path()
    {
        var area = await ClientAreaSession.SignInAsync(_server, "staff@talbevio.test");

        Assert.True(area.CurrentUser.IsStaff);
        Assert.Contains(await area.Tickets.GetMyTicketsAsync(1, 100), t => t.Id == 3);
        Assert.Equal(ClientTicketStatus.Cancelled, (await area.TicketDetails.GetTicketDetailsAsync(3)).Status);
    }

    [Fact]
    public async Task An_existing_ticket_is_read_by_its_id()
    {
        var area = await ClientAreaSession.SignInAsync(_server, "cliente@talbevio.test");

        var ticket = await area.Tickets.GetMyTicketAsync(1);

        Assert.Equal((1, "Programacao TCM - VW Golf"), (ticket!.Id, ticket.Title));
    }

    [Fact]
    public async Task A_bad_token_leaves_the_ticket_list_empty()
    {
        var area = await ClientAreaSession.SignInWithTokenAsync("token-invalido");

        Assert.Empty(await area.Tickets.GetMyTicketsAsync());
    }
}
