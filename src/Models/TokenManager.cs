/*
 * Reads, writes and deletes the access and refresh tokens as generic Windows Credential Manager
 * entries under two fixed target names, through the CredentialManagement library. Each token is
 * stored as the credential's password with local-computer persistence. Only the access-token
 * reader catches exceptions, so the other methods let failures reach the caller.
 */
using System;
using CredentialManagement;

namespace LandaDex.Models
{
    /// <summary>
    /// Armazenamento de tokens no Windows Credential Manager (sistema antigo)
    /// </summary>
    public static class TokenManager
    {
        private static string tokenTarget = "LandaDex_Token";
        private static string refreshTokenTarget = "LandaDex_RefreshToken";

        public static string? GetSavedTokenSecurely()
        {
            try
            {
                using (var credential = new Credential { Target = tokenTarget, Type = CredentialType.Generic })
                {
                    // Load returns false when no entry exists for the target, and that case maps
                    // to null.
                    return credential.Load() ? credential.Password : null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// This reader has no try/catch, unlike the access-token reader, so an error while loading
        /// propagates to the caller.
        /// </summary>
        public static string? GetSavedRefreshToken()
        {
            using (var credential = new Credential { Target = refreshTokenTarget, Type = CredentialType.Generic })
            {
                return credential.Load() ? credential.Password : null;
            }
        }

        public static void SaveTokenSecurely(string token)
        {
            using (var credential = new Credential
            {
                Target = tokenTarget,
                Type = CredentialType.Generic,
                Password = token,
                PersistanceType = PersistanceType.LocalComputer
            })
            {
                credential.Save();
            }
        }

        public static void SaveRefreshTokenSecurely(string refreshToken)
        {
            using (var credential = new Credential
            {
                Target = refreshTokenTarget,
                Type = CredentialType.Generic,
                Password = refreshToken,
                PersistanceType = PersistanceType.LocalComputer
            })
            {
                credential.Save();
            }
        }

        public static void DeleteToken()
        {
            // The entry is found by target and generic type alone, so no password is needed to
            // delete it.
            new Credential { Target = tokenTarget, Type = CredentialType.Generic }.Delete();
        }

        public static void DeleteRefreshToken()
        {
            new Credential { Target = refreshTokenTarget, Type = CredentialType.Generic }.Delete();
        }
    }
}
