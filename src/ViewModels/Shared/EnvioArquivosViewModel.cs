using System.Threading.Tasks;
using System.Windows.Input;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.State;
using LandaDex.Models;
using Microsoft.Win32;

namespace LandaDex.ViewModels.Shared
{
    /// <summary>
    /// Base das páginas de módulo que carregam os arquivos (EEPROM e Micro) e os enviam ao servidor
    /// depois da pré-validação, com o tipo de ingestão do módulo
    /// </summary>
    public abstract class EnvioArquivosViewModel : BaseViewModel
    {
        private readonly ApiValidationService _apiValidationService;
        private readonly FileUploadService _fileUploadService;

        private string _eepromPath;
        private string _microPath;
        private string _newVin;

        public string EepromPath
        {
            get => _eepromPath;
            set => SetProperty(ref _eepromPath, value);
        }

        public string MicroPath
        {
            get => _microPath;
            set => SetProperty(ref _microPath, value);
        }

        public string NewVin
        {
            get => _newVin;
            set => SetProperty(ref _newVin, value);
        }

        public ICommand CarregarEepromCommand { get; }
        public ICommand CarregarMicroCommand { get; }
        public ICommand EnviarBackendCommand { get; }

        /// <summary>
        /// Tipo de ingestão enviado com os arquivos (nome do módulo)
        /// </summary>
        protected abstract string IngestionType { get; }

        protected EnvioArquivosViewModel(
            IAuthService authService,
            IStateManager stateManager,
            ApiValidationService apiValidationService,
            FileUploadService fileUploadService) : base(authService, null, stateManager)
        {
            _apiValidationService = apiValidationService ?? throw new ArgumentNullException(nameof(apiValidationService));
            _fileUploadService = fileUploadService ?? throw new ArgumentNullException(nameof(fileUploadService));

            CarregarEepromCommand = new RelayCommand(CarregarEeprom);
            CarregarMicroCommand = new RelayCommand(() => MicroPath = SelecionarArquivo("Selecionar arquivo Micro") ?? MicroPath);
            EnviarBackendCommand = new RelayCommand(async () => await EnviarBackendAsync());
        }

        protected virtual void CarregarEeprom()
        {
            EepromPath = SelecionarArquivo("Selecionar arquivo EEPROM") ?? EepromPath;
        }

        /// <summary>
        /// Abre o seletor de arquivo BIN; null quando cancelado
        /// </summary>
        public static string? SelecionarArquivo(string titulo)
        {
            var openDialog = new OpenFileDialog
            {
                Filter = "Arquivos BIN|*.bin|Todos os arquivos|*.*",
                Title = titulo
            };
            return openDialog.ShowDialog() == true ? openDialog.FileName : null;
        }

        /// <summary>
        /// Pré-valida e envia os arquivos; devolve a mensagem de erro, ou null quando enviados
        /// </summary>
        public static async Task<string?> PreValidarEEnviarAsync(ApiValidationService apiValidationService,
            FileUploadService fileUploadService, string ingestionType, string eepromPath, string? third)
        {
            if (!await apiValidationService.PreValidateRequest(ingestionType))
                return "Pre-validacao falhou. Verifique sua licenca e conectividade.";

            return await fileUploadService.SendOnlyFilesToBackend(ingestionType, eepromPath, third)
                ? null
                : "Falha ao enviar arquivo. Tente novamente.";
        }

        private async Task EnviarBackendAsync()
        {
            await ExecuteAsync(async () =>
            {
                if (string.IsNullOrEmpty(EepromPath))
                {
                    ShowError("Por favor, carregue o arquivo antes de enviar.");
                    return;
                }

                var erro = await PreValidarEEnviarAsync(_apiValidationService, _fileUploadService, IngestionType, EepromPath, MicroPath);
                if (erro == null)
                    ShowSuccess("Arquivo enviado com sucesso!");
                else
                    ShowError(erro);
            }, "Enviando arquivo...");
        }
    }
}
