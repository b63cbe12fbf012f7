using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.State;
using LandaDex.Models;
using LandaDex.ViewModels.Shared;

namespace LandaDex.ViewModels.GM
{
    public class Page6TG1ViewModel : BaseViewModel
    {
        private readonly FileUploadService _fileUploadService;

        // Regras de motor por carro e modulo (as mesmas do formulario GM TCM)
        private readonly SharedViewModel _regras = new SharedViewModel();

        private string _modeloModulo;
        private string _modeloCarro;
        private string _tipoMotor;
        private string _vin;
        private ObservableCollection<string> _motoresDisponiveis;
        private bool _isMotorVisible;

        public string ModeloModulo
        {
            get => _modeloModulo;
            set
            {
                if (SetProperty(ref _modeloModulo, value))
                    AtualizarMotoresDisponiveis();
            }
        }

        public string ModeloCarro
        {
            get => _modeloCarro;
            set
            {
                if (SetProperty(ref _modeloCarro, value))
                    AtualizarMotoresDisponiveis();
            }
        }

        public string TipoMotor
        {
            get => _tipoMotor;
            set => SetProperty(ref _tipoMotor, value);
        }

        public string Vin
        {
            get => _vin;
            set => SetProperty(ref _vin, value);
        }

        // Opções de motor (combo visível só quando o carro tem mais de um motor no módulo)
        public ObservableCollection<string> MotoresDisponiveis
        {
            get => _motoresDisponiveis;
            set => SetProperty(ref _motoresDisponiveis, value);
        }

        public bool IsMotorVisible
        {
            get => _isMotorVisible;
            set => SetProperty(ref _isMotorVisible, value);
        }

        public ICommand GerarArquivoCommand { get; }

        public Page6TG1ViewModel(
            IAuthService authService,
            IStateManager stateManager,
            FileUploadService fileUploadService) : base(authService, null, stateManager)
        {
            _fileUploadService = fileUploadService ?? throw new ArgumentNullException(nameof(fileUploadService));

            GerarArquivoCommand = new RelayCommand(async () => await GerarArquivoAsync());
        }

        private void AtualizarMotoresDisponiveis()
        {
            _regras.ModeloCarro = ModeloCarro;
            _regras.ModeloModulo = ModeloModulo;

            IsMotorVisible = _regras.IsComboBoxVisible;
            MotoresDisponiveis = new ObservableCollection<string>(_regras.TiposMotorDisponiveis);

            if (!IsMotorVisible)
                TipoMotor = _regras.TipoMotor;
            else if (!MotoresDisponiveis.Contains(TipoMotor))
                TipoMotor = MotoresDisponiveis.FirstOrDefault();
        }

        private async Task GerarArquivoAsync()
        {
            await ExecuteAsync(async () =>
            {
                if (string.IsNullOrEmpty(Vin) || Vin.Length != 17)
                {
                    ShowError("O VIN deve ter exatamente 17 digitos.");
                    return;
                }

                var dados = new Dictionary<string, string> { ["Motor"] = TipoMotor };

                bool sucesso = await _fileUploadService.SendFilesToBackend_GM(
                    motor: TipoMotor,
                    vin: Vin,
                    carro: ModeloCarro,
                    ingestion_type: ModeloModulo,
                    dados_categoria_operacao: dados
                );

                if (sucesso)
                {
                    ShowSuccess($"Arquivo GM {ModeloModulo} gerado com sucesso.");
                }
                else
                {
                    ShowError("Falha ao gerar arquivo. Tente novamente.");
                }
            }, $"Gerando arquivos GM {ModeloModulo}...");
        }
    }
}
