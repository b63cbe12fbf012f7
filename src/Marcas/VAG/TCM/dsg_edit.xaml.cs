using System.Windows;
using System.Windows.Controls;
using LandaDex.CoreServices;
using LandaDex.Models;
using LandaDex.ServicesInterfaces;
using LandaDex.ViewModels.Shared;

namespace LandaDex.Marcas.VAG.TCM
{
    /// <summary>
    /// Página "Editar Arquivo" do DSG: envia o arquivo carregado com o tipo de ingestão do módulo
    /// </summary>
    public partial class dsg_edit : Page
    {
        private readonly SharedViewModel _viewModel;
        private readonly ApiValidationService _apiValidationService;
        private readonly FileUploadService _fileUploadService;
        private readonly IDialogService _dialogService;

        public dsg_edit(SharedViewModel viewModel, dsg_tcm_form tcmForm, ApiValidationService apiValidationService, FileUploadService fileUploadService,
            IDialogService dialogService)
        {
            InitializeComponent();
            _viewModel = viewModel;
            _apiValidationService = apiValidationService;
            _fileUploadService = fileUploadService;
            _dialogService = dialogService;
            DataContext = _viewModel;
        }

        private void CarregarArquivo_Click(object sender, RoutedEventArgs e)
        {
            lbl_path_arquivo.Text = _dialogService.SelectFile($"Selecionar arquivo {_viewModel.ModeloModulo}", EnvioArquivosViewModel.FiltroBin) ?? lbl_path_arquivo.Text;
        }

        private async void Enviar_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(lbl_path_arquivo.Text))
            {
                NotificationService.ShowWarning("Por favor, carregue o arquivo antes de enviar.");
                return;
            }

            try
            {
                var erro = await LoadingService.Instance.ExecuteWithLoadingAsync(() => EnvioArquivosViewModel.PreValidarEEnviarAsync(
                    _apiValidationService, _fileUploadService, _viewModel.ModeloModulo, lbl_path_arquivo.Text, null), "Enviando arquivo...");
                if (erro == null)
                    NotificationService.ShowSuccess("Arquivo enviado com sucesso!");
                else
                    NotificationService.ShowError(erro);
            }
            catch (Exception ex)
            {
                NotificationService.ShowError($"Erro ao enviar arquivo: {ex.Message}");
            }
        }
    }
}
