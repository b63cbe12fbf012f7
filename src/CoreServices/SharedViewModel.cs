using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;

namespace LandaDex
{
    // Classe que implementa INotifyPropertyChanged
    public class SharedViewModel : INotifyPropertyChanged
    {
        private string _info;
        private string _modeloCarro;
        private string _modeloModulo;

        private string _tituloModulo;
        private string _moduloText;
        private string _tipoMotor;
        private string _tipoMotorText;
        private string _vin;
        private string _vinText;

        // Propriedades
        public string Info
        {
            get => _info;
            set
            {
                _info = value;
                OnPropertyChanged(nameof(Info));
            }
        }

        public string ModeloCarro
        {
            get => _modeloCarro;
            set
            {
                _modeloCarro = value;
                OnPropertyChanged(nameof(ModeloCarro));
                AtualizarTiposMotorDisponiveis();
                AtualizarVisibilidade();
                AtualizarTipoMotor();
            }
        }

        public string ModeloModulo
        {
            get => _modeloModulo;
            set
            {
                _modeloModulo = value;
                OnPropertyChanged(nameof(ModeloModulo));
                AtualizarTiposMotorDisponiveis();
                AtualizarVisibilidade();
                AtualizarPainel();

                AtualizarTipoMotor();
            }
        }
        public string TituloModulo
        {
            get => _tituloModulo;
            set { if (_tituloModulo != value) { _tituloModulo = value; OnPropertyChanged(nameof(TituloModulo)); } }
        }
        public string ModuloText
        {
            get => _moduloText;
            set { if (_moduloText != value) { _moduloText = value; OnPropertyChanged(nameof(ModuloText)); } }
        }

        public string TipoMotor
        {
            get => _tipoMotor;
            set
            {
                _tipoMotor = value;
                OnPropertyChanged(nameof(TipoMotor));
                AtualizarPainel();
            }
        }
        public string TipoMotorText
        {
            get => _tipoMotorText;
            set { if (_tipoMotorText != value) { _tipoMotorText = value; OnPropertyChanged(nameof(TipoMotorText)); } }
        }

        public string Vin
        {
            get => _vin;
            set
            {
                _vin = value;
                OnPropertyChanged(nameof(Vin));
                AtualizarPainel();
            }
        }
        public string VinText
        {
            get => _vinText;
            set { if (_vinText != value) { _vinText = value; OnPropertyChanged(nameof(VinText)); } }
        }

        // Atualiza o painel de informacoes de motor e VIN
        private void AtualizarPainel()
        {
            TipoMotorText = _tipoMotor ?? "";
            VinText = _vin ?? "";
        }

        public void ResetVinText()
        {
            Vin = string.Empty; // Define o valor como vazio
            AtualizarPainel();  // Garante que a atualização seja refletida
        }

        private ObservableCollection<string> _tiposMotorDisponiveis = new ObservableCollection<string>();
        public ObservableCollection<string> TiposMotorDisponiveis
        {
            get => _tiposMotorDisponiveis;
            set
            {
                _tiposMotorDisponiveis = value;
                OnPropertyChanged(nameof(TiposMotorDisponiveis)); // Notifica a UI
            }
        }

        private readonly Dictionary<(string modeloCarro, string modeloModulo), bool> ComboBoxVisibilityRules
            = new Dictionary<(string modeloCarro, string modeloModulo), bool>
            {
        { ("Sonic", "6T_G1"), false },
        { ("Sonic", "6T_G2"), false },
        { ("Cruze", "6T_G1"), false },
        { ("Cruze", "6T_G2"), false },
        { ("Spin", "6T_G1"), false },
        { ("Spin", "6T_G2"), false },
        { ("Spin", "6T_G3"), false },
        { ("Cobalt", "6T_G1"), false },
        { ("Cobalt", "6T_G2"), false },
        { ("Cobalt", "6T_G3"), false },
        { ("Prisma", "6T_G2"), false },
        { ("Prisma", "6T_G3"), false },
        { ("Onix", "6T_G2"), false },
        { ("Onix", "6T_G3"), false },
        { ("S10", "6T_S10"), false },
            };

        private readonly Dictionary<(string modeloCarro, string modeloModulo), List<string>> ComboBoxItemsRules
            = new Dictionary<(string modeloCarro, string modeloModulo), List<string>>
            {
        { ("Captiva", "6T_G1"), new List<string> { "2.4", "3.0_V6" } },
        { ("Captiva", "6T_G2"), new List<string> { "2.4", "3.0_V6" } },
        { ("Cruze", "6T_G3"), new List<string> { "1.4", "1.4_TURBO" } },
        { ("Tracker", "6T_G2"), new List<string> { "1.8_2014_2015", "1.8_2016_2017" } },
        { ("Tracker", "6T_G3"), new List<string> { "1.4_2018_2019" } }
            };

        private bool _isComboBoxVisible = true;
        public bool IsComboBoxVisible
        {
            get => _isComboBoxVisible;
            set
            {
                if (_isComboBoxVisible != value)
                {
                    _isComboBoxVisible = value;
                    OnPropertyChanged(nameof(IsComboBoxVisible));
                }
            }
        }

        private void AtualizarTiposMotorDisponiveis()
        {
            // Verifica visibilidade
            if (ComboBoxVisibilityRules.TryGetValue((ModeloCarro, ModeloModulo), out var isVisible))
            {
                IsComboBoxVisible = isVisible;
                if (!isVisible)
                {
                    TiposMotorDisponiveis.Clear();
                    return;
                }
            }
            else
            {
                IsComboBoxVisible = true;
            }

            TiposMotorDisponiveis.Clear();

            if (ComboBoxItemsRules.TryGetValue((ModeloCarro, ModeloModulo), out var items))
            {
                foreach (var item in items)
                {
                    TiposMotorDisponiveis.Add(item);
                }
            }
            else
            {
                TiposMotorDisponiveis.Add("N/A");
            }
        }

        public void AtualizarTipoMotor()
        {
            if (new[] { "Spin", "Cobalt" }.Contains(ModeloCarro))
            {
                TipoMotor = "1.8";
            }
            else if (new[] { "Prisma", "Onix" }.Contains(ModeloCarro))
            {
                TipoMotor = "1.4";
            }
            else if (new[] { "Sonic" }.Contains(ModeloCarro))
            {
                TipoMotor = "1.6";
            }
            else if (ModeloCarro == "Cruze" && new[] { "6T_G1", "6T_G2" }.Contains(ModeloModulo))
            {
                TipoMotor = "1.8";
            }
            else
            {
                TipoMotor = ""; // Vazio, pois não se aplica
            }
        }

        private bool _is6TG1Visible = true;
        public bool Is6TG1Visible
        {
            get => _is6TG1Visible;
            set { _is6TG1Visible = value; OnPropertyChanged(nameof(Is6TG1Visible)); }
        }

        private bool _is6TG2Visible = true;
        public bool Is6TG2Visible
        {
            get => _is6TG2Visible;
            set { _is6TG2Visible = value; OnPropertyChanged(nameof(Is6TG2Visible)); }
        }

        private bool _is6TG3Visible = true;
        public bool Is6TG3Visible
        {
            get => _is6TG3Visible;
            set { _is6TG3Visible = value; OnPropertyChanged(nameof(Is6TG3Visible)); }
        }

        private bool _is6T70Visible = true;
        public bool Is6T70Visible
        {
            get => _is6T70Visible;
            set { _is6T70Visible = value; OnPropertyChanged(nameof(Is6T70Visible)); }
        }

        private bool _is6L50Visible = true;
        public bool Is6L50Visible
        {
            get => _is6L50Visible;
            set { _is6L50Visible = value; OnPropertyChanged(nameof(Is6L50Visible)); }
        }
        private bool _isS10Visible;
        public bool IsS10Visible
        {
            get => _isS10Visible;
            set { _isS10Visible = value; OnPropertyChanged(nameof(IsS10Visible)); }
        }

        private void AtualizarVisibilidade()
        {
            IsS10Visible = false;
            if (ModeloCarro == "Captiva")
            {
                Is6TG1Visible = true;
                Is6TG2Visible = true;
                Is6TG3Visible = false;
                Is6T70Visible = false;
                Is6L50Visible = false;
            }

            if (ModeloCarro == "Sonic")
            {
                Is6TG1Visible = true;
                Is6TG2Visible = true;
                Is6TG3Visible = false;
                Is6T70Visible = false;
                Is6L50Visible = false;
            }

            if (ModeloCarro == "Cruze")
            {
                Is6TG1Visible = true;
                Is6TG2Visible = true;
                Is6TG3Visible = true;
                Is6T70Visible = false;
                Is6L50Visible = false;
            }

            if (ModeloCarro == "Spin")
            {
                Is6TG1Visible = true;
                Is6TG2Visible = true;
                Is6TG3Visible = true;
                Is6T70Visible = false;
                Is6L50Visible = false;
            }

            if (ModeloCarro == "Cobalt")
            {
                Is6TG1Visible = true;
                Is6TG2Visible = true;
                Is6TG3Visible = true;
                Is6T70Visible = false;
                Is6L50Visible = false;
            }

            if (ModeloCarro == "Prisma")
            {
                Is6TG1Visible = false;
                Is6TG2Visible = true;
                Is6TG3Visible = true;
                Is6T70Visible = false;
                Is6L50Visible = false;
            }

            if (ModeloCarro == "Onix")
            {
                Is6TG1Visible = false;
                Is6TG2Visible = true;
                Is6TG3Visible = true;
                Is6T70Visible = false;
                Is6L50Visible = false;
            }
            if (ModeloCarro == "S10")
            {
                Is6TG1Visible = false;
                Is6TG2Visible = false;
                Is6TG3Visible = false;
                Is6T70Visible = false;
                Is6L50Visible = false;
                IsS10Visible = true;
            }
            if (ModeloCarro == "Tracker")
            {
                Is6TG1Visible = false;
                Is6TG2Visible = true;
                Is6TG3Visible = true;
                Is6T70Visible = false;
                Is6L50Visible = false;
            }
        }



        // INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
