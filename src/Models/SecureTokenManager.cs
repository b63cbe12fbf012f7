using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using System;

namespace LandaDex.Models
{
    /// <summary>
    /// Gerenciador seguro de tokens usando Windows Registry com criptografia DPAPI
    /// Este método é mais confiável que Windows Credential Manager e funciona corretamente em aplicações desktop
    /// </summary>
    public static class SecureTokenManager
    {
        /// <summary>
        /// Values live under this key in HKEY_CURRENT_USER as Base64 DPAPI ciphertext, one value
        /// name per item below.
        /// </summary>
        private const string REGISTRY_KEY_PATH = @"SOFTWARE\Talbevio\Tokens";
        private const string ACCESS_TOKEN_KEY = "AccessToken";
        private const string REFRESH_TOKEN_KEY = "RefreshToken";
        private const string MACHINE_ID_KEY = "MachineId";

        /// <summary>
        /// Salva o token de acesso de forma segura no Windows Registry
        /// </summary>
        /// <param name="token">Token de acesso</param>
        public static void SaveAccessToken(string token)
        {
            // Getters return null on any failure. Savers and ClearAllTokens rethrow as a plain
            // Exception that carries only the inner message.
            try
            {
                var encryptedToken = EncryptData(token);
                SaveToRegistry(ACCESS_TOKEN_KEY, encryptedToken);
            }
            catch (Exception ex)
            {
                throw new Exception($"Erro ao salvar token de acesso: {ex.Message}");
            }
        }

        /// <summary>
        /// Salva o refresh token de forma segura no Windows Registry
        /// </summary>
        /// <param name="refreshToken">Refresh token</param>
        public static void SaveRefreshToken(string refreshToken)
        {
            try
            {
                var encryptedRefreshToken = EncryptData(refreshToken);
                SaveToRegistry(REFRESH_TOKEN_KEY, encryptedRefreshToken);
            }
            catch (Exception ex)
            {
                throw new Exception($"Erro ao salvar refresh token: {ex.Message}");
            }
        }

        /// <summary>
        /// Recupera o token de acesso do Registry de forma segura
        /// </summary>
        /// <returns>Token de acesso ou null se não encontrado</returns>
        public static string? GetAccessToken()
        {
            try
            {
                var encryptedToken = GetFromRegistry(ACCESS_TOKEN_KEY);
                // A stored empty string reads as null. Saving an empty token is written as "", so
                // it later looks the same as never saving one.
                if (string.IsNullOrEmpty(encryptedToken))
                    return null;

                return DecryptData(encryptedToken);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Recupera o refresh token do Registry de forma segura
        /// </summary>
        /// <returns>Refresh token ou null se não encontrado</returns>
        public static string? GetRefreshToken()
        {
            try
            {
                var encryptedRefreshToken = GetFromRegistry(REFRESH_TOKEN_KEY);
                if (string.IsNullOrEmpty(encryptedRefreshToken))
                    return null;

                return DecryptData(encryptedRefreshToken);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Salva o Machine ID de forma segura
        /// </summary>
        /// <param name="machineId">Machine ID</param>
        public static void SaveMachineId(string machineId)
        {
            try
            {
                var encryptedMachineId = EncryptData(machineId);
                SaveToRegistry(MACHINE_ID_KEY, encryptedMachineId);
            }
            catch (Exception ex)
            {
                throw new Exception($"Erro ao salvar Machine ID: {ex.Message}");
            }
        }

        /// <summary>
        /// Recupera o Machine ID do Registry
        /// </summary>
        /// <returns>Machine ID ou null se não encontrado</returns>
        public static string? GetMachineId()
        {
            try
            {
                var encryptedMachineId = GetFromRegistry(MACHINE_ID_KEY);
                if (string.IsNullOrEmpty(encryptedMachineId))
                    return null;

                return DecryptData(encryptedMachineId);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Remove todos os tokens do Registry
        /// </summary>
        public static void ClearAllTokens()
        {
            try
            {
                DeleteFromRegistry(ACCESS_TOKEN_KEY);
                DeleteFromRegistry(REFRESH_TOKEN_KEY);
                // The machine ID is deleted along with both tokens. Values already missing are
                // ignored, and a missing key makes this a no-op.
                DeleteFromRegistry(MACHINE_ID_KEY);
            }
            catch (Exception ex)
            {
                throw new Exception($"Erro ao limpar tokens: {ex.Message}");
            }
        }

        /// <summary>
        /// Verifica se existem tokens no Registry
        /// </summary>
        /// <returns>True se existem tokens</returns>
        public static bool HasStoredTokens()
        {
            try
            {
                var accessToken = GetFromRegistry(ACCESS_TOKEN_KEY);
                var refreshToken = GetFromRegistry(REFRESH_TOKEN_KEY);
                // Checks only that both ciphertexts are present, not that they decrypt, so this
                // can be true while the getters return null.
                return !string.IsNullOrEmpty(accessToken) && !string.IsNullOrEmpty(refreshToken);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Método de compatibilidade com o sistema antigo (Windows Credential Manager)
        /// Este método remove os tokens do sistema antigo
        /// </summary>
        public static void ClearOldWindowsCredentialManagerTokens()
        {
            // Type.GetType with a bare type name searches only the calling assembly and the core
            // library, so a TokenManager in another assembly is not found and nothing is deleted.
            // Exceptions thrown inside the invoked methods arrive wrapped in
            // TargetInvocationException and are swallowed below.
            try
            {
                // Usar reflection para chamar métodos estáticos sem importar o namespace
                var tokenManagerType = Type.GetType("LandaDex.Models.TokenManager");
                if (tokenManagerType != null)
                {
                    var deleteTokenMethod = tokenManagerType.GetMethod("DeleteToken", 
                        System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);
                    var deleteRefreshTokenMethod = tokenManagerType.GetMethod("DeleteRefreshToken", 
                        System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static);

                    deleteTokenMethod?.Invoke(null, null);
                    deleteRefreshTokenMethod?.Invoke(null, null);
                }
            }
            catch (Exception)
            {
                // Ignorar erros do sistema antigo
            }
        }

        #region Métodos Privados

        /// <summary>
        /// Criptografa dados usando Windows DPAPI
        /// </summary>
        private static string EncryptData(string data)
        {
            if (string.IsNullOrEmpty(data))
                return string.Empty;

            try
            {
                // CurrentUser scope plus the entropy means decryption needs this Windows user with
                // the same machine and user names. Renaming either one makes stored values
                // unreadable, and the getters then return null.
                byte[] dataBytes = Encoding.UTF8.GetBytes(data);

                // Usar Windows Data Protection API (DPAPI)
                byte[] encryptedBytes = ProtectedData.Protect(dataBytes, GetEntropy(), DataProtectionScope.CurrentUser);
                return Convert.ToBase64String(encryptedBytes);
            }
            catch (Exception ex)
            {
                throw new Exception($"Erro ao criptografar dados: {ex.Message}");
            }
        }

        /// <summary>
        /// Descriptografa dados usando Windows DPAPI
        /// </summary>
        private static string DecryptData(string encryptedData)
        {
            if (string.IsNullOrEmpty(encryptedData))
                return string.Empty;

            try
            {
                byte[] encryptedBytes = Convert.FromBase64String(encryptedData);

                // Usar Windows Data Protection API (DPAPI); dados gravados antes ainda usam a entropy com a versão do Windows
                byte[] decryptedBytes;
                // The current entropy is tried first, and only a CryptographicException triggers
                // the second attempt with the OS version appended. If both attempts fail, the
                // second exception is wrapped below.
                try { decryptedBytes = ProtectedData.Unprotect(encryptedBytes, GetEntropy(), DataProtectionScope.CurrentUser); }
                catch (CryptographicException) { decryptedBytes = ProtectedData.Unprotect(encryptedBytes, GetEntropy(true), DataProtectionScope.CurrentUser); }
                return Encoding.UTF8.GetString(decryptedBytes);
            }
            catch (Exception ex)
            {
                throw new Exception($"Erro ao descriptografar dados: {ex.Message}");
            }
        }

        /// <summary>
        /// Gera entropy específica para o usuário/máquina atual
        /// </summary>
        private static byte[] GetEntropy(bool includeOsVersion = false)
        {
            // Entropy única baseada no usuário e máquina (sem a versão do Windows, que muda nas atualizações)
            var entropy = $"Talbevio_{Environment.MachineName}_{Environment.UserName}" + (includeOsVersion ? $"_{Environment.OSVersion}" : "");
            // For machine HOST and user USER this gives "<prefix>_HOST_USER". With the flag set,
            // "_" and the text of Environment.OSVersion are appended.
            return Encoding.UTF8.GetBytes(entropy);
        }

        /// <summary>
        /// Salva dados no Registry
        /// </summary>
        private static void SaveToRegistry(string keyName, string encryptedData)
        {
            try
            {
                // CreateSubKey opens the key writable if it exists and creates it otherwise.
                using var registryKey = Registry.CurrentUser.CreateSubKey(REGISTRY_KEY_PATH);
                registryKey?.SetValue(keyName, encryptedData, RegistryValueKind.String);
            }
            catch (Exception ex)
            {
                throw new Exception($"Erro ao salvar no Registry: {ex.Message}");
            }
        }

        /// <summary>
        /// Recupera dados do Registry
        /// </summary>
        private static string? GetFromRegistry(string keyName)
        {
            try
            {
                // The key is opened read-only, and a missing key or value yields null rather than
                // an exception.
                using var registryKey = Registry.CurrentUser.OpenSubKey(REGISTRY_KEY_PATH);
                return registryKey?.GetValue(keyName)?.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception($"Erro ao recuperar do Registry: {ex.Message}");
            }
        }

        /// <summary>
        /// Remove dados do Registry
        /// </summary>
        private static void DeleteFromRegistry(string keyName)
        {
            try
            {
                // A writable open is required for DeleteValue. If the key is missing, deletion is
                // skipped.
                using var registryKey = Registry.CurrentUser.OpenSubKey(REGISTRY_KEY_PATH, true);
                registryKey?.DeleteValue(keyName, false);
            }
            catch (Exception ex)
            {
                throw new Exception($"Erro ao remover do Registry: {ex.Message}");
            }
        }

        #endregion
    }
}
