using System;
using System.IO;
using System.Threading.Tasks;
using System.Diagnostics;

namespace LandaDex.Models.ClientArea.Services
{
    /// <summary>
    /// Serviço de logging para a área do cliente
    /// </summary>
    public class ClientLoggingService
    {
        #region Private Fields
        
        private readonly string _logFilePath;
        private readonly object _lockObject = new object();
        
        #endregion

        #region Constructor
        
        /// <summary>
        /// Construtor do serviço de logging
        /// </summary>
        public ClientLoggingService()
        {
            var logDirectory = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "Talbevio",
                "Logs",
                "ClientArea"
            );
            
            // Does nothing if the folder already exists; if it cannot be created, the exception
            // escapes the constructor.
            Directory.CreateDirectory(logDirectory);
            // The file name is fixed when the instance is created, so a long-running instance
            // keeps appending to that day's file after midnight.
            _logFilePath = Path.Combine(logDirectory, $"client-Area-{DateTime.Now:yyyy-MM-dd}.log");
        }
        
        #endregion

        #region Public Methods
        
        /// <summary>
        /// Log de informação (desabilitado para produção)
        /// </summary>
        /// <param name="message">Mensagem</param>
        /// <param name="component">Componente</param>
        [Conditional("ENABLE_LOGGING")]
        public void LogInfo(string message, string component = "ClientArea")
        {
            // Calls to the methods marked Conditional("ENABLE_LOGGING") are dropped at compile
            // time unless the calling code defines ENABLE_LOGGING. Their arguments are then not
            // evaluated either, and nothing reaches this file through them.
            LogMessage("INFO", component, message);
        }
        
        /// <summary>
        /// Log de aviso (desabilitado para produção)
        /// </summary>
        /// <param name="message">Mensagem</param>
        /// <param name="component">Componente</param>
        [Conditional("ENABLE_LOGGING")]
        public void LogWarning(string message, string component = "ClientArea")
        {
            LogMessage("WARN", component, message);
        }
        
        /// <summary>
        /// Log de erro (desabilitado para produção)
        /// </summary>
        /// <param name="message">Mensagem</param>
        /// <param name="exception">Exceção</param>
        /// <param name="component">Componente</param>
        [Conditional("ENABLE_LOGGING")]
        public void LogError(string message, Exception exception = null, string component = "ClientArea")
        {
            // Only the exception's Message is kept; the stack trace and inner exceptions are not
            // written.
            var fullMessage = exception != null ? $"{message} - {exception.Message}" : message;
            LogMessage("ERROR", component, fullMessage);
        }
        
        /// <summary>
        /// Log de debug (desabilitado para produção)
        /// </summary>
        /// <param name="message">Mensagem</param>
        /// <param name="component">Componente</param>
        [Conditional("ENABLE_LOGGING")]
        public void LogDebug(string message, string component = "ClientArea")
        {
            LogMessage("DEBUG", component, message);
        }
        
        /// <summary>
        /// Log de API call
        /// </summary>
        /// <param name="method">Método HTTP</param>
        /// <param name="endpoint">Endpoint</param>
        /// <param name="statusCode">Código de status</param>
        /// <param name="response">Resposta</param>
        [Conditional("ENABLE_LOGGING")]
        public void LogApiCall(string method, string endpoint, int statusCode, string response = null)
        {
            var logMessage = $"API Call: {method} {endpoint} - Status: {statusCode}";
            if (!string.IsNullOrEmpty(response))
            {
                // The response is appended in full with no length limit.
                logMessage += $" - Response: {response}";
            }
            LogMessage("API", "HttpClient", logMessage);
        }
        
        /// <summary>
        /// Log de erro de API
        /// </summary>
        /// <param name="endpoint">Endpoint</param>
        /// <param name="statusCode">Código de status</param>
        /// <param name="error">Erro</param>
        [Conditional("ENABLE_LOGGING")]
        public void LogApiError(string endpoint, int statusCode, string error)
        {
            var logMessage = $"API Error: {endpoint} - Status: {statusCode} - Error: {error}";
            LogMessage("ERROR", "HttpClient", logMessage);
        }
        
        /// <summary>
        /// Log de criação de ticket
        /// </summary>
        /// <param name="ticketId">ID do ticket</param>
        [Conditional("ENABLE_LOGGING")]
        public void LogTicketCreated(int ticketId)
        {
        }
        
        /// <summary>
        /// Log de atualização de ticket
        /// </summary>
        /// <param name="ticketId">ID do ticket</param>
        /// <param name="action">Ação</param>
        [Conditional("ENABLE_LOGGING")]
        public void LogTicketUpdated(int ticketId, string action)
        {
        }
        
        /// <summary>
        /// Log de atualização de perfil
        /// </summary>
        [Conditional("ENABLE_LOGGING")]
        public void LogProfileUpdated()
        {
        }
        
        /// <summary>
        /// Log de autenticação bem-sucedida
        /// </summary>
        [Conditional("ENABLE_LOGGING")]
        public void LogAuthenticationSuccess()
        {
        }
        
        /// <summary>
        /// Log de falha de autenticação
        /// </summary>
        /// <param name="reason">Motivo da falha</param>
        [Conditional("ENABLE_LOGGING")]
        public void LogAuthenticationFailure(string reason)
        {
        }
        
        /// <summary>
        /// Log de geração de pagamento HP
        /// </summary>
        /// <param name="ticketId">ID do ticket</param>
        /// <param name="provider">Provedor de pagamento</param>
        /// <param name="success">Se foi bem-sucedido</param>
        /// <param name="orderId">ID do pedido</param>
        /// <param name="error">Erro se houver</param>
        [Conditional("ENABLE_LOGGING")]
        public void LogPaymentGeneration(int ticketId, string provider, bool success, string orderId = null, string error = null)
        {
            var logMessage = $"Geracao de pagamento - Ticket: {ticketId}, Provider: {provider}, Success: {success}";
            if (!string.IsNullOrEmpty(orderId)) logMessage += $", OrderId: {orderId}";
            if (!string.IsNullOrEmpty(error)) logMessage += $", Error: {error}";
        }
        
        /// <summary>
        /// Log de verificação de status de pagamento
        /// </summary>
        /// <param name="ticketId">ID do ticket</param>
        /// <param name="paid">Se foi pago</param>
        /// <param name="status">Status atual</param>
        /// <param name="orderId">ID do pedido</param>
        [Conditional("ENABLE_LOGGING")]
        public void LogPaymentStatusCheck(int ticketId, bool paid, string status, string orderId = null)
        {
            var logMessage = $"Verificacao de status - Ticket: {ticketId}, Paid: {paid}, Status: {status}";
            if (!string.IsNullOrEmpty(orderId)) logMessage += $", OrderId: {orderId}";
        }
        
        /// <summary>
        /// Log de geração de QR Code
        /// </summary>
        /// <param name="success">Se foi bem-sucedido</param>
        /// <param name="qrCodeType">Tipo do QR Code</param>
        /// <param name="error">Erro se houver</param>
        [Conditional("ENABLE_LOGGING")]
        public void LogQrCodeGeneration(bool success, string qrCodeType, string error = null)
        {
            var logMessage = $"Geracao de QR Code - Type: {qrCodeType}, Success: {success}";
            if (!string.IsNullOrEmpty(error)) logMessage += $", Error: {error}";
        }
        
        /// <summary>
        /// Log de timer de pagamento
        /// </summary>
        /// <param name="action">Ação do timer</param>
        /// <param name="timeRemaining">Tempo restante</param>
        [Conditional("ENABLE_LOGGING")]
        public void LogPaymentTimer(string action, TimeSpan? timeRemaining = null)
        {
            var logMessage = $"Timer de pagamento - Action: {action}";
            if (timeRemaining.HasValue)
            {
                // mm shows only the minutes part, so 1 hour 5 minutes 30 seconds appears as 05:30.
                logMessage += $", Remaining: {timeRemaining.Value:mm\\:ss}";
            }
        }
        
        /// <summary>
        /// Log de polling de status
        /// </summary>
        /// <param name="attempt">Tentativa atual</param>
        /// <param name="maxAttempts">Máximo de tentativas</param>
        /// <param name="paid">Se foi pago</param>
        /// <param name="status">Status atual</param>
        [Conditional("ENABLE_LOGGING")]
        public void LogPaymentPolling(int attempt, int maxAttempts, bool paid, string status = null)
        {
            var logMessage = $"Polling de pagamento - Attempt: {attempt}/{maxAttempts}, Paid: {paid}";
            if (!string.IsNullOrEmpty(status)) logMessage += $", Status: {status}";
        }
        
        #endregion

        #region Private Methods
        
        /// <summary>
        /// Método interno para logging
        /// </summary>
        /// <param name="level">Nível do log</param>
        /// <param name="component">Componente</param>
        /// <param name="message">Mensagem</param>
        private void LogMessage(string level, string component, string message)
        {
            // GetLogContentAsync parses characters 1 to 19 of this line (the timestamp after the
            // opening bracket), so changing this format breaks its date filter.
            var logEntry = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] [{level}] [{component}] {message}";
            
            // The lock orders appends only among callers of this instance; another instance
            // writing to the same file is not covered.
            lock (_lockObject)
            {
                try
                {
                    File.AppendAllText(_logFilePath, logEntry + Environment.NewLine);
                }
                catch (Exception ex)
                {
                }
            }
        }
        
        #endregion

        #region Public Methods
        
        /// <summary>
        /// Obtém logs da aplicação
        /// </summary>
        /// <param name="fromDate">Data inicial</param>
        /// <param name="toDate">Data final</param>
        /// <returns>Conteúdo dos logs</returns>
        public async Task<string> GetLogContentAsync(DateTime? fromDate = null, DateTime? toDate = null)
        {
            try
            {
                // Only this instance's file is read, so logs from other days are never included.
                if (!File.Exists(_logFilePath))
                    return "Nenhum log encontrado.";
                
                var lines = await File.ReadAllLinesAsync(_logFilePath);
                var filteredLines = new System.Collections.Generic.List<string>();
                
                foreach (var line in lines)
                {
                    if (string.IsNullOrEmpty(line)) continue;
                    
                    // Extrair timestamp da linha
                    if (line.Length >= 20 && DateTime.TryParse(line.Substring(1, 19), out var timestamp))
                    {
                        if (fromDate.HasValue && timestamp < fromDate.Value)
                            continue;
                        if (toDate.HasValue && timestamp > toDate.Value)
                            continue;
                    }
                    
                    // Lines without a parsable timestamp, such as continuation lines of a
                    // multi-line message, are always kept whatever the date range.
                    filteredLines.Add(line);
                }
                
                // Lines are rejoined with Environment.NewLine and empty lines are dropped, so the
                // result is not byte-identical to the file.
                return string.Join(Environment.NewLine, filteredLines);
            }
            catch (Exception ex)
            {
                // Read errors come back as the returned text rather than as an exception, so
                // callers cannot tell them from log content by type.
                return $"Erro ao ler logs: {ex.Message}";
            }
        }
        
        /// <summary>
        /// Limpa logs antigos
        /// </summary>
        public void ClearLogs()
        {
            try
            {
                // Only the file for this instance's date is deleted; files from earlier days in
                // the folder stay.
                if (File.Exists(_logFilePath))
                {
                    File.Delete(_logFilePath);
                }
            }
            catch (Exception ex)
            {
            }
        }
        
        #endregion
    }
}
