/*
 * Drives the cascading form of the S10 generator: fuel, then traction, engine, power, year and a
 * 17-character VIN. Setting a field resets every field below it and rebuilds the option lists from
 * static tables, so an earlier choice is never left paired with a later one that no longer fits.
 * After each change, AtualizarCamposHabilitados recomputes the enable flags, and generation is
 * enabled only when every field is set and the VIN has 17 characters. GerarArquivoAsync repeats
 * those checks, builds an engine description and a field dictionary, and passes them with the VIN
 * to FileUploadService.
 */
using System;
using System.Collections.Generic;
using LandaDex.CoreServices;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.State;
using LandaDex.Models;
using LandaDex.ViewModels.Shared;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Threading.Tasks;

namespace LandaDex.ViewModels.GM
{
    public class PageS10ViewModel : BaseViewModel
    {
        private readonly IAuthService _authService;
        private readonly IStateManager _stateManager;
        private readonly FileUploadService _fileUploadService;

        private string _ano;
        private string _combustivel;
        private string _tracao;
        private string _motor;
        private string _potencia;
        private string _vin;

        /// <summary>
        /// These strings are compared against the fuel options, so they must equal the entries in
        /// CombustiveisDisponiveis.
        /// </summary>
        private const string DIESEL = "Diesel";
        private const string FLEX = "Flex";

        private bool _isTracaoEnabled;
        private bool _isAnoEnabled;
        private bool _isMotorEnabled;
        private bool _isPotenciaEnabled;
        private bool _isVinEnabled;
        private bool _isGerarArquivoEnabled;

        // Título do módulo
        public string TituloModulo => "Gerador S10";

        // Opções de anos
        public ObservableCollection<string> Anos { get; }

        // Opções de combustível
        public ObservableCollection<string> Combustiveis { get; }

        // Opções de tração
        public ObservableCollection<string> TracaoOpcoes { get; }

        // Opções de motor e potência
        public ObservableCollection<string> MotoresDisponiveis { get; }
        public ObservableCollection<string> PotenciasDisponiveis { get; }

        public string Combustivel
        {
            get => _combustivel;
            set
            {
                // Order matters here. The traction, engine and power lists are rebuilt from the
                // new fuel first, then the lower selections are cleared, then years are recomputed
                // and the flags refreshed. Each reset goes through its own setter, which runs its
                // smaller cascade whenever the old value was not already null.
                if (SetProperty(ref _combustivel, value))
                {
                    AtualizarTracaoOpcoes();
                    AtualizarMotoresDisponiveis();
                    AtualizarPotenciasDisponiveis();
                    
                    // Reset cascata
                    Tracao = null;
                    Motor = null;
                    Potencia = null;
                    Ano = null;
                    Vin = null;
                    AtualizarAnosDisponiveis();
                    AtualizarCamposHabilitados();
                }
            }
        }

        public string Tracao
        {
            get => _tracao;
            set
            {
                if (SetProperty(ref _tracao, value))
                {
                    // For Diesel, power options depend on traction (4x2 gives 200Cv, 4x4 gives
                    // 180Cv and 200Cv), so they are rebuilt here. The engine list depends only on
                    // fuel and is left alone.
                    AtualizarPotenciasDisponiveis();
                    
                    // Reset cascata
                    Motor = null;
                    Potencia = null;
                    Ano = null;
                    Vin = null;
                    AtualizarAnosDisponiveis();
                    AtualizarCamposHabilitados();
                }
            }
        }

        public string Motor
        {
            get => _motor;
            set
            {
                // A new engine keeps the power list but clears the chosen power and everything
                // after it.
                if (SetProperty(ref _motor, value))
                {
                    // Reset cascata
                    Potencia = null;
                    Ano = null;
                    Vin = null;
                    AtualizarAnosDisponiveis();
                    AtualizarCamposHabilitados();
                }
            }
        }

        public string Potencia
        {
            get => _potencia;
            set
            {
                if (SetProperty(ref _potencia, value))
                {
                    // Reset cascata
                    Ano = null;
                    Vin = null;
                    AtualizarAnosDisponiveis();
                    AtualizarCamposHabilitados();
                }
            }
        }

        public string Ano
        {
            get => _ano;
            set
            {
                if (SetProperty(ref _ano, value))
                {
                    // Clearing the year also clears the VIN, but switching to another non-empty
                    // year keeps the VIN typed so far.
                    if (string.IsNullOrEmpty(value))
                    {
                        Vin = null;
                    }
                    AtualizarCamposHabilitados();
                }
            }
        }

        public string Vin
        {
            get => _vin;
            set
            {
                if (SetProperty(ref _vin, value))
                {
                    // Every VIN edit recomputes the flags, which is how the generate button
                    // follows the 17-character rule while the user types.
                    AtualizarCamposHabilitados();
                }
            }
        }

        public bool IsTracaoEnabled
        {
            get => _isTracaoEnabled;
            set => SetProperty(ref _isTracaoEnabled, value);
        }

        public bool IsAnoEnabled
        {
            get => _isAnoEnabled;
            set => SetProperty(ref _isAnoEnabled, value);
        }

        public bool IsMotorEnabled
        {
            get => _isMotorEnabled;
            set => SetProperty(ref _isMotorEnabled, value);
        }

        public bool IsPotenciaEnabled
        {
            get => _isPotenciaEnabled;
            set => SetProperty(ref _isPotenciaEnabled, value);
        }

        public bool IsVinEnabled
        {
            get => _isVinEnabled;
            set => SetProperty(ref _isVinEnabled, value);
        }

        public bool IsGerarArquivoEnabled
        {
            get => _isGerarArquivoEnabled;
            set => SetProperty(ref _isGerarArquivoEnabled, value);
        }

        public ICommand GerarArquivoCommand { get; }

        public PageS10ViewModel(
            IAuthService authService,
            IStateManager stateManager,
            FileUploadService fileUploadService) : base(authService, null, stateManager)
        {
            _authService = authService ?? throw new ArgumentNullException(nameof(authService));
            _stateManager = stateManager ?? throw new ArgumentNullException(nameof(stateManager));
            _fileUploadService = fileUploadService ?? throw new ArgumentNullException(nameof(fileUploadService));

            // Inicializa coleções
            Anos = new ObservableCollection<string>();
            // Fuel is the only list filled up front. The other lists stay empty until a fuel is
            // chosen, and because nothing is preselected, every enable flag starts false.
            Combustiveis = new ObservableCollection<string>(CombustiveisDisponiveis);
            TracaoOpcoes = new ObservableCollection<string>();
            MotoresDisponiveis = new ObservableCollection<string>();
            PotenciasDisponiveis = new ObservableCollection<string>();

            // The command has no can-execute delegate: IsGerarArquivoEnabled carries the enabled
            // state, and GerarArquivoAsync validates again.
            GerarArquivoCommand = new RelayCommand(async () => await GerarArquivoAsync());
        }

        #region Métodos de Atualização em Cascata

        private void AtualizarTracaoOpcoes()
        {
            TracaoOpcoes.Clear();
            if (string.IsNullOrEmpty(Combustivel))
                return;
                
            // Flex offers only 4x4; any other fuel, i.e. Diesel, offers both 4x2 and 4x4.
            var tracaoList = Combustivel == FLEX ? Tracao4x4 : TracaoAmbas;
            foreach (var t in tracaoList) TracaoOpcoes.Add(t);
            
            // Drops a current traction that the new list lacks, e.g. 4x2 after switching to Flex.
            if (!string.IsNullOrEmpty(Tracao) && !TracaoOpcoes.Contains(Tracao))
                Tracao = null;
        }

        private void AtualizarAnosDisponiveis()
        {
            Anos.Clear();
            
            // Todos os campos intermediários devem estar preenchidos para mostrar anos
            if (string.IsNullOrEmpty(Combustivel) || 
                string.IsNullOrEmpty(Tracao) || 
                string.IsNullOrEmpty(Motor) || 
                string.IsNullOrEmpty(Potencia))
                return;

            string[] anosList;
            
            // Flex always gets 2014 to 2021. Diesel needs an exact traction, engine and power
            // combination, e.g. 4x4 + 2.8 + 180Cv gives 2012 and 2013; any other Diesel
            // combination returns with the year list left empty.
            if (Combustivel == FLEX)
            {
                anosList = AnosFlex;
            }
            else // Diesel
            {
                if (Tracao == "4x2" && Motor == "2.8" && Potencia == "200Cv")
                    anosList = AnosDiesel4x2_200Cv;
                else if (Tracao == "4x4" && Motor == "2.8" && Potencia == "180Cv")
                    anosList = AnosDiesel4x4_180Cv;
                else if (Tracao == "4x4" && Motor == "2.8" && Potencia == "200Cv")
                    anosList = AnosDiesel4x4_200Cv;
                else
                    return;
            }
            
            foreach (var ano in anosList) Anos.Add(ano);
            
            // Drops a chosen year that the rebuilt list no longer contains.
            if (!string.IsNullOrEmpty(Ano) && !Anos.Contains(Ano))
                Ano = null;
        }

        private void AtualizarMotoresDisponiveis()
        {
            MotoresDisponiveis.Clear();
            if (string.IsNullOrEmpty(Combustivel))
                return;
                
            // Flex maps to engine 2.5 and Diesel to 2.8, so each fuel has exactly one engine
            // option.
            var motores = Combustivel == FLEX ? Motor25 : Motor28;
            foreach (var m in motores) MotoresDisponiveis.Add(m);
            
            if (!string.IsNullOrEmpty(Motor) && !MotoresDisponiveis.Contains(Motor))
                Motor = null;
        }

        private void AtualizarPotenciasDisponiveis()
        {
            PotenciasDisponiveis.Clear();
            
            // Unlike the other rebuilders, this one has no early return. With no fuel, or Diesel
            // without traction, the list just ends up empty.
            if (Combustivel == FLEX)
            {
                foreach (var p in Potencia206) PotenciasDisponiveis.Add(p);
            }
            else if (Combustivel == DIESEL)
            {
                if (Tracao == "4x2")
                {
                    foreach (var p in Potencia200) PotenciasDisponiveis.Add(p);
                }
                else if (Tracao == "4x4")
                {
                    foreach (var p in Potencia180200) PotenciasDisponiveis.Add(p);
                }
            }
            
            // The Count check keeps the chosen power when the list came out empty, e.g. Diesel
            // with traction cleared. It is cleared only when a non-empty list lacks it.
            if (!string.IsNullOrEmpty(Potencia) && PotenciasDisponiveis.Count > 0 && !PotenciasDisponiveis.Contains(Potencia))
                Potencia = null;
        }

        /// <summary>
        /// Each flag looks only at the field directly above it, not the whole chain. The chain
        /// still holds because the setters clear lower fields whenever a higher one changes.
        /// </summary>
        private void AtualizarCamposHabilitados()
        {
            // Tração é habilitado após escolher Combustível
            IsTracaoEnabled = !string.IsNullOrWhiteSpace(Combustivel);
            
            // Motor é habilitado após escolher Tração
            IsMotorEnabled = !string.IsNullOrWhiteSpace(Tracao);
            
            // Potência é habilitado após escolher Motor
            IsPotenciaEnabled = !string.IsNullOrWhiteSpace(Motor);
            
            // Ano é habilitado após escolher Potência
            IsAnoEnabled = !string.IsNullOrWhiteSpace(Potencia);
            
            // VIN é habilitado após escolher Ano
            IsVinEnabled = !string.IsNullOrWhiteSpace(Ano);
            
            // The length test runs after the whitespace test, so Vin is never null when Length is
            // read. Any 17 characters pass; their content is not checked.
            var isEnabled = !string.IsNullOrWhiteSpace(Combustivel) &&
                            !string.IsNullOrWhiteSpace(Tracao) &&
                            !string.IsNullOrWhiteSpace(Motor) &&
                            !string.IsNullOrWhiteSpace(Potencia) &&
                            !string.IsNullOrWhiteSpace(Ano) &&
                            !string.IsNullOrWhiteSpace(Vin) && Vin.Length == 17;
                            
            IsGerarArquivoEnabled = isEnabled;
        }

        #endregion

        private async Task GerarArquivoAsync()
        {
            await ExecuteAsync(async () =>
            {
                // The VIN is checked first, so a form missing several fields reports the VIN error
                // before the others.
                if (string.IsNullOrEmpty(Vin) || Vin.Length != 17)
                {
                    ShowError("O VIN deve ter exatamente 17 digitos.");
                    return;
                }

                if (string.IsNullOrEmpty(Combustivel))
                {
                    ShowError("Por favor, selecione o combustivel.");
                    return;
                }

                if (string.IsNullOrEmpty(Tracao))
                {
                    ShowError("Por favor, selecione a tracao.");
                    return;
                }

                if (string.IsNullOrEmpty(Ano))
                {
                    ShowError("Por favor, selecione o ano.");
                    return;
                }

                if (string.IsNullOrEmpty(Motor))
                {
                    ShowError("Por favor, selecione o motor.");
                    return;
                }

                if (string.IsNullOrEmpty(Potencia))
                {
                    ShowError("Por favor, selecione a potencia.");
                    return;
                }

                // For example, engine 2.8, fuel Diesel and power 200Cv give the description "2.8
                // Diesel 200Cv".
                var motorizacao = $"{Motor} {Combustivel} {Potencia}";
                
                // Holds the raw selections under fixed keys; the VIN travels separately as its own
                // argument.
                var dados = new Dictionary<string, string>
                {
                    ["Combustivel"] = Combustivel,
                    ["Tracao"] = Tracao,
                    ["Ano"] = Ano,
                    ["Motor"] = Motor,
                    ["Potencia"] = Potencia
                };

                bool sucesso = await _fileUploadService.SendFilesToBackend_GM(
                    motor: motorizacao,
                    vin: Vin,
                    carro: "S10",
                    ingestion_type: "6T_S10",
                    dados_categoria_operacao: dados
                );

                if (sucesso)
                {
                    ShowSuccess("Arquivo GM S10 gerado com sucesso.");
                    // This follow-up notice is shown only after a successful generation.
                    NotificationService.ShowInfo("Atencao: se gravar com Launch, Thinkcar, Eaata ou Topdon, use apenas o arquivo Micro e descarte a EEPROM", 8);
                }
                else
                {
                    ShowError("Falha ao gerar arquivo. Tente novamente.");
                }
            }, "Gerando arquivos GM S10...");
        }

        #region Constantes

        /// <summary>
        /// Diesel year lists keyed by traction and power; AnosFlex applies to every Flex selection.
        /// </summary>
        private static readonly string[] AnosDiesel4x2_200Cv = { "2016" };
        private static readonly string[] AnosDiesel4x4_180Cv = { "2012", "2013" };
        private static readonly string[] AnosDiesel4x4_200Cv = { "2014", "2015", "2016", "2017", "2018", "2019", "2020", "2021", "2022", "2023", "2024" };
        private static readonly string[] AnosFlex = { "2014", "2015", "2016", "2017", "2018", "2019", "2020", "2021" };
        
        private static readonly string[] Tracao4x2 = { "4x2" };
        private static readonly string[] Tracao4x4 = { "4x4" };
        private static readonly string[] TracaoAmbas = { "4x2", "4x4" };
        
        private static readonly string[] Motor25 = { "2.5" };
        private static readonly string[] Motor28 = { "2.8" };
        
        private static readonly string[] Potencia180 = { "180Cv" };
        private static readonly string[] Potencia200 = { "200Cv" };
        private static readonly string[] Potencia206 = { "206Cv" };
        private static readonly string[] Potencia180200 = { "180Cv", "200Cv" };
        
        /// <summary>
        /// The order here is the order of the fuel choices in the UI, and the values must match
        /// DIESEL and FLEX for the comparisons to work.
        /// </summary>
        private static readonly string[] CombustiveisDisponiveis = { "Diesel", "Flex" };

        #endregion
    }
}
