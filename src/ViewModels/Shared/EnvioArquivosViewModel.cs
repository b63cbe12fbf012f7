using System.Threading.Tasks;
using System.Windows.Input;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.State;
using LandaDex.Models;
using LandaDex.ServicesInterfaces;

namespace LandaDex.ViewModels.Shared
{
    /// <summary>
    /// Base das páginas de módulo que carregam os arquivos (EEPROM e Micro) e os enviam ao servidor
    /// depois da pré-validação, com o tipo de ingestão do módulo
    /// </summary>
    public abstract class EnvioArquivosViewModel : BaseViewModel
    {
        /// <summary>
        /// Filtro do seletor de arquivo BIN
        /// </summary>
        public const string FiltroBin = "Arquivos BIN|*.bin|Todos os arquivos|*.*";

        protected readonly IDialogService _dialogService;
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
            IDialogService dialogService,
            ApiValidationService apiValidationService,
            FileUploadService fileUploadService) : base(authService, null, stateManager)
        {
            _dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            _apiValidationService = apiValidationService ?? throw new ArgumentNullException(nameof(apiValidationService));
            _fileUploadService = fileUploadService ?? throw new ArgumentNullException(nameof(fileUploadService));

            CarregarEepromCommand = new RelayCommand(CarregarEeprom);
            CarregarMicroCommand = new RelayCommand(() => MicroPath = _dialogService.SelectFile("Selecionar arquivo Micro", FiltroBin) ?? MicroPath);
            EnviarBackendCommand = new RelayCommand(async () => await EnviarBackendAsync());
        }

        protected virtual void CarregarEeprom()
        {
            EepromPath = _dialogService.SelectFile("Selecionar arquivo EEPROM", FiltroBin) ?? EepromPath;
        }

        /// <summary>
        /// Pré-valida e envia os arquivos (e o VIN, quando houver); devolve a mensagem de erro, ou null quando enviados
        /// </summary>
        public static async Task<string?> PreValidarEEnviarAsync(ApiValidationService apiValidationService,
            FileUploadService fileUploadService, string ingestionType, string eepromPath, string? third, string? vin = null)
        {
            if (!await apiValidationService.PreValidateRequest(ingestionType))
                return "Pre-validacao falhou. Verifique sua licenca e conectividade.";

            return await fileUploadService.SendOnlyFilesToBackend(ingestionType, eepromPath, third, vin)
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

                var erro = await PreValidarEEnviarAsync(_apiValidationService, _fileUploadService, IngestionType, EepromPath, MicroPath, NewVin);
                if (erro == null)
                    ShowSuccess("Arquivo enviado com sucesso!");
                else
                    ShowError(erro);
            }, "Enviando arquivo...");
        }
    }
}
