using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using LandaDex.Models;
using DataService = LandaDex.Models.DataService;
using LandaDex.CoreServices;
using System.Windows.Media;

namespace LandaDex
{
    /// <summary>
    /// Classe auxiliar para métodos de UI reutilizáveis
    /// </summary>
    public static class UIHelper
    {
        private static readonly DataService dataService = new DataService();

        /// <summary>
        /// Atualiza os dados do usuário (cota e limites) na UI
        /// </summary>
        /// <param name="lblCota">Label de cota na tela</param>
        /// <param name="progressBarCota">Barra de progresso da cota</param>
        public static async Task AtualizarDadosUsuario(Label lblCota, ProgressBar progressBarCota)
        {
            try
            {
                var accessToken = SecureTokenManager.GetAccessToken();
                if (string.IsNullOrEmpty(accessToken))
                {
                    return; // Usuário não autenticado
                }

                var user = await dataService.LoadUserDataAsync(accessToken, false);
                if (user == null)
                {
                    return; // Não foi possível carregar os dados
                }

                // Calcular valores de cota
                double cotaMax = user.MaxRequestsPerDay;
                double cotaRestante = Math.Max(0, cotaMax - user.DailyRequests);

                // Atualizar UI
                lblCota.Content = $"Limite Diario: {cotaRestante}/{cotaMax}";
                progressBarCota.Maximum = cotaMax;
                progressBarCota.Value = cotaRestante;
                progressBarCota.ToolTip = $"Cota Restante: {cotaRestante}/{cotaMax}";

                // Aplicar cor baseada no percentual disponível
                double percentualDisponivel = (cotaRestante / cotaMax) * 100;
                Brush corBarra;

                if (percentualDisponivel >= 70)
                    // Verde quando tem 70% ou mais disponível
                    corBarra = new SolidColorBrush(Color.FromRgb(76, 175, 80));
                else if (percentualDisponivel >= 30)
                    // Laranja quando tem entre 30% e 70% disponível
                    corBarra = new SolidColorBrush(Color.FromRgb(255, 152, 0));
                else
                    // Vermelho quando tem menos de 30% disponível
                    corBarra = new SolidColorBrush(Color.FromRgb(244, 67, 54));

                progressBarCota.Foreground = corBarra;

                // Show notifications based on quota levels
                if (cotaRestante == 0)
                {
                    NotificationService.ShowQuotaExhausted(cotaMax);
                }
                else if (percentualDisponivel < 20)
                {
                    NotificationService.ShowQuotaWarning(cotaRestante, cotaMax);
                }

                // Versão
                DataService.LoadProjectVersion();
            }
            catch (Exception ex)
            {
                await LandaDex.CoreServices.LoadingService.Instance.ShowMessageAsync($"Erro ao carregar dados: {ex.Message}", "Fechar", LandaDex.CoreServices.LoadingOverlayType.Error);
            }
        }
    }
}
