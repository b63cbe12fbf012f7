using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.State;
using Xunit;

namespace LandaDex.Tests;

[Collection(ApiCollection.Name)]
public class AuthServiceTests
{
    public AuthServiceTests(ApiServer server)
    {
    }

    [Fact]
    public async Task Login_with_a_wrong_password_answers_invalid_credentials()
    {
        var auth = new AuthService(new StateManager());

        var result = await auth.LoginAsync("cliente@talbevio.test", "senha-errada");

        Assert.False(result.Success);
        Assert.Equal(AuthErrorType.InvalidCredentials, result.ErrorType);
        Assert.Equal("Credenciais invalidas", result.ErrorMessage);
    }

    [Fact]
    public async Task Login_with_the_right_password_stops_at_the_licence_and_keeps_no_token()
    {
        var auth = new AuthService(new StateManager());

        var result = await auth.LoginAsync("cliente@talbevio.test", "Cliente@123");

        Assert.False(result.Success);
        Assert.Equal(AuthErrorType.InvalidCredentials, result.ErrorType);
        Assert.Equal("Licenca nao encontrada para esta conta", result.ErrorMessage);
        Assert.False(auth.IsAuthenticated);
        Assert.Null(auth.CurrentState.AccessToken);
    }

    [Fact]
    public void Auth_section_is_persisted_without_tokens_and_loaded_back()
    {
        var state = new StateManager();
        state.SetAuthState(new AuthState
        {
            IsAuthenticated = true,
            Email = "cliente@talbevio.test",
            AccessToken = "segredo-de-acesso",
            RefreshToken = "segredo-de-renovacao"
        });

        var loaded = new StateManager();
        loaded.LoadState();
        Assert.True(loaded.Auth.IsAuthenticated);
        Assert.Equal("cliente@talbevio.test", loaded.Auth.Email);
        Assert.Null(loaded.Auth.AccessToken);
        Assert.Null(loaded.Auth.RefreshToken);
    }
}
