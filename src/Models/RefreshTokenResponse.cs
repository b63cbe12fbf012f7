/*
 * Two nullable strings that carry a replacement access token and refresh token.
 */
#nullable enable
namespace LandaDex.Models;

public class RefreshTokenResponse
{
    public string? new_token { get; set; }
    public string? new_refresh_token { get; set; }
}
