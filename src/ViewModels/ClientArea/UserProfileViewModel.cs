/*
 * Backs the client's profile edit screen: it loads the current profile from the profile service
 * into bindable properties, filters edits as they are typed, checks required fields, and sends the
 * whole profile back on save. Many text setters pass input through one of three filters that strip
 * disallowed characters and cut the result to a maximum length. Because loading also assigns
 * through these setters, loaded values and typed values end up in the same shape. The scanner and
 * programmer lists are created in the constructor and changed in place by the add and remove
 * commands. After a successful save, or on cancel, the region manager is asked to show the client
 * dashboard.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using LandaDex.CoreServices;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.Navigation;
using LandaDex.Models.ClientArea;
using LandaDex.Models.ClientArea.Services;
using Prism.Regions;

namespace LandaDex.ViewModels.ClientArea
{
    /// <summary>
    /// ViewModel para edição de perfil do usuário/cliente.
    /// </summary>
    public class UserProfileViewModel : ClientBaseViewModel
    {
        #region Campos Privados

        private readonly IRegionManager _regionManager;
        /// <summary>
        /// Taken from the Profile member of the client area service passed to the constructor; both
        /// loading and saving go through it.
        /// </summary>
        private readonly ClientProfileService _profileService;
        private string _fullName = string.Empty;
        private string _email = string.Empty;
        private string _celular = string.Empty;
        private string _shopName = string.Empty;
        private string _cpf = string.Empty;
        private string _cnpj = string.Empty;
        private string _fiscalCep = string.Empty;
        private string _fiscalLogradouro = string.Empty;
        private string _fiscalNumero = string.Empty;
        private string _fiscalComplemento = string.Empty;
        private string _fiscalBairro = string.Empty;
        private string _fiscalCidade = string.Empty;
        private string _fiscalCidadeIbge = string.Empty;
        private string _fiscalEstado = string.Empty;
        private string _technicianName = string.Empty;
        private string _technicianPhone = string.Empty;
        private string _osVersion = string.Empty;
        private string _internetProvider = string.Empty;
        /// <summary>
        /// Nullable so that an empty speed box can mean "no value"; save treats null and values of
        /// zero or less as missing.
        /// </summary>
        private int? _internetSpeedMbps;
        private string _telegram = string.Empty;
        private string _instagram = string.Empty;
        /// <summary>
        /// Created in the constructor and normally changed in place; the list setters can still
        /// replace them with another instance.
        /// </summary>
        private ObservableCollection<EquipmentInfo> _scanners;
        private ObservableCollection<EquipmentInfo> _programmers;

        #endregion

        #region Propriedades

        /// <summary>
        /// Nome completo
        /// </summary>
        public string FullName
        {
            get => _fullName;
            set
            {
                // Keeps only letters, accented letters and whitespace, up to 50 characters. For
                // example, "João 2º" becomes "João " with the trailing space kept. A change is
                // raised only when the filtered result differs from the stored value.
                var validatedValue = ValidateLettersOnly(value, 50);
                if (_fullName != validatedValue)
                {
                    _fullName = validatedValue;
                    OnPropertyChanged(nameof(FullName));
                }
            }
        }

        /// <summary>
        /// Email
        /// </summary>
        public string Email
        {
            // Unlike most fields here, the email is stored as given, with no filtering, trimming
            // or null replacement.
            get => _email;
            set
            {
                _email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        /// <summary>
        /// Celular/WhatsApp
        /// </summary>
        public string Celular
        {
            get => _celular;
            set
            {
                // Keeps digits only, up to 11. For example, "(11) 98765-4321" becomes
                // "11987654321".
                var validatedValue = ValidateNumbersOnly(value, 11);
                if (_celular != validatedValue)
                {
                    _celular = validatedValue;
                    OnPropertyChanged(nameof(Celular));
                }
            }
        }

        /// <summary>
        /// Nome da oficina
        /// </summary>
        public string ShopName
        {
            get => _shopName;
            set
            {
                // Allows letters, digits and whitespace with no extra symbols, so punctuation such
                // as "&" or "-" in a shop name is removed.
                var validatedValue = ValidateLettersAndNumbers(value, 50);
                if (_shopName != validatedValue)
                {
                    _shopName = validatedValue;
                    OnPropertyChanged(nameof(ShopName));
                }
            }
        }

        /// <summary>
        /// CPF
        /// </summary>
        public string Cpf
        {
            get => _cpf;
            set
            {
                // Formatting is dropped, so "123.456.789-09" is stored as "12345678909"; no
                // check-digit test is done here.
                var validatedValue = ValidateNumbersOnly(value, 11);
                if (_cpf != validatedValue)
                {
                    _cpf = validatedValue;
                    OnPropertyChanged(nameof(Cpf));
                }
            }
        }

        /// <summary>
        /// CNPJ
        /// </summary>
        public string Cnpj
        {
            get => _cnpj;
            set
            {
                // Same digit filter as the CPF, but with a 14-digit limit; anything past the
                // fourteenth digit is cut off.
                var validatedValue = ValidateNumbersOnly(value, 14);
                if (_cnpj != validatedValue)
                {
                    _cnpj = validatedValue;
                    OnPropertyChanged(nameof(Cnpj));
                }
            }
        }

        /// <summary>
        /// The fiscal address properties only replace null with an empty string. They raise a
        /// change on every assignment, even when the value is the same.
        /// </summary>
        public string FiscalCep
        {
            get => _fiscalCep;
            set { _fiscalCep = value ?? string.Empty; OnPropertyChanged(nameof(FiscalCep)); }
        }

        public string FiscalLogradouro
        {
            get => _fiscalLogradouro;
            set { _fiscalLogradouro = value ?? string.Empty; OnPropertyChanged(nameof(FiscalLogradouro)); }
        }

        public string FiscalNumero
        {
            get => _fiscalNumero;
            set { _fiscalNumero = value ?? string.Empty; OnPropertyChanged(nameof(FiscalNumero)); }
        }

        public string FiscalComplemento
        {
            get => _fiscalComplemento;
            set { _fiscalComplemento = value ?? string.Empty; OnPropertyChanged(nameof(FiscalComplemento)); }
        }

        public string FiscalBairro
        {
            get => _fiscalBairro;
            set { _fiscalBairro = value ?? string.Empty; OnPropertyChanged(nameof(FiscalBairro)); }
        }

        public string FiscalCidade
        {
            get => _fiscalCidade;
            set { _fiscalCidade = value ?? string.Empty; OnPropertyChanged(nameof(FiscalCidade)); }
        }

        public string FiscalCidadeIbge
        {
            get => _fiscalCidadeIbge;
            set { _fiscalCidadeIbge = value ?? string.Empty; OnPropertyChanged(nameof(FiscalCidadeIbge)); }
        }

        public string FiscalEstado
        {
            get => _fiscalEstado;
            set { _fiscalEstado = value ?? string.Empty; OnPropertyChanged(nameof(FiscalEstado)); }
        }

        /// <summary>
        /// Nome do técnico
        /// </summary>
        public string TechnicianName
        {
            get => _technicianName;
            set
            {
                // Uses the same letters-only rule and 50-character limit as the full name.
                var validatedValue = ValidateLettersOnly(value, 50);
                if (_technicianName != validatedValue)
                {
                    _technicianName = validatedValue;
                    OnPropertyChanged(nameof(TechnicianName));
                }
            }
        }

        /// <summary>
        /// Telefone do técnico
        /// </summary>
        public string TechnicianPhone
        {
            get => _technicianPhone;
            set
            {
                // Uses the same 11-digit rule as the client's phone.
                var validatedValue = ValidateNumbersOnly(value, 11);
                if (_technicianPhone != validatedValue)
                {
                    _technicianPhone = validatedValue;
                    OnPropertyChanged(nameof(TechnicianPhone));
                }
            }
        }

        /// <summary>
        /// Versão do Sistema Operacional
        /// </summary>
        public string OsVersion
        {
            get => _osVersion;
            set
            {
                // No check against OsVersionOptions is made, so a loaded value that is not in the
                // list is kept as it is.
                _osVersion = value ?? string.Empty;
                OnPropertyChanged(nameof(OsVersion));
            }
        }

        /// <summary>
        /// Opções de versão do SO
        /// </summary>
        public ObservableCollection<string> OsVersionOptions { get; private set; }

        /// <summary>
        /// Provedor de Internet
        /// </summary>
        public string InternetProvider
        {
            get => _internetProvider;
            set
            {
                // Letters only with a 20-character limit, so a provider name containing digits
                // loses them.
                var validatedValue = ValidateLettersOnly(value, 20);
                if (_internetProvider != validatedValue)
                {
                    _internetProvider = validatedValue;
                    OnPropertyChanged(nameof(InternetProvider));
                }
            }
        }

        /// <summary>
        /// Velocidade de Internet (Mbps)
        /// </summary>
        public int? InternetSpeedMbps
        {
            get => _internetSpeedMbps;
            set
            {
                // Also raises a change for InternetSpeedMbpsText, so a box bound to the text form
                // refreshes whenever the number changes, including when it is set from loading.
                _internetSpeedMbps = value;
                OnPropertyChanged(nameof(InternetSpeedMbps));
                OnPropertyChanged(nameof(InternetSpeedMbpsText));
            }
        }

        /// <summary>
        /// Velocidade de Internet (string para TextBox)
        /// </summary>
        public string InternetSpeedMbpsText
        {
            // Shows the number in plain digits, or an empty string when there is no speed.
            get => InternetSpeedMbps?.ToString() ?? string.Empty;
            set
            {
                // The five-digit limit keeps the value within int range, so the parse below cannot
                // overflow. For example, "12a34567" becomes "1234567", which is cut to "12345" and
                // stored as 12345.
                var validatedValue = ValidateNumbersOnly(value, 5);
                // Any non-empty result of the digit filter parses, so the empty case below covers
                // input that had no digits at all, such as "abc", and clears the speed.
                if (int.TryParse(validatedValue, out int speed))
                {
                    InternetSpeedMbps = speed;
                }
                else if (string.IsNullOrEmpty(validatedValue))
                {
                    // Setting null through the numeric property also raises the text change, so
                    // the box shows an empty string again.
                    InternetSpeedMbps = null;
                }
            }
        }

        /// <summary>
        /// Telegram
        /// </summary>
        public string Telegram
        {
            get => _telegram;
            set
            {
                // The extra "_." lets underscores and dots through, as used in user names; "@" is
                // stripped, so "@my.user" is stored as "my.user".
                var validatedValue = ValidateLettersAndNumbers(value, 30, "_.");
                if (_telegram != validatedValue)
                {
                    _telegram = validatedValue;
                    OnPropertyChanged(nameof(Telegram));
                }
            }
        }

        /// <summary>
        /// Instagram
        /// </summary>
        public string Instagram
        {
            get => _instagram;
            set
            {
                var validatedValue = ValidateLettersAndNumbers(value, 30, "_.");
                if (_instagram != validatedValue)
                {
                    _instagram = validatedValue;
                    OnPropertyChanged(nameof(Instagram));
                }
            }
        }

        /// <summary>
        /// Lista de scanners/digitalizadores cadastrados
        /// </summary>
        public ObservableCollection<EquipmentInfo> Scanners
        {
            // Assigning a new collection raises a change so the bound list rebinds; the add and
            // remove commands work on whatever instance is current.
            get => _scanners;
            set
            {
                _scanners = value;
                OnPropertyChanged(nameof(Scanners));
            }
        }

        /// <summary>
        /// Lista de programadores cadastrados
        /// </summary>
        public ObservableCollection<EquipmentInfo> Programmers
        {
            get => _programmers;
            set
            {
                _programmers = value;
                OnPropertyChanged(nameof(Programmers));
            }
        }

        #endregion

        #region Comandos

        public ICommand SaveProfileCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public ICommand AddScannerCommand { get; private set; }
        public ICommand RemoveScannerCommand { get; private set; }
        public ICommand AddProgrammerCommand { get; private set; }
        public ICommand RemoveProgrammerCommand { get; private set; }

        #endregion

        #region Construtor

        public UserProfileViewModel(
            IAuthService authService,
            INavigationService navigationService,
            IRegionManager regionManager,
            ClientAreaService clientAreaService)
            : base(authService, navigationService, clientAreaService)
        {
            // The region manager is the only dependency checked for null here; NavigateBack relies
            // on it.
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
            // The client area service is dereferenced right away to get its profile service.
            _profileService = clientAreaService.Profile;

            // The collections are created before the commands, so the add commands can be used
            // before any profile has loaded.
            _scanners = new ObservableCollection<EquipmentInfo>();
            _programmers = new ObservableCollection<EquipmentInfo>();

            InitializeOptions();
            InitializeCommands();
        }

        private void InitializeCommands()
        {
            // The async save is wrapped in a parameterless lambda so it fits the plain
            // RelayCommand shape.
            SaveProfileCommand = new RelayCommand(async () => await SaveProfileAsync());
            CancelCommand = new RelayCommand(Cancel);
            AddScannerCommand = new RelayCommand(AddScanner);
            // The remove commands take the item to remove as their parameter, typically the row
            // the button belongs to.
            RemoveScannerCommand = new RelayCommand<EquipmentInfo>(RemoveScanner);
            AddProgrammerCommand = new RelayCommand(AddProgrammer);
            RemoveProgrammerCommand = new RelayCommand<EquipmentInfo>(RemoveProgrammer);
        }

        private void InitializeOptions()
        {
            // Fixed choices offered for the operating system; they do not limit what OsVersion can
            // hold.
            OsVersionOptions = new ObservableCollection<string>
            {
                "Windows 7",
                "Windows 10",
                "Windows 11"
            };
        }

        #endregion

        #region Métodos

        /// <summary>
        /// Sets the loading flags directly, rather than through the wrapper used by save, and
        /// always clears IsLoading in the finally block.
        /// </summary>
        private async Task LoadProfileAsync()
        {
            IsLoading = true;
            LoadingMessage = "Carregando perfil...";

            try
            {
                // A null result is treated as "profile not found"; an exception is reported with
                // its message.
                var profile = await _profileService.GetProfileAsync();

                if (profile != null)
                {
                    // Assigning through the properties re-applies the filters, so stored values
                    // with formatting or over-long text are cleaned as they are loaded.
                    FullName = profile.FullName ?? string.Empty;
                    Email = profile.Email ?? string.Empty;
                    Celular = profile.Celular ?? string.Empty;
                    ShopName = profile.ShopName ?? string.Empty;
                    Cpf = profile.Cpf ?? string.Empty;
                    Cnpj = profile.Cnpj ?? string.Empty;
                    FiscalCep = profile.FiscalCep ?? string.Empty;
                    FiscalLogradouro = profile.FiscalLogradouro ?? string.Empty;
                    FiscalNumero = profile.FiscalNumero ?? string.Empty;
                    FiscalComplemento = profile.FiscalComplemento ?? string.Empty;
                    FiscalBairro = profile.FiscalBairro ?? string.Empty;
                    FiscalCidade = profile.FiscalCidade ?? string.Empty;
                    FiscalCidadeIbge = profile.FiscalCidadeIbge ?? string.Empty;
                    FiscalEstado = profile.FiscalEstado ?? string.Empty;
                    TechnicianName = profile.TechnicianName ?? string.Empty;
                    TechnicianPhone = profile.TechnicianPhone ?? string.Empty;
                    OsVersion = profile.OsVersion ?? string.Empty;
                    InternetProvider = profile.InternetProvider ?? string.Empty;
                    // Assigned directly as a number, so it skips the five-digit text filter.
                    InternetSpeedMbps = profile.InternetSpeedMbps;
                    Telegram = profile.Telegram ?? string.Empty;
                    Instagram = profile.Instagram ?? string.Empty;

                    // A null list from the service leaves the current items untouched, while a
                    // non-null list replaces them. Clearing and refilling keeps the same
                    // collection instance that the view is bound to.
                    if (profile.Scanners != null)
                    {
                        Scanners.Clear();
                        foreach (var scanner in profile.Scanners)
                            Scanners.Add(scanner);
                    }

                    if (profile.Programmers != null)
                    {
                        Programmers.Clear();
                        foreach (var programmer in profile.Programmers)
                            Programmers.Add(programmer);
                    }
                }
                else
                {
                    ShowError("Perfil nao encontrado");
                }
            }
            catch (Exception ex)
            {
                ShowError($"Erro ao carregar perfil: {ex.Message}");
            }
            finally
            {
                // Runs on success, on "not found" and on error alike.
                IsLoading = false;
            }
        }

        /// <summary>
        /// Runs inside ExecuteWithLoadingAsync with the message "Salvando perfil...". All missing
        /// required fields are gathered first so that a single notification can list them together.
        /// </summary>
        private async Task SaveProfileAsync()
        {
            await ExecuteWithLoadingAsync(async () =>
            {
                try
                {
                    // Validar campos obrigatórios
                    var missingFields = new System.Collections.Generic.List<string>();

                    // Email, CNPJ and the fiscal address are not required; every field checked
                    // here must be non-blank.
                    if (string.IsNullOrWhiteSpace(FullName))
                        missingFields.Add("Nome completo");

                    if (string.IsNullOrWhiteSpace(Celular))
                        missingFields.Add("Telefone/WhatsApp");

                    if (string.IsNullOrWhiteSpace(Telegram))
                        missingFields.Add("Telegram");

                    if (string.IsNullOrWhiteSpace(Instagram))
                        missingFields.Add("Instagram");

                    if (string.IsNullOrWhiteSpace(Cpf))
                        missingFields.Add("CPF");

                    if (string.IsNullOrWhiteSpace(ShopName))
                        missingFields.Add("Nome da Oficina");

                    if (string.IsNullOrWhiteSpace(TechnicianName))
                        missingFields.Add("Nome do tecnico");

                    if (string.IsNullOrWhiteSpace(TechnicianPhone))
                        missingFields.Add("Telefone do tecnico");

                    if (string.IsNullOrWhiteSpace(InternetProvider))
                        missingFields.Add("Provedor de Internet");

                    // A speed of 0, which the text box accepts from input such as "0" or "00000",
                    // counts as missing.
                    if (InternetSpeedMbps == null || InternetSpeedMbps <= 0)
                        missingFields.Add("Velocidade da Internet (Mbps)");

                    if (string.IsNullOrWhiteSpace(OsVersion))
                        missingFields.Add("Versão do Sistema Operacional");

                    // Only the number of entries is checked, so a blank entry added with the add
                    // button is enough to pass.
                    if (Scanners == null || Scanners.Count == 0)
                        missingFields.Add("Scanner (adicionar pelo menos 1)");

                    if (Programmers == null || Programmers.Count == 0)
                        missingFields.Add("Programador (adicionar pelo menos 1)");

                    // When anything is missing, the method returns without calling the service.
                    // The message lists the field labels in the order they were checked, separated
                    // by commas.
                    if (missingFields.Count > 0)
                    {
                        var missingFieldsList = string.Join(", ", missingFields);
                        NotificationService.ShowError(
                            $"Campos obrigatorios faltando: {missingFieldsList}",
                            8);
                        return;
                    }

                    // Builds a new profile from the current property values. The equipment lists
                    // are copied into new lists, so later edits to the on-screen collections do
                    // not change the object that was sent.
                    var profile = new ClientUserProfile
                    {
                        FullName = FullName,
                        Email = Email,
                        Celular = Celular,
                        ShopName = ShopName,
                        Cpf = Cpf,
                        Cnpj = Cnpj,
                        FiscalCep = FiscalCep,
                        FiscalLogradouro = FiscalLogradouro,
                        FiscalNumero = FiscalNumero,
                        FiscalComplemento = FiscalComplemento,
                        FiscalBairro = FiscalBairro,
                        FiscalCidade = FiscalCidade,
                        FiscalCidadeIbge = FiscalCidadeIbge,
                        FiscalEstado = FiscalEstado,
                        TechnicianName = TechnicianName,
                        TechnicianPhone = TechnicianPhone,
                        OsVersion = OsVersion,
                        InternetProvider = InternetProvider,
                        InternetSpeedMbps = InternetSpeedMbps,
                        Telegram = Telegram,
                        Instagram = Instagram,
                        Scanners = Scanners?.ToList() ?? new System.Collections.Generic.List<EquipmentInfo>(),
                        Programmers = Programmers?.ToList() ?? new System.Collections.Generic.List<EquipmentInfo>()
                    };

                    // The service reports the outcome as a boolean; a false result shows a retry
                    // message and keeps the user on this screen.
                    bool success = await _profileService.UpdateProfileAsync(profile);

                    if (success)
                    {
                        ShowSuccess("Perfil atualizado com sucesso!");
                        // Waits two seconds so the success message can be seen before the view
                        // switches to the dashboard.
                        await Task.Delay(2000);
                        NavigateBack();
                    }
                    else
                    {
                        ShowError("Falha ao salvar perfil. Tente novamente.");
                    }
                }
                catch (Exception ex)
                {
                    ShowError($"Erro ao salvar perfil: {ex.Message}");
                }
            }, "Salvando perfil...");
        }

        /// <summary>
        /// Leaves without saving; nothing is reset, so unsaved edits stay in this instance.
        /// </summary>
        private void Cancel()
        {
            NavigateBack();
        }

        /// <summary>
        /// Sends a navigation request to "MainRegion" for "ClientArea/Dashboard". If the first
        /// request throws, the same request is made once more; an exception from that second
        /// request is not caught here.
        /// </summary>
        private void NavigateBack()
        {
            try
            {
                // Voltar para o dashboard
                if (_regionManager != null)
                {
                    _regionManager.RequestNavigate("MainRegion", "ClientArea/Dashboard");
                }
            }
            catch (Exception)
            {
                // Se falhar, tentar novamente
                if (_regionManager != null)
                {
                    _regionManager.RequestNavigate("MainRegion", "ClientArea/Dashboard");
                }
            }
        }

        /// <summary>
        /// Adds an empty brand and model entry for the user to fill in on the list.
        /// </summary>
        private void AddScanner()
        {
            Scanners.Add(new EquipmentInfo { Marca = "", Modelo = "" });
        }

        /// <summary>
        /// A null parameter, or an item that is not in the list, is ignored.
        /// </summary>
        private void RemoveScanner(EquipmentInfo scanner)
        {
            if (scanner != null && Scanners.Contains(scanner))
            {
                Scanners.Remove(scanner);
            }
        }

        /// <summary>
        /// Works the same way as AddScanner, but for the programmer list.
        /// </summary>
        private void AddProgrammer()
        {
            Programmers.Add(new EquipmentInfo { Marca = "", Modelo = "" });
        }

        /// <summary>
        /// Works the same way as RemoveScanner, but for the programmer list.
        /// </summary>
        private void RemoveProgrammer(EquipmentInfo programmer)
        {
            if (programmer != null && Programmers.Contains(programmer))
            {
                Programmers.Remove(programmer);
            }
        }

        /// <summary>
        /// Aceita apenas letras e espaços, com limite de caracteres
        /// </summary>
        private string ValidateLettersOnly(string value, int maxLength)
        {
            // Null and empty input both become an empty string, so the filtered properties never
            // store null. The length limit is applied after filtering, so characters that are
            // removed do not count toward it.
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            // Aceita apenas letras (a-z, A-Z, incluindo acentos) e espaços
            var filtered = System.Text.RegularExpressions.Regex.Replace(
                value,
                @"[^a-zA-ZàáâãäåæçèéêëìíîïðñòóôõöøùúûüýÿÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖØÙÚÛÜÝŸ\s]",
                "");

            // Aplica limite de caracteres
            if (filtered.Length > maxLength)
                filtered = filtered.Substring(0, maxLength);

            return filtered;
        }

        /// <summary>
        /// Aceita apenas números, com limite de caracteres
        /// </summary>
        private string ValidateNumbersOnly(string value, int maxLength)
        {
            // Only ASCII 0 to 9 are kept; the limit then keeps the leading digits. For example,
            // with a limit of 11, "123456789012" becomes "12345678901".
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            // Aceita apenas números (0-9)
            var filtered = System.Text.RegularExpressions.Regex.Replace(value, @"[^0-9]", "");

            // Aplica limite de caracteres
            if (filtered.Length > maxLength)
                filtered = filtered.Substring(0, maxLength);

            return filtered;
        }

        /// <summary>
        /// Aceita letras, números, espaços e os caracteres extras informados (ex.: "_." dos nomes de usuário), com limite de caracteres
        /// </summary>
        private string ValidateLettersAndNumbers(string value, int maxLength, string extraChars = "")
        {
            // The extra characters are placed inside the regular expression character class, so
            // each one is treated as an allowed character. With the default empty string, only
            // letters, digits and whitespace pass.
            if (string.IsNullOrEmpty(value))
                return string.Empty;

            // Aceita letras, números, espaços e os caracteres extras
            var filtered = System.Text.RegularExpressions.Regex.Replace(
                value,
                @"[^a-zA-Z0-9" + extraChars + @"àáâãäåæçèéêëìíîïðñòóôõöøùúûüýÿÀÁÂÃÄÅÆÇÈÉÊËÌÍÎÏÐÑÒÓÔÕÖØÙÚÛÜÝŸ\s]",
                "");

            // Aplica limite de caracteres
            if (filtered.Length > maxLength)
                filtered = filtered.Substring(0, maxLength);

            return filtered;
        }

        #endregion

        #region Sobrescrever métodos da base

        /// <summary>
        /// Base-class load hook; it delegates to LoadProfileAsync, which reports its own errors
        /// through notifications.
        /// </summary>
        protected override async Task LoadDataInternalAsync()
        {
            await LoadProfileAsync();
        }

        /// <summary>
        /// Base-class save hook; it runs the same save path as the save command and returns true
        /// once that path finishes.
        /// </summary>
        protected override async Task<bool> SaveDataInternalAsync()
        {
            await SaveProfileAsync();
            return true;
        }

        #endregion
    }
}
