/*
 * Takes a part-number-style name typed by the user, uppercases it and checks it against a fixed
 * pattern, and only then lets the generate command ask FileUploadService for a Powershift database
 * binary. Each change to Filename triggers validation, which sets IsFilenameValid and
 * ErroMensagem. IsFilenameValid is also the command's can-execute condition. When the service
 * returns bytes, a save dialog opens on the UI dispatcher and the bytes are written to the chosen
 * path. A null or empty reply produces an error message instead.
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
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace LandaDex.ViewModels.Ford
{
    public class PowershiftDbViewModel : BaseViewModel, INavigationAware
    {
        private readonly IAuthService _authService;
        private readonly IStateManager _stateManager;
        private readonly FileUploadService _fileUploadService;

        private static readonly Regex _charRegex = new(@"^[A-Z0-9-]+$", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Matches four letters or digits, a hyphen, the literal 7J104, a hyphen, then two letters
        /// or digits. For example AB12-7J104-C3 matches, while AB12-7J104-C and AB12_7J104-C3 do
        /// not.
        /// </summary>
        private static readonly Regex _fullPattern = new(@"^[A-Z0-9]{4}-7J104-[A-Z0-9]{2}$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        // Propriedade para Filename com validacao
        private string _filename;
        public string Filename
        {
            get => _filename;
            set
            {
                // The value is uppercased before it is stored, so bindings read back the
                // normalized text; null passes through as null. Validation runs only when
                // SetProperty reports an actual change.
                if (SetProperty(ref _filename, value?.ToUpperInvariant()))
                {
                    ValidarFilename();
                }
            }
        }

        private bool _isFilenameValid;
        public bool IsFilenameValid
        {
            get => _isFilenameValid;
            set => SetProperty(ref _isFilenameValid, value);
        }

        private string _erroMensagem;
        public string ErroMensagem
        {
            get => _erroMensagem;
            set => SetProperty(ref _erroMensagem, value);
        }

        public ICommand GerarArquivoCommand { get; }

        public PowershiftDbViewModel(
            IAuthService authService, 
            IStateManager stateManager,
            FileUploadService fileUploadService) 
            : base(authService, null, stateManager)
        {
            _authService = authService ?? throw new ArgumentNullException(nameof(authService));
            _stateManager = stateManager ?? throw new ArgumentNullException(nameof(stateManager));
            _fileUploadService = fileUploadService ?? throw new ArgumentNullException(nameof(fileUploadService));

            // The can-execute delegate reads IsFilenameValid, so the command is allowed only while
            // the current name matches the full pattern.
            GerarArquivoCommand = new RelayCommand(
                async () => await GerarArquivoAsync(),
                () => IsFilenameValid);
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Navegacao simples - sem parametros necessarios
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets the region reuse this instance, so the typed name survives
            // navigating away and back.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Nada necessario
        }

        private void ValidarFilename()
        {
            // A null or empty name counts as not yet entered: it is invalid, but no error text is
            // shown.
            if (string.IsNullOrEmpty(Filename))
            {
                IsFilenameValid = false;
                ErroMensagem = string.Empty;
                return;
            }

            // Filename is already uppercase from the setter, so the pattern sees normalized input.
            if (_fullPattern.IsMatch(Filename))
            {
                IsFilenameValid = true;
                ErroMensagem = string.Empty;
            }
            else
            {
                IsFilenameValid = false;
                ErroMensagem = "Formato inválido. Use: XXXX-7J104-XX";
            }
        }

        private async Task GerarArquivoAsync()
        {
            await ExecuteAsync(async () =>
            {
                NotificationService.ShowInfo($"Gerando Powershift Database: {Filename}", 8);

                var fileBytes = await _fileUploadService.SendField_PowershiftDb(Filename);

                // A null or zero-length reply is treated as a failed generation.
                if (fileBytes != null && fileBytes.Length > 0)
                {
                    // The dialog and the write run on the UI thread through the dispatcher.
                    // InvokeAsync with an async lambda yields a task of a task, and Unwrap makes
                    // the outer await wait until the file is written or the dialog is cancelled.
                    await Application.Current.Dispatcher.InvokeAsync(async () =>
                    {
                        // The suggested name wraps the typed value, e.g. AB12-7J104-C3 becomes
                        // [TALBEVIO]_AB12-7J104-C3.vbf.
                        var saveDialog = new SaveFileDialog
                        {
                            Filter = "Arquivos VBF (*.vbf)|*.vbf|Arquivos binários (*.bin)|*.bin|Todos os arquivos (*.*)|*.*",
                            Title = $"Salvar binário Powershift Database ({Filename})",
                            FileName = $"[TALBEVIO]_{Filename}.vbf"
                        };

                        // ShowDialog returns a nullable bool; only an explicit true saves, and
                        // false or null falls into the cancellation warning.
                        if (saveDialog.ShowDialog() == true)
                        {
                            await File.WriteAllBytesAsync(saveDialog.FileName, fileBytes);
                            ShowSuccess("Arquivo Powershift Database gerado e salvo com sucesso!");
                        }
                        else
                        {
                            NotificationService.ShowWarning("Salvamento cancelado.", 3);
                        }
                    }).Task.Unwrap();
                }
                else
                {
                    ShowError("Falha ao gerar o arquivo Powershift Database.");
                }
            }, "Gerando arquivo Powershift Database...");
        }
    }
}
