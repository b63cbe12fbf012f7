using System;
using System.Threading.Tasks;
using LandaDex.ViewModels.Shared;

namespace LandaDex.CoreServices
{
    /// <summary>
    /// Serviço central do overlay de carregamento, mensagens e confirmações.
    /// Alimenta o LoadingOverlayViewModel exibido pelo GlobalLoadingOverlay do shell.
    /// </summary>
    public class LoadingService
    {
        private int _loadingDepth;

        public static LoadingService Instance { get; } = new LoadingService();

        /// <summary>
        /// ViewModel exibido pelo overlay global
        /// </summary>
        public LoadingOverlayViewModel ViewModel { get; } = new LoadingOverlayViewModel();

        /// <summary>
        /// Exibe o overlay com uma mensagem
        /// </summary>
        public void ShowLoading(string message, LoadingOverlayType type)
        {
            ViewModel.ClearActions();
            ViewModel.Show(message, type);
        }

        /// <summary>
        /// Oculta o overlay
        /// </summary>
        public void HideLoading()
        {
            ViewModel.ClearActions();
            ViewModel.Hide();
        }

        /// <summary>
        /// Executa a operação com o overlay de carregamento; chamadas aninhadas ocultam o overlay só ao final da mais externa
        /// </summary>
        public async Task ExecuteWithLoadingAsync(Func<Task> operation, string message)
        {
            await ExecuteWithLoadingAsync(async () =>
            {
                await operation();
                return true;
            }, message);
        }

        /// <summary>
        /// Executa a operação com retorno e com o overlay de carregamento
        /// </summary>
        public async Task<T> ExecuteWithLoadingAsync<T>(Func<Task<T>> operation, string message)
        {
            _loadingDepth++;
            ShowLoading(message, LoadingOverlayType.Loading);
            try
            {
                return await operation();
            }
            finally
            {
                if (--_loadingDepth == 0 && !ViewModel.ShowActions)
                    HideLoading();
            }
        }

        /// <summary>
        /// Exibe uma mensagem no overlay; completa quando o botão é pressionado
        /// </summary>
        public Task ShowMessageAsync(string message, string buttonText, LoadingOverlayType type)
        {
            return ShowActionsAsync(message, buttonText, null, type);
        }

        /// <summary>
        /// Exibe uma confirmação no overlay; retorna true quando o botão de confirmação é pressionado
        /// </summary>
        public Task<bool> ShowConfirmationAsync(string message, string confirmText, string cancelText, LoadingOverlayType type)
        {
            return ShowActionsAsync(message, confirmText, cancelText, type);
        }

        private Task<bool> ShowActionsAsync(string message, string primaryText, string? secondaryText, LoadingOverlayType type)
        {
            var answer = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            ViewModel.Show(message, type);
            ViewModel.ConfigureActions(primaryText, secondaryText, result =>
            {
                HideLoading();
                answer.TrySetResult(result);
            });
            return answer.Task;
        }
    }
}
