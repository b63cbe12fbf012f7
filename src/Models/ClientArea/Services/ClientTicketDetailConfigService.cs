/*
 * Keeps the ticket detail page settings in one in-memory TicketDetailPageConfig and saves them as
 * indented JSON in a file under the user's ApplicationData folder. The constructor installs
 * defaults, then loads the file, which replaces the defaults when it parses to a non-null object.
 * Each setter changes one or two fields on that shared object, writes the whole object to disk,
 * and returns true, or false if saving threw. The in-memory change stays even when the write
 * fails. ValidateFile and ValidateComment check a local file or a comment text against the current
 * limits and report the reason through an out parameter.
 */
using System.IO;
using System.Text.Json;

namespace LandaDex.Models.ClientArea.Services
{
    /// <summary>
    /// Serviço para gerenciar configurações da página de detalhes do ticket
    /// </summary>
    public class ClientTicketDetailConfigService
    {
        private readonly ClientLoggingService _loggingService;
        /// <summary>
        /// Load and save both join this name to the same ApplicationData subfolder, so they read
        /// and write the same file.
        /// </summary>
        private const string ConfigFileName = "ticket_detail_config.json";
        /// <summary>
        /// GetCurrentConfig returns this same instance, so a caller's edits to it show up at once
        /// but reach disk only when a later setter or UpdateConfigAsync saves.
        /// </summary>
        private TicketDetailPageConfig _currentConfig;

        public ClientTicketDetailConfigService(ClientLoggingService loggingService)
        {
            _loggingService = loggingService;
            // Set first so _currentConfig is never null, even when no file exists or it cannot be
            // read.
            _currentConfig = GetDefaultConfig();
            // LoadConfigAsync contains no await, so it runs synchronously to completion here, and
            // the discard only drops an already-completed task.
            _ = LoadConfigAsync(); // Carregar já na construção, antes de qualquer leitura ou alteração
        }

        #region Métodos Públicos

        /// <summary>
        /// Obter configurações atuais
        /// </summary>
        public TicketDetailPageConfig GetCurrentConfig()
        {
            return _currentConfig;
        }

        /// <summary>
        /// Atualizar configurações
        /// </summary>
        public async Task<bool> UpdateConfigAsync(TicketDetailPageConfig newConfig)
        {
            try
            {
                // A null argument restores the defaults; otherwise the given object is stored by
                // reference, so later changes the caller makes to it affect this service.
                _currentConfig = newConfig ?? GetDefaultConfig();
                await SaveConfigAsync();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Resetar para configurações padrão
        /// </summary>
        public async Task<bool> ResetToDefaultAsync()
        {
            try
            {
                _currentConfig = GetDefaultConfig();
                await SaveConfigAsync();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Habilitar/desabilitar comentários
        /// </summary>
        public async Task<bool> SetCommentsEnabledAsync(bool enabled)
        {
            try
            {
                // The field changes before the save, so if saving throws, memory holds the new
                // value while the file keeps the old one.
                _currentConfig.EnableComments = enabled;
                await SaveConfigAsync();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Habilitar/desabilitar upload de arquivos
        /// </summary>
        public async Task<bool> SetFileUploadEnabledAsync(bool enabled)
        {
            try
            {
                _currentConfig.EnableFileUpload = enabled;
                await SaveConfigAsync();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Habilitar/desabilitar histórico de status
        /// </summary>
        public async Task<bool> SetStatusHistoryEnabledAsync(bool enabled)
        {
            try
            {
                _currentConfig.EnableStatusHistory = enabled;
                await SaveConfigAsync();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Habilitar/desabilitar ações administrativas
        /// </summary>
        public async Task<bool> SetAdminActionsEnabledAsync(bool enabled)
        {
            try
            {
                _currentConfig.EnableAdminActions = enabled;
                await SaveConfigAsync();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Configurar atualização automática de comentários
        /// </summary>
        public async Task<bool> SetAutoRefreshAsync(bool enabled, int intervalSeconds = 30)
        {
            try
            {
                _currentConfig.AutoRefreshComments = enabled;
                // The interval is stored as given, with no range limit.
                _currentConfig.AutoRefreshIntervalSeconds = intervalSeconds;
                await SaveConfigAsync();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Configurar tamanho máximo de arquivo
        /// </summary>
        public async Task<bool> SetMaxFileSizeAsync(int maxFileSizeMB)
        {
            try
            {
                // Clamped to 1–100 MB: 0 becomes 1, 250 becomes 100, and 25 stays 25.
                _currentConfig.MaxFileSizeMB = Math.Max(1, Math.Min(100, maxFileSizeMB));
                await SaveConfigAsync();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Configurar tipos de arquivo permitidos
        /// </summary>
        public async Task<bool> SetAllowedFileTypesAsync(string[] allowedTypes)
        {
            try
            {
                // Null restores the default list; an empty array is kept as is, and ValidateFile
                // then rejects every extension.
                _currentConfig.AllowedFileTypes = allowedTypes ?? new[] { ".jpg", ".jpeg", ".png", ".gif", ".pdf", ".doc", ".docx", ".txt", ".zip", ".rar" };
                await SaveConfigAsync();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Configurar tamanho máximo de comentário
        /// </summary>
        public async Task<bool> SetMaxCommentLengthAsync(int maxLength)
        {
            try
            {
                // Clamped to 100–5000 characters: 50 becomes 100, and 8000 becomes 5000.
                _currentConfig.MaxCommentLength = Math.Max(100, Math.Min(5000, maxLength));
                await SaveConfigAsync();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Configurar exibição de comentários internos
        /// </summary>
        public async Task<bool> SetShowInternalCommentsAsync(bool show)
        {
            try
            {
                _currentConfig.ShowInternalComments = show;
                await SaveConfigAsync();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Habilitar/desabilitar atualizações em tempo real
        /// </summary>
        public async Task<bool> SetRealTimeUpdatesAsync(bool enabled)
        {
            try
            {
                _currentConfig.EnableRealTimeUpdates = enabled;
                await SaveConfigAsync();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Validar arquivo para upload
        /// </summary>
        public bool ValidateFile(string filePath, out string? errorMessage)
        {
            errorMessage = null;

            try
            {
                // Existence is checked before FileInfo reads the length; a null or empty path also
                // gives false here and so reports "not found".
                if (!File.Exists(filePath))
                {
                    errorMessage = "Arquivo não encontrado";
                    return false;
                }

                var fileInfo = new FileInfo(filePath);
                // Example: the default of 10 MB gives 10 × 1024 × 1024 = 10,485,760 bytes. A file
                // of exactly that size passes, because the test is strictly greater-than.
                var maxSizeBytes = _currentConfig.MaxFileSizeMB * 1024 * 1024;

                // Verificar tamanho
                if (fileInfo.Length > maxSizeBytes)
                {
                    errorMessage = $"Arquivo muito grande. Tamanho máximo permitido: {_currentConfig.MaxFileSizeMB}MB";
                    return false;
                }

                // Verificar extensão
                var extension = Path.GetExtension(filePath).ToLower();
                // Both sides are lower-cased, so ".PDF" matches ".pdf". Path.GetExtension keeps
                // the leading dot and gives "" for a file without an extension, so configured
                // types need the dot. A null entry in the list throws and is caught below.
                var allowedTypes = _currentConfig.AllowedFileTypes.Select(t => t.ToLower()).ToArray();
                
                if (!allowedTypes.Contains(extension))
                {
                    // The message lists the types as configured, in their original case.
                    errorMessage = $"Tipo de arquivo não permitido. Tipos aceitos: {string.Join(", ", _currentConfig.AllowedFileTypes)}";
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception, such as an access error while reading file info, becomes a
                // message and a false result.
                errorMessage = $"Erro ao validar arquivo: {ex.Message}";
                return false;
            }
        }

        /// <summary>
        /// Validar tamanho de comentário
        /// </summary>
        public bool ValidateComment(string comment, out string? errorMessage)
        {
            errorMessage = null;

            try
            {
                // A comment made only of whitespace counts as empty.
                if (string.IsNullOrWhiteSpace(comment))
                {
                    errorMessage = "Comentário não pode estar vazio";
                    return false;
                }

                // Length counts UTF-16 code units, and the limit is inclusive: at the default of
                // 1000, a 1000-character comment passes and a 1001-character one fails.
                if (comment.Length > _currentConfig.MaxCommentLength)
                {
                    errorMessage = $"Comentário muito longo. Tamanho máximo: {_currentConfig.MaxCommentLength} caracteres";
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                errorMessage = $"Erro ao validar comentário: {ex.Message}";
                return false;
            }
        }

        #endregion

        #region Métodos Privados

        /// <summary>
        /// Returns a new instance with a new array on each call, so a reset never shares objects
        /// with an earlier config.
        /// </summary>
        private TicketDetailPageConfig GetDefaultConfig()
        {
            return new TicketDetailPageConfig
            {
                EnableComments = true,
                EnableFileUpload = true,
                EnableStatusHistory = true,
                EnableAdminActions = false,
                AutoRefreshComments = false,
                AutoRefreshIntervalSeconds = 30,
                MaxFileSizeMB = 10,
                AllowedFileTypes = new[] { ".jpg", ".jpeg", ".png", ".gif", ".pdf", ".doc", ".docx", ".txt", ".zip", ".rar" },
                MaxCommentLength = 1000,
                ShowInternalComments = false,
                EnableRealTimeUpdates = false
            };
        }

        /// <summary>
        /// A missing file leaves the defaults in place. File content "null" deserializes to null
        /// and is ignored. A parse or read error resets to defaults. Deserializing with default
        /// options matches the unrenamed property names that SaveConfigAsync writes.
        /// </summary>
        private async Task LoadConfigAsync()
        {
            try
            {
                var configPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "Talbevio", 
                    ConfigFileName
                );

                if (File.Exists(configPath))
                {
                    var jsonContent = File.ReadAllText(configPath);
                    var config = JsonSerializer.Deserialize<TicketDetailPageConfig>(jsonContent);
                    
                    if (config != null)
                    {
                        _currentConfig = config;
                    }
                }
            }
            catch (Exception ex)
            {
                _currentConfig = GetDefaultConfig();
            }
        }

        private async Task SaveConfigAsync()
        {
            try
            {
                var configDir = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "Talbevio"
                );
                
                // Creates the folder on first save and does nothing if it already exists.
                Directory.CreateDirectory(configDir);
                
                var configPath = Path.Combine(configDir, ConfigFileName);
                var jsonContent = JsonSerializer.Serialize(_currentConfig, new JsonSerializerOptions 
                { 
                    WriteIndented = true 
                });

                // Each save overwrites the whole file with the full current config.
                await File.WriteAllTextAsync(configPath, jsonContent);
            }
            catch (Exception ex)
            {
                // Rethrown so that the calling setter reports false.
                throw;
            }
        }

        #endregion
    }
}
