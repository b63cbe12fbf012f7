/*
 * Lets the user pick a binary EEPROM/DFlash dump, scans it for two fixed byte signatures, shows
 * the 17 bytes found at a set offset after the first usable match as ASCII text, and uploads the
 * chosen file to a backend. Choosing a file sets DflashPath, which enables the action button and
 * feeds both the scan and the upload. The upload first runs a pre-validation for the "vgs2_fdct"
 * key and only then sends the file. All of this runs inside the base class's busy/loading wrapper,
 * so a second send started while one is running returns at once without doing anything.
 */
using System.IO;
using System.Windows.Input;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.State;
using LandaDex.Models;
using LandaDex.ViewModels.Shared;
using Microsoft.Win32;
using Prism.Regions;

namespace LandaDex.ViewModels.MB
{
    public class FDCT2ViewModel : BaseViewModel, INavigationAware
    {
        private readonly IAuthService _authService;
        private readonly IStateManager _stateManager;
        private readonly ApiValidationService _apiValidationService;
        private readonly FileUploadService _fileUploadService;

        private string _dflashPath;
        private string _vinDisplay;
        private bool _isCorrigirArquivoEnabled;

        public string DflashPath
        {
            get => _dflashPath;
            set
            {
                // SetProperty returns true only when the path really changed, so the button state
                // is recomputed here only on a real change; CarregarArquivo recomputes it again,
                // which also covers picking the same file twice.
                if (SetProperty(ref _dflashPath, value))
                {
                    AtualizarEstadoBotao();
                }
            }
        }

        public bool IsCorrigirArquivoEnabled
        {
            get => _isCorrigirArquivoEnabled;
            set => SetProperty(ref _isCorrigirArquivoEnabled, value);
        }

        public string VinDisplay
        {
            get => _vinDisplay;
            set => SetProperty(ref _vinDisplay, value);
        }

        public ICommand CarregarArquivoCommand { get; }
        public ICommand EnviarBackendCommand { get; }

        /// <summary>
        /// Each service must be non-null. The base receives a null navigation service, so
        /// NavigationService stays null for this view model.
        /// </summary>
        public FDCT2ViewModel(IAuthService authService, IStateManager stateManager, ApiValidationService apiValidationService, FileUploadService fileUploadService)
            : base(authService, null, stateManager)
        {
            _authService = authService ?? throw new ArgumentNullException(nameof(authService));
            _stateManager = stateManager ?? throw new ArgumentNullException(nameof(stateManager));
            _apiValidationService = apiValidationService ?? throw new ArgumentNullException(nameof(apiValidationService));
            _fileUploadService = fileUploadService ?? throw new ArgumentNullException(nameof(fileUploadService));

            CarregarArquivoCommand = new RelayCommand(CarregarArquivo);
            // Any exception thrown during the upload is caught by ExecuteAsync and shown through
            // ShowError, so it never escapes the command.
            EnviarBackendCommand = new RelayCommand(async () => await EnviarBackendAsync());
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// Returning true makes Prism reuse this instance whenever the region navigates back to
        /// this view, so the loaded path and the shown text are kept.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        private void CarregarArquivo()
        {
            try
            {
                var openFileDialog = new OpenFileDialog
                {
                    Filter = "Arquivos BIN|*.bin|Todos os arquivos|*.*",
                    Title = "Selecionar arquivo EEPROM/DFlash"
                };

                // ShowDialog returns a nullable bool; only an explicit true, meaning the user
                // confirmed a file, goes on, while cancelling or closing the dialog leaves the
                // current path unchanged.
                if (openFileDialog.ShowDialog() == true)
                {
                    DflashPath = openFileDialog.FileName;
                    var fileInfo = new FileInfo(DflashPath);
                    LandaDex.CoreServices.NotificationService.ShowSuccess($"? {fileInfo.Name} carregado com sucesso!", 3);
                    // The scan runs right after the path is set. It catches and reports its own
                    // read errors, so those never reach the catch below.
                    ProcessarArquivo();
                    AtualizarEstadoBotao();
                }
            }
            catch (Exception ex)
            {
                // Covers failures from the dialog, from FileInfo and from the notification call.
                ShowError($"Erro ao carregar arquivo: {ex.Message}");
            }
        }

        private void ProcessarArquivo()
        {
            try
            {
                // The whole file is read into memory, and both signature searches run over this
                // one array.
                var eepromData = File.ReadAllBytes(DflashPath);
                byte[] pattern1 = { 0xCB, 0xED, 0x34, 0x12, 0x16, 0x00, 0x01, 0x00 };
                byte[] pattern2 = { 0xCB, 0xED, 0x34, 0x12, 0x17, 0x00, 0x01, 0x00 };
                int chassisOffset = 14;
                int chassisLength = 17;

                var indicesAssinatura1 = FindAllOccurrences(eepromData, pattern1);
                var indicesAssinatura2 = FindAllOccurrences(eepromData, pattern2);

                // Matches too close to the end are dropped. A match at index 100 needs bytes
                // 114..130: in a 131-byte file it is kept, and in a 125-byte file it is skipped.
                var blocosAssinatura1 = indicesAssinatura1
                    .Where(idx => (idx + chassisOffset + chassisLength) <= eepromData.Length)
                    .Select(idx => eepromData.Skip(idx + chassisOffset).Take(chassisLength).ToArray())
                    .ToList();

                var blocosAssinatura2 = indicesAssinatura2
                    .Where(idx => (idx + chassisOffset + chassisLength) <= eepromData.Length)
                    .Select(idx => eepromData.Skip(idx + chassisOffset).Take(chassisLength).ToArray())
                    .ToList();

                // All first-signature blocks come before second-signature blocks, so the earliest
                // valid match of the first signature wins. The second signature is used only when
                // the first has none, and with no match at all the text is cleared.
                var blocoChassi = blocosAssinatura1.Concat(blocosAssinatura2).FirstOrDefault();
                if (blocoChassi != null)
                {
                    ProcessAsciiBlocks(blocoChassi);
                }
                else
                {
                    VinDisplay = string.Empty;
                }
            }
            catch (Exception ex)
            {
                ShowError($"Erro ao processar arquivo: {ex.Message}");
            }
        }

        private async Task EnviarBackendAsync()
        {
            await ExecuteAsync(async () =>
            {
                // Checked before pre-validation, so no request is made when no file is loaded.
                if (string.IsNullOrEmpty(DflashPath))
                {
                    ShowError("Por favor, carregue o arquivo EEPROM/DFlash antes de enviar.");
                    return;
                }

                // A false result stops the flow before any upload is attempted.
                if (!await _apiValidationService.PreValidateRequest("vgs2_fdct"))
                {
                    ShowError("Pre-validacao falhou. Verifique sua licenca e conectividade.");
                    return;
                }

                var sucesso = await _fileUploadService.SendOnlyFilesToBackend("vgs2_fdct", DflashPath, null);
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

        /// <summary>
        /// Tests every start position, so overlapping matches are all reported. If the pattern is
        /// longer than the array, the loop bound is negative and an empty array is returned.
        /// </summary>
        private static int[] FindAllOccurrences(byte[] array, byte[] pattern)
        {
            var indices = new List<int>();
            for (int i = 0; i <= array.Length - pattern.Length; i++)
            {
                bool found = true;
                for (int j = 0; j < pattern.Length; j++)
                {
                    if (array[i + j] != pattern[j])
                    {
                        found = false;
                        break;
                    }
                }
                if (found)
                {
                    indices.Add(i);
                }
            }
            return indices.ToArray();
        }

        private void ProcessAsciiBlocks(byte[] blocochassis)
        {
            // Every byte becomes one character. .NET's ASCII decoder replaces bytes above 0x7F
            // with '?', so the result always has 17 characters.
            VinDisplay = System.Text.Encoding.ASCII.GetString(blocochassis);
        }

        private void AtualizarEstadoBotao()
        {
            // Only a non-blank path enables the button; whether the file still exists on disk is
            // not checked.
            bool arquivoExiste = !string.IsNullOrWhiteSpace(DflashPath);
            IsCorrigirArquivoEnabled = arquivoExiste;
        }
    }
}
