/*
 * A profile page whose code-behind loads the view model's data when the page loads and fills the
 * fiscal address from a CEP lookup against the public ViaCEP service. The lookup reads FiscalCep
 * from the view model, strips non-digits and queries the service. It writes street, district,
 * city, state and IBGE code back into the view model and reports progress and failures in
 * TbCepStatus.
 */
using System;
using System.Net.Http;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LandaDex.ViewModels.ClientArea;

namespace LandaDex.Views.ClientArea.Profile
{
    public partial class UserProfile : Page
    {
        public UserProfile()
        {
            InitializeComponent();
            DataContextChanged += (s, e) =>
            {
                var vm = e.NewValue as UserProfileViewModel;
                if (vm != null)
                {
                    // Each DataContext change to a UserProfileViewModel adds another Loaded
                    // handler that calls LoadDataAsync. A context set after the page has already
                    // loaded waits for the next Loaded event.
                    Loaded += async (_, __) => await vm.LoadDataAsync();
                }
            };
        }

        private void TextBox_PreviewTextInputNumeric(object sender, TextCompositionEventArgs e)
        {
            var regex = new Regex(@"[^0-9]+");
            // Input that contains any non-digit is marked handled and dropped, so only digits
            // pass.
            e.Handled = regex.IsMatch(e.Text);
        }

        private async void BtnBuscarCep_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is not UserProfileViewModel vm)
                return;

            // Formatting characters are removed first, so "01310-100" becomes "01310100" (8
            // digits) and passes. A null CEP becomes empty and fails the length check.
            var cep = Regex.Replace(vm.FiscalCep ?? "", @"\D", "");
            if (cep.Length != 8)
            {
                TbCepStatus.Text = "CEP deve ter 8 digitos.";
                TbCepStatus.Foreground = Brushes.Red;
                return;
            }

            TbCepStatus.Text = "Buscando...";
            TbCepStatus.Foreground = Brushes.Gray;

            try
            {
                using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                var response = await http.GetStringAsync($"https://viacep.com.br/ws/{cep}/json/");
                using var doc = JsonDocument.Parse(response);
                var root = doc.RootElement;

                // The presence of an "erro" property alone is treated as not found, whatever its
                // value.
                if (root.TryGetProperty("erro", out _))
                {
                    TbCepStatus.Text = "CEP nao encontrado.";
                    TbCepStatus.Foreground = Brushes.Red;
                    return;
                }

                // Missing or null properties become empty strings, so each successful lookup
                // overwrites all five fields.
                vm.FiscalLogradouro = root.TryGetProperty("logradouro", out var logradouro) ? logradouro.GetString() ?? "" : "";
                vm.FiscalBairro = root.TryGetProperty("bairro", out var bairro) ? bairro.GetString() ?? "" : "";
                vm.FiscalCidade = root.TryGetProperty("localidade", out var cidade) ? cidade.GetString() ?? "" : "";
                vm.FiscalEstado = root.TryGetProperty("uf", out var uf) ? uf.GetString() ?? "" : "";
                vm.FiscalCidadeIbge = root.TryGetProperty("ibge", out var ibge) ? ibge.GetString() ?? "" : "";

                TbCepStatus.Text = "Endereco preenchido.";
                TbCepStatus.Foreground = Brushes.Green;
            }
            catch
            {
                // Timeouts after 10 seconds, network failures, non-success status codes and
                // malformed JSON all end here.
                TbCepStatus.Text = "Erro ao consultar CEP.";
                TbCepStatus.Foreground = Brushes.Red;
            }
        }
    }
}
