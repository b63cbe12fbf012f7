/*
 * Lets the user pick a car, one of that car's engines and a model year from fixed lists, then asks
 * FileUploadService for a Powershift binary and saves it through a save dialog. Choosing a car
 * refreshes the engine list and preselects its first engine, which keeps car and engine
 * consistent. The constructor seeds a car and the year 2012, yet the command still rechecks all
 * three and reports an error if any is empty. A null or empty service reply is reported as a
 * failure; otherwise the bytes go wherever the user chooses.
 */
using LandaDex.CoreServices;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.State;
using LandaDex.Models;
using LandaDex.ViewModels.Shared;
using Microsoft.Win32;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace LandaDex.ViewModels.Ford
{
    public class PowershiftViewModel : BaseViewModel, INavigationAware
    {
        private readonly IAuthService _authService;
        private readonly IStateManager _stateManager;
        private readonly FileUploadService _fileUploadService;

        /// <summary>
        /// Maps each car name to its engine displacements. The keys become the car choices, and
        /// AtualizarMotoresDisponiveis assigns the matching list instance itself to
        /// MotoresDisponiveis.
        /// </summary>
        private readonly Dictionary<string, List<string>> _motoresPorCarro = new()
        {
            { "Fiesta", new List<string> { "1.6" } },
            { "Focus", new List<string> { "1.6", "2.0" } },
            { "EcoSport", new List<string> { "1.6", "2.0" } },
        };

        private string _carroSelecionado;
        private string _motorSelecionado;
        private int _anoSelecionado;
        private List<string> _motoresDisponiveis;

        public IEnumerable<string> CarrosDisponiveis => _motoresPorCarro.Keys;

        public string CarroSelecionado
        {
            get => _carroSelecionado;
            set
            {
                // Only an actual change refreshes the engines, so reassigning the same car keeps
                // the current engine choice.
                if (SetProperty(ref _carroSelecionado, value))
                    AtualizarMotoresDisponiveis();
            }
        }

        public List<string> MotoresDisponiveis
        {
            get => _motoresDisponiveis;
            set => SetProperty(ref _motoresDisponiveis, value);
        }

        public string MotorSelecionado
        {
            get => _motorSelecionado;
            set => SetProperty(ref _motorSelecionado, value);
        }

        /// <summary>
        /// Produces six consecutive years, 2012 through 2017.
        /// </summary>
        public IEnumerable<int> AnosDisponiveis => Enumerable.Range(2012, 6);

        public int AnoSelecionado
        {
            get => _anoSelecionado;
            set => SetProperty(ref _anoSelecionado, value);
        }

        public ICommand GerarArquivoCommand { get; }

        public PowershiftViewModel(IAuthService authService, IStateManager stateManager, FileUploadService fileUploadService)
            : base(authService, null, stateManager)
        {
            _authService = authService ?? throw new ArgumentNullException(nameof(authService));
            _stateManager = stateManager ?? throw new ArgumentNullException(nameof(stateManager));
            _fileUploadService = fileUploadService ?? throw new ArgumentNullException(nameof(fileUploadService));

            // Assigning through the property rather than the field runs
            // AtualizarMotoresDisponiveis, so the engine list and the selected engine are filled
            // as well.
            CarroSelecionado = CarrosDisponiveis.FirstOrDefault();
            AnoSelecionado = 2012;

            // There is no can-execute condition, so the missing-field check happens inside
            // GerarArquivoAsync.
            GerarArquivoCommand = new RelayCommand(async () => await GerarArquivoAsync());
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters.ContainsKey("ViewModel"))
            {
                var viewModel = navigationContext.Parameters["ViewModel"];
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Nada necessario
        }

        private void AtualizarMotoresDisponiveis()
        {
            // A known car selects its first engine, e.g. Focus gives 1.6 and 2.0 with 1.6
            // selected. An unknown car clears both the list and the selection.
            if (_motoresPorCarro.TryGetValue(CarroSelecionado, out var motores))
            {
                MotoresDisponiveis = motores;
                MotorSelecionado = motores.FirstOrDefault();
            }
            else
            {
                MotoresDisponiveis = null;
                MotorSelecionado = null;
            }
        }

        private async Task GerarArquivoAsync()
        {
            await ExecuteAsync(async () =>
            {
                // A year of 0 means unset, because the field starts at the int default until the
                // constructor assigns 2012.
                if (string.IsNullOrEmpty(CarroSelecionado) || string.IsNullOrEmpty(MotorSelecionado) || AnoSelecionado == 0)
                {
                    ShowError("Por favor, selecione Carro, Motor e Ano antes de continuar.");
                    return;
                }

                NotificationService.ShowInfo($"Gerando Powershift: {CarroSelecionado} • Motor: {MotorSelecionado} • Ano: {AnoSelecionado}", 8);

                var fileBytes = await _fileUploadService.SendFieldsToBackend_Powershift(
                    CarroSelecionado, MotorSelecionado, AnoSelecionado);

                if (fileBytes != null && fileBytes.Length > 0)
                {
                    // As with the database file, Unwrap makes the outer await cover the dialog and
                    // the asynchronous write, not just the dispatch.
                    await Application.Current.Dispatcher.InvokeAsync(async () =>
                    {
                        var saveDialog = new SaveFileDialog
                        {
                            Filter = "Arquivos VBF (*.vbf)|*.vbf|Arquivos binarios (*.bin)|*.bin|Todos os arquivos (*.*)|*.*",
                            Title = $"Salvar binario Powershift ({CarroSelecionado}-{MotorSelecionado}-{AnoSelecionado})",
                            FileName = $"[TALBEVIO]_{CarroSelecionado}_{MotorSelecionado}_{AnoSelecionado}.vbf"
                        };

                        // Only an explicit true from ShowDialog saves; false or null counts as
                        // cancelled.
                        if (saveDialog.ShowDialog() == true)
                        {
                            await File.WriteAllBytesAsync(saveDialog.FileName, fileBytes);
                            ShowSuccess("Arquivo Powershift gerado e salvo com sucesso!");
                        }
                        else
                        {
                            NotificationService.ShowWarning("Salvamento cancelado.", 3);
                        }
                    }).Task.Unwrap();
                }
                else
                {
                    ShowError("Falha ao gerar o arquivo Powershift.");
                }
            }, "Gerando arquivo Powershift...");
        }
    }
}
