/*
 * Defines the authentication contract and the result objects its calls return. Each async
 * operation reports back through an AuthResult, whose AuthErrorType says why a call failed. State
 * changes are announced with both the old and the new AuthState. The Needs flags give a caller a
 * ready test for the three error types that have their own flag.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using LandaDex.CoreServices.State;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;

namespace LandaDex.CoreServices.Authentication;

public interface IAuthService
{
    AuthState CurrentState { get; }
    bool IsAuthenticated { get; }
    string? UserEmail { get; }
    string? UserName { get; }
    bool ConsultaVinKolhosnikiAllowed { get; }
    bool ConsultaVinPartslink24Allowed { get; }
    Task<AuthResult> CheckAuthenticationAsync();
    Task<AuthResult> LoginAsync(string email, string password);
    Task<AuthResult> ValidateSessionAsync();
    Task<AuthResult> RegisterMachineIdAsync(string? email = null);
    Task<bool> UpdateCpfAsync(string documento);
    Task<bool> UpdateCpfAsync(string documento, string? cep, string? logradouro, string? numero, string? complemento, string? bairro, string? cidade, string? cidadeIbge, string? estado);
    Task<AuthResult> RefreshTokenAsync();
    Task LogoutAsync();
    event EventHandler<AuthStateChangedEventArgs>? AuthStateChanged;
}

public class AuthStateChangedEventArgs : EventArgs
{
    public AuthState OldState { get; set; }
    public AuthState NewState { get; set; }

    public AuthStateChangedEventArgs(AuthState oldState, AuthState newState)
    {
        OldState = oldState;
        NewState = newState;
    }
}

public class AuthResult
{
    public bool Success { get; set; }
    public string? ErrorMessage { get; set; }
    public AuthErrorType ErrorType { get; set; }
    public AuthState? AuthState { get; set; }
    /// <summary>
    /// Each Needs flag is true only when the call failed with its matching error type. For example,
    /// CreateError with AuthErrorType.NoToken gives NeedsLogin true and the other two false. An
    /// ExpiredToken failure sets none of them.
    /// </summary>
    public bool NeedsLogin => !Success && ErrorType == AuthErrorType.NoToken;
    public bool NeedsMachineIdLink => !Success && ErrorType == AuthErrorType.NoMachineId;
    public bool NeedsCpf => !Success && ErrorType == AuthErrorType.CpfRequired;
    public string? UserEmail { get; set; }

    /// <summary>
    /// Neither factory sets UserEmail. On success ErrorMessage stays null, and on error AuthState
    /// stays null. A success always carries ErrorType None.
    /// </summary>
    public static AuthResult CreateSuccess(LandaDex.CoreServices.Authentication.AuthState state)
    {
        return new AuthResult { Success = true, AuthState = state, ErrorType = AuthErrorType.None };
    }

    public static AuthResult CreateError(string message, AuthErrorType errorType)
    {
        return new AuthResult { Success = false, ErrorMessage = message, ErrorType = errorType };
    }
}

public enum AuthErrorType
{
    None,
    NoToken,
    InvalidToken,
    ExpiredToken,
    NoMachineId,
    ServerBindingLost,
    InvalidMachineId,
    CpfRequired,
    NetworkError,
    ServerError,
    InvalidCredentials,
    Unknown
}
