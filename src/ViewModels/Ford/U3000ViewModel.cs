/*
 * Loads a 32 KB EEPROM dump from disk and uploads it under the ford_u3000 ingestion type.
 * CarregarEeprom stores the path only when the file size equals TAMANHO_ESPERADO and clears it on
 * a size mismatch. As a result, EepromPath is either null or a path that had the right size when
 * it was chosen. EnviarBackendAsync checks that a path is set and still exists, asks
 * ApiValidationService to pre-validate, and only then hands the path to FileUploadService. Each
 * failed step stops with its own error message.
 */
using LandaDex.CoreServices;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.State;
using LandaDex.Models;
using LandaDex.ViewModels.Shared;
using Microsoft.Win32;
using Prism.Regions;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace LandaDex.ViewModels.Ford
{
    public class U3000ViewModel : BaseViewModel, INavigationAware
    {
        private readonly IAuthService _authService;
        private readonly IStateManager _stateManager;
        private readonly ApiValidationService _apiValidationService;
        private readonly FileUploadService _fileUploadService;
        
        private string _eepromPath;
        private const int TAMANHO_ESPERADO = 32768; // 32KB = 0x8000

        public string EepromPath
        {
            get => _eepromPath;
            set
            {
                if (SetProperty(ref _eepromPath, value))
                {
                    // EepromPathDisplay is computed from the field, so its change must be raised
                    // by hand whenever the path changes.
                    OnPropertyChanged(nameof(EepromPathDisplay));
                }
            }
        }

        /// <summary>
        /// Falls back to placeholder text when no valid file is loaded, including after a rejected
        /// file clears the path.
        /// </summary>
        public string EepromPathDisplay => !string.IsNullOrEmpty(_eepromPath) 
            ? _eepromPath 
            : "Nenhum arquivo carregado (32Kb)";

        public ICommand CarregarEepromCommand { get; }
        public ICommand EnviarBackendCommand { get; }

        public U3000ViewModel(
            IAuthService authService,
            IStateManager stateManager,
            ApiValidationService apiValidationService,
            FileUploadService fileUploadService) : base(authService, null, stateManager)
        {
            _authService = authService ?? throw new ArgumentNullException(nameof(authService));
            _stateManager = stateManager ?? throw new ArgumentNullException(nameof(stateManager));
            _apiValidationService = apiValidationService ?? throw new ArgumentNullException(nameof(apiValidationService));
            _fileUploadService = fileUploadService ?? throw new ArgumentNullException(nameof(fileUploadService));

            CarregarEepromCommand = new RelayCommand(CarregarEeprom);
            EnviarBackendCommand = new RelayCommand(async () => await EnviarBackendAsync());
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Navegacao simples - sem parametros necessarios
        }

        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Nada necessario
        }

        private void CarregarEeprom()
        {
            try
            {
                var openDialog = new OpenFileDialog
                {
                    Filter = "Arquivos BIN|*.bin|Todos os arquivos|*.*",
                    Title = "Selecionar arquivo EEPROM"
                };

                if (openDialog.ShowDialog() == true)
                {
                    // The whole file is read just to compare its length; any other size, e.g.
                    // 65536 bytes, is rejected.
                    var bytes = File.ReadAllBytes(openDialog.FileName);
                    if (bytes.Length != TAMANHO_ESPERADO)
                    {
                        // Limpa o caminho se o arquivo for invalido
                        EepromPath = null;
                        NotificationService.ShowError($"Arquivo deve ter 32KB (0x8000 bytes). Tamanho atual: {bytes.Length} bytes.", 6);
                        return;
                    }

                    // The path is stored only after the size check passes, so a wrong-sized file
                    // never becomes the upload source.
                    EepromPath = openDialog.FileName;
                    var fileInfo = new FileInfo(EepromPath);
                    ShowSuccess($"EEPROM carregado: {fileInfo.Name}");
                }
            }
            catch (Exception ex)
            {
                // Dialog or read failures, such as a locked file, are shown here instead of
                // propagating. EepromPath keeps its previous value because the exception happens
                // before the assignment.
                NotificationService.ShowError($"Erro ao carregar EEPROM: {ex.Message}", 6);
            }
        }

        private async Task EnviarBackendAsync()
        {
            await ExecuteAsync(async () =>
            {
                if (string.IsNullOrEmpty(EepromPath))
                {
                    ShowError("Por favor, carregue o arquivo EEPROM antes de enviar.");
                    return;
                }

                // The file may have been moved or deleted since loading, so existence is checked
                // again; its size is not.
                if (!File.Exists(EepromPath))
                {
                    ShowError("Arquivo EEPROM não encontrado.");
                    return;
                }

                // Pré-validação
                if (!await _apiValidationService.PreValidateRequest("ford_u3000"))
                {
                    // Reached when pre-validation for ford_u3000 returns false, in which case
                    // nothing is uploaded.
                    ShowError("Pré-validação falhou. Verifique sua licença e conectividade.");
                    return;
                }

                // Envia usando o FileUploadService
                bool sucesso = await _fileUploadService.SendOnlyFilesToBackend(
                    ingestion_type: "ford_u3000",
                    eepromPath: EepromPath
                );

                // The service reports only success or failure, so both outcomes end with a message
                // and no local file is written.
                if (sucesso)
                {
                    ShowSuccess("Arquivo enviado com sucesso!");
                }
                else
                {
                    ShowError("Falha ao enviar arquivo. Tente novamente.");
                }
            }, "Enviando arquivo...");
        }
    }
}
