using System;
using System.Threading;
using System.Threading.Tasks;

namespace LandaDex.Helpers
{
    /// <summary>
    /// Serviço de polling para verificar status de pagamento PIX
    /// Verifica automaticamente a cada X segundos se o pagamento foi confirmado
    /// </summary>
    public class PaymentStatusPoller
    {
        private CancellationTokenSource _cts;
        /// <summary>
        /// With the defaults, 5 s × 120 attempts gives 600 s of waiting. The time spent in
        /// checkStatus is extra.
        /// </summary>
        private readonly int _intervalSeconds;
        private readonly int _maxAttempts;
        private bool _isRunning;
        private int _currentAttempts;

        /// <summary>
        /// Indica se o polling está rodando
        /// </summary>
        public bool IsRunning => _isRunning;

        /// <summary>
        /// Número de tentativas realizadas
        /// </summary>
        public int CurrentAttempts => _currentAttempts;

        /// <summary>
        /// Inicializa o poller de status de pagamento
        /// </summary>
        /// <param name="intervalSeconds">Intervalo entre verificações (padrão: 5s)</param>
        /// <param name="maxAttempts">Número máximo de tentativas (padrão: 120 = 10min)</param>
        public PaymentStatusPoller(int intervalSeconds = 5, int maxAttempts = 120)
        {
            _intervalSeconds = intervalSeconds;
            _maxAttempts = maxAttempts;
            _isRunning = false;
            _currentAttempts = 0;
        }

        /// <summary>
        /// Inicia o polling de verificação de status
        /// </summary>
        /// <param name="checkStatus">Função assíncrona que verifica o status (deve retornar PaymentStatusResult)</param>
        /// <param name="onStatusChanged">Callback chamado quando o status é alterado (especialmente quando paga)</param>
        public async Task StartPollingAsync(
            Func<Task<Models.ClientArea.PaymentStatusResult>> checkStatus,
            Action<Models.ClientArea.PaymentStatusResult> onStatusChanged)
        {
            // A second call while polling is running returns at once. It does not wait for the
            // running loop.
            if (_isRunning)
                return;

            _isRunning = true;
            _currentAttempts = 0;
            _cts = new CancellationTokenSource();

            CoreServices.DebugLogger.Log($"?? Iniciando polling de pagamento (intervalo: {_intervalSeconds}s, max: {_maxAttempts})");

            try
            {
                while (!_cts.Token.IsCancellationRequested && _currentAttempts < _maxAttempts)
                {
                    // The counter goes up before the wait, so a wait cancelled by Stop still
                    // counts as an attempt. The delay comes first, so the first check happens one
                    // interval after start.
                    _currentAttempts++;
                    
                    try
                    {
                        // Aguarda intervalo
                        await Task.Delay(TimeSpan.FromSeconds(_intervalSeconds), _cts.Token);

                        // Every result is passed to onStatusChanged, including null and unpaid
                        // ones. Only a Paid result ends the loop early.
                        CoreServices.DebugLogger.Log($"?? Verificando pagamento... (tentativa {_currentAttempts}/{_maxAttempts})");

                        // Verifica status
                        var result = await checkStatus();

                        // Notifica callback
                        onStatusChanged?.Invoke(result);

                        // Para se confirmado
                        if (result != null && result.Paid)
                        {
                            CoreServices.DebugLogger.Log("?? Pagamento confirmado! Parando polling.");
                            break;
                        }
                    }
                    catch (TaskCanceledException)
                    {
                        // Task.Delay throws this when Stop cancels during the wait.
                        CoreServices.DebugLogger.Log("?? Polling de pagamento cancelado");
                        break;
                    }
                    catch (Exception ex)
                    {
                        // Other exceptions are only logged, and they still use up an attempt. This
                        // includes exceptions from checkStatus or onStatusChanged.
                        CoreServices.DebugLogger.Log($"?? Erro ao verificar status de pagamento: {ex.Message}");
                        // Continua tentando mesmo com erro
                    }
                }

                // A Paid result on the last attempt also meets this condition and logs the timeout
                // message.
                if (_currentAttempts >= _maxAttempts)
                {
                    CoreServices.DebugLogger.Log($"?? Polling de pagamento timeout após {_maxAttempts} tentativas");
                }
            }
            finally
            {
                _isRunning = false;
            }
        }

        /// <summary>
        /// Para o polling de verificação
        /// </summary>
        public void Stop()
        {
            if (!_isRunning)
                return;

            CoreServices.DebugLogger.Log($"?? Parando polling de pagamento (tentativas realizadas: {_currentAttempts})");
            
            _cts?.Cancel();
            // The flag is cleared right away, before the loop has actually left its current await.
            _isRunning = false;
        }

        /// <summary>
        /// Força uma verificação imediata (fora do ciclo normal)
        /// </summary>
        /// <param name="checkStatus">Função de verificação de status</param>
        /// <returns>Resultado da verificação</returns>
        public async Task<Models.ClientArea.PaymentStatusResult> CheckStatusManuallyAsync(
            Func<Task<Models.ClientArea.PaymentStatusResult>> checkStatus)
        {
            try
            {
                CoreServices.DebugLogger.Log("?? Verificando status de pagamento manualmente...");
                return await checkStatus();
            }
            catch (Exception ex)
            {
                CoreServices.DebugLogger.Log($"? Erro ao verificar status manualmente: {ex.Message}");
                // Any exception becomes a failed result, so this method never throws.
                return new Models.ClientArea.PaymentStatusResult
                {
                    Success = false,
                    ErrorMessage = $"Erro ao verificar status: {ex.Message}"
                };
            }
        }

        /// <summary>
        /// Reinicia o polling com novas configurações
        /// </summary>
        public async Task RestartPollingAsync(
            Func<Task<Models.ClientArea.PaymentStatusResult>> checkStatus,
            Action<Models.ClientArea.PaymentStatusResult> onStatusChanged)
        {
            Stop();
            // The fixed one-second wait does not await the previous loop's completion.
            await Task.Delay(1000); // Aguarda 1s para garantir que parou completamente
            await StartPollingAsync(checkStatus, onStatusChanged);
        }

        /// <summary>
        /// Libera recursos do poller
        /// </summary>
        public void Dispose()
        {
            Stop();
            // This runs after Stop has cancelled the source. The class is not IDisposable, so
            // Dispose must be called directly.
            _cts?.Dispose();
            _cts = null;
        }
    }
}
