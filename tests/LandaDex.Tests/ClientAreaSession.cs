using System.Reflection;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.State;
using LandaDex.Models.ClientArea.Services;

namespace LandaDex.Tests;

/// <summary>
/// The client area as InitializeAsync leaves it, for a session the test opened in the stand-in's store: the Windows token
/// store is not there, so the token goes where ConfigureAuthenticationAsync puts it (ClientAuthService.SetToken, which
/// hands it to ClientApiService), and the profile is loaded by the area's own RefreshUserDataAsync.
/// </summary>
internal static class ClientAreaSession
{
    public static async Task<ClientAreaService> SignInAsync(ApiServer server, string email) =>
        await SignInWithTokenAsync(server.Store.CreateSession(email, "machine-client-area"));

    public static async Task<ClientAreaService> SignInWithTokenAsync(string token)
    {
        var area = new ClientAreaService(new AuthService(new StateManager()));
        var auth = (ClientAuthService)typeof(ClientAreaService)
            .GetField("_authService", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(area)!;
        auth.SetToken(token, DateTime.Now.AddHours(1));
        await area.RefreshUserDataAsync();
        return area;
    }
}
