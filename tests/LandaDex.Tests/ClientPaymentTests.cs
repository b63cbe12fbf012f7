using LandaDex.Helpers;
using LandaDex.Models.ClientArea;
using Xunit;

namespace LandaDex.Tests;

[Collection(ApiCollection.Name)]
public class ClientPaymentTests
{
    private readonly ApiServer _server;

    public ClientPaymentTests(ApiServer server) => _server = server;

    [Fact]
    public async Task Pix_order_stays_unpaid_until_marked_paid_and_the_poller_then_reports_it_and_stops()
    {
        var area = await ClientAreaSession.SignInAsync(_server, "cliente@talbevio.test");

        var pix = await area.ApiService.GeneratePagarmePaymentAsync(2, "pagarme_pix");
        Assert.True(pix.Success, pix.ErrorMessage);
        Assert.StartsWith("000201", pix.QrCode);
        Assert.Equal(150.00m, pix.Amount);
        Assert.Equal(DateTimeKind.Utc, pix.ExpiresAt!.Value.Kind);
        Assert.InRange(pix.ExpiresAt.Value - DateTime.UtcNow, TimeSpan.FromMinutes(29), TimeSpan.FromMinutes(31));

        // What "Ver pagamento" reopens: the same order, its expiry in UTC as the expiration timer counts it.
        var ticket = await area.TicketDetails.GetTicketDetailsAsync(2);
        Assert.Equal((pix.OrderId, pix.QrCode, pix.ExpiresAt), (ticket.PaymentOrderId, ticket.PaymentQrCode, ticket.PaymentExpiresAt));
        Assert.Equal(DateTimeKind.Utc, ticket.PaymentExpiresAt!.Value.Kind);

        var unpaid = await area.ApiService.CheckPaymentStatusAsync(2);
        Assert.Equal((true, false, pix.OrderId, (DateTime?)null), (unpaid.Success, unpaid.Paid, unpaid.OrderId, unpaid.PaidAt));

        var seen = new List<PaymentStatusResult>();
        var poller = new PaymentStatusPoller(1, 10);
        await poller.StartPollingAsync(() => area.ApiService.CheckPaymentStatusAsync(2), result =>
        {
            seen.Add(result);
            if (seen.Count == 1)
                _server.Store.MarkOrderPaid(pix.OrderId!);
        });

        Assert.Equal(2, seen.Count);
        Assert.False(seen[0].Paid);
        Assert.True(seen[1].Success && seen[1].Paid && seen[1].PaidAt.HasValue);
        Assert.False(poller.IsRunning);
    }

    [Fact]
    public async Task Staff_reading_of_a_ticket_after_a_pix_order_has_its_payment_status_and_provider()
    {
        var client = await ClientAreaSession.SignInAsync(_server, "cliente@talbevio.test");
        await client.ApiService.GeneratePagarmePaymentAsync(2, "pagarme_pix");
        var order = await client.ApiService.CheckPaymentStatusAsync(2);

        var staff = await ClientAreaSession.SignInAsync(_server, "staff@talbevio.test");
        var ticket = await staff.TicketDetails.GetTicketDetailsAsync(2);

        Assert.NotNull(order.Status);
        Assert.Equal((order.OrderId, order.Status, "pagarme_pix"), (ticket.PaymentOrderId, ticket.PaymentStatus, ticket.PaymentProvider));
    }

    [Fact]
    public async Task Payment_of_an_unknown_ticket_fails_with_the_server_message()
    {
        var area = await ClientAreaSession.SignInAsync(_server, "cliente@talbevio.test");

        var generated = await area.ApiService.GeneratePagarmePaymentAsync(999999, "pagarme_pix");
        var status = await area.ApiService.CheckPaymentStatusAsync(999999);

        Assert.False(generated.Success);
        Assert.Contains("Chamado nao encontrado", generated.ErrorMessage);
        Assert.False(status.Success);
        Assert.Contains("Chamado nao encontrado", status.ErrorMessage);
    }
}
