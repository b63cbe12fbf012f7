/*
 * Drives a step-by-step support-ticket form. The user picks a scenario, then a category, then a
 * brand (subcategory), then a service. Each pick clears the lower steps, then refills the next
 * list from hard-coded data and rebuilds the instructions text and the dynamic input fields.
 * Values the user types go through UpdateFieldValue, which cleans them and stores them by field
 * name in FieldValues. DTC codes, attachments and a schedule slot are collected beside those
 * values. On submit, the selections and values are mapped into a ClientServiceRequest and sent to
 * the ticket service. On success the form is cleared and the main region is sent to the dashboard.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.IO;
using Microsoft.Win32;
using System.Text.RegularExpressions; // Import for regular expressions
using LandaDex.Models.ClientArea;
using LandaDex.Models.ClientArea.Services;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.Navigation;
using Prism.Regions;

namespace LandaDex.ViewModels.ClientArea
{
    /// <summary>
    /// Derives from ClientBaseViewModel, which supplies IsLoading, LoadingMessage, ErrorMessage,
    /// SuccessMessage, HasError, ClearMessages and OnPropertyChanged as used below.
    /// </summary>
    public class CreateTicketViewModel : ClientBaseViewModel
    {
        /// <summary>
        /// Used only for Prism region navigation into "MainRegion", after a successful submit and
        /// from NavigateToProfile.
        /// </summary>
        private readonly IRegionManager _regionManager;
        /// <summary>
        /// Taken from clientAreaService.Tickets in the constructor; SubmitTicketAsync calls
        /// CreateTicketAsync on it.
        /// </summary>
        private readonly ClientTicketService _ticketService;
        private readonly ClientServiceService _serviceService;
        private readonly ClientSupportService _supportService;
        /// <summary>
        /// Readonly and created once in the constructor; the view binds to it through DtcCodes, so
        /// it is cleared in place rather than replaced.
        /// </summary>
        private readonly ObservableCollection<string> _dtcCodes;
        /// <summary>
        /// Holds the raw text being typed for a new DTC code; AddDtcCode resets it to empty after a
        /// code is accepted.
        /// </summary>
        private string _newDtcCode;
        #region Properties
        // Scenario Properties
        private string _selectedScenario;
        /// <summary>
        /// The scenario ids used throughout are the strings "obd2", "bench" and "file" from
        /// Scenarios; any other value, including null, falls into the catch-all branches of the
        /// loaders and switches.
        /// </summary>
        public string SelectedScenario
        {
            get => _selectedScenario;
            set
            {
                _selectedScenario = value;
                OnPropertyChanged(nameof(SelectedScenario));
                OnPropertyChanged(nameof(IsScenarioSelected));
                // Runs on every set, even when the value is unchanged, so AvailableCategories is
                // cleared and refilled each time.
                LoadCategoriesForScenario();
            }
        }

        /// <summary>
        /// True for any non-empty string; it does not check that the id is one of the three known
        /// scenarios.
        /// </summary>
        public bool IsScenarioSelected => !string.IsNullOrEmpty(SelectedScenario);

        // Category Properties
        private ClientServiceCategory _selectedCategory;
        /// <summary>
        /// The setter refills subcategories and instructions before raising IsCategorySelected, so
        /// a listener reacting to that flag already sees the new lists.
        /// </summary>
        public ClientServiceCategory SelectedCategory
        {
            get => _selectedCategory;
            set
            {
                _selectedCategory = value;
                OnPropertyChanged(nameof(SelectedCategory));

                // SEMPRE carregar subcategorias quando cateogria muda
                LoadSubcategoriesForCategory();
                // With a null category this empties Instructions, which is how the reset methods
                // clear the text when they null the category.
                LoadInstructionsForCategory();

                OnPropertyChanged(nameof(IsCategorySelected));
            }
        }

        // Subcategory Properties
        private ClientServiceSubcategory _selectedSubcategory;
        /// <summary>
        /// Setting this loads services and builds the dynamic fields; setting it to null makes both
        /// loaders return early without building anything.
        /// </summary>
        public ClientServiceSubcategory SelectedSubcategory
        {
            get => _selectedSubcategory;
            set
            {
                _selectedSubcategory = value;
                OnPropertyChanged(nameof(SelectedSubcategory));

                // Carregar serviços SEMPRE que subcategoria mudar
                LoadServicesForSubcategory();
                // LoadDynamicFieldsForService returns at once while DynamicFields has entries, so
                // the callers clear DynamicFields first whenever the field set must be rebuilt.
                LoadDynamicFieldsForService();
                OnPropertyChanged(nameof(IsSubcategorySelected));
            }
        }

        // Service Properties
        private ClientService _selectedService;
        /// <summary>
        /// Also assigned by UpdateFieldValue when a module type is chosen, so a service selection
        /// can exist without SelectServiceCommand being used.
        /// </summary>
        public ClientService SelectedService
        {
            get => _selectedService;
            set
            {
                _selectedService = value;
                OnPropertyChanged(nameof(SelectedService));
                // Replaces Instructions with the scenario text, which can overwrite text set by
                // the category step.
                LoadServiceInstructions();
                OnPropertyChanged(nameof(IsServiceSelected));
            }
        }

        // State Properties
        public bool IsCategorySelected => SelectedCategory != null;
        /// <summary>
        /// These three flags are read-only projections; their change notifications are raised by
        /// the selection setters, not here.
        /// </summary>
        public bool IsSubcategorySelected => SelectedSubcategory != null;
        public bool IsServiceSelected => SelectedService != null;

        // Form Properties
        private string _instructions;
        /// <summary>
        /// Raising HasInstructions here keeps the computed flag in step with the text, since it has
        /// no backing field of its own.
        /// </summary>
        public string Instructions
        {
            get => _instructions;
            set
            {
                _instructions = value;
                OnPropertyChanged(nameof(Instructions));
                OnPropertyChanged(nameof(HasInstructions));
            }
        }

        /// <summary>
        /// Also decides whether GenerateTicketDescription appends an instructions block.
        /// </summary>
        public bool HasInstructions => !string.IsNullOrEmpty(Instructions);

        // Dynamic Fields
        private ObservableCollection<DynamicField> _dynamicFields;
        /// <summary>
        /// Has no lazy getter, unlike FieldValues and Attachments; it stays null until
        /// InitializeDynamicFields runs in the constructor, and the reset methods call Clear on it
        /// directly.
        /// </summary>
        public ObservableCollection<DynamicField> DynamicFields
        {
            get => _dynamicFields;
            set
            {
                _dynamicFields = value;
                OnPropertyChanged(nameof(DynamicFields));
            }
        }

        // Field Values
        private Dictionary<string, object> _fieldValues;
        /// <summary>
        /// Keyed by field name such as "car_model", "car_year", "module_type" or "dtc_codes".
        /// Values are stored after ValidateFieldValue has cleaned them. The lazy getter means reads
        /// never see null even if the setter is given null.
        /// </summary>
        public Dictionary<string, object> FieldValues
        {
            // A null assignment through the setter is replaced by a fresh empty dictionary on the
            // next read.
            get => _fieldValues ?? (_fieldValues = new Dictionary<string, object>());
            set
            {
                _fieldValues = value;
                OnPropertyChanged(nameof(FieldValues));
            }
        }

        /// <summary>
        /// Raised by LoadDynamicFieldsForService once right after rebuilding, and again through the
        /// dispatcher at Render priority. Subscribers get a second chance after the newly created
        /// field controls have been rendered.
        /// </summary>
        public event Action FieldValuesRestored;

        // Schedule Properties
        private DateTime _scheduleDate = DateTime.Today.AddDays(1);
        /// <summary>
        /// Defaults to the day after creation; ClearForm sets it back to the same default.
        /// </summary>
        public DateTime ScheduleDate
        {
            get => _scheduleDate;
            set
            {
                _scheduleDate = value;
                OnPropertyChanged(nameof(ScheduleDate));
            }
        }

        /// <summary>
        /// Defaults to 08:00, matching the first entry of AvailableTimes and the default string in
        /// SelectedScheduleTime.
        /// </summary>
        private TimeSpan _scheduleTime = new TimeSpan(8, 0, 0);
        public TimeSpan ScheduleTime
        {
            get => _scheduleTime;
            set
            {
                _scheduleTime = value;
                OnPropertyChanged(nameof(ScheduleTime));
                OnPropertyChanged(nameof(SelectedScheduleTime));
            }
        }

        /// <summary>
        /// This string, not ScheduleTime, is what CreateServiceRequest sends as the schedule time.
        /// </summary>
        private string _selectedScheduleTime = "08:00";
        /// <summary>
        /// The setter parses the text into ScheduleTime; setting ScheduleTime does not write back
        /// into this string.
        /// </summary>
        public string SelectedScheduleTime
        {
            get => _selectedScheduleTime;
            set
            {
                _selectedScheduleTime = value;
                OnPropertyChanged(nameof(SelectedScheduleTime));
                // An unparsable string leaves ScheduleTime at its previous value while this
                // property still holds the new text.
                UpdateScheduleTimeFromString(value);
            }
        }

        /// <summary>
        /// Combines the midnight of ScheduleDate with the time of day; for example a date plus
        /// 09:30 gives that same day at 09:30.
        /// </summary>
        public DateTime ScheduleDateTime => ScheduleDate.Date + ScheduleTime;

        // Available Times for Time Picker
        public ObservableCollection<string> AvailableTimes { get; set; } = new ObservableCollection<string>
        {
            "08:00", "08:30", "09:00", "09:30", "10:00", "10:30", "11:00", "11:30",
            "12:00", "12:30", "13:00", "13:30", "14:00", "14:30", "15:00", "15:30",
            "16:00", "16:30", "17:00", "17:30", "18:00"
        };

        // Min/Max Date for DatePicker
        public DateTime MinDate => DateTime.Today;
        /// <summary>
        /// Together with MinDate this bounds the picker to today through thirty days ahead; both
        /// are computed on each read, so they move with the clock.
        /// </summary>
        public DateTime MaxDate => DateTime.Today.AddDays(30);

        // Collections
        public ObservableCollection<TicketScenario> Scenarios { get; set; } = new ObservableCollection<TicketScenario>
        {
            new TicketScenario { Id = "obd2", Title = "Tenho o carro aqui", Description = "Atendimento remoto OBD2", Icon = "🚗" },
            new TicketScenario { Id = "bench", Title = "Tenho o modulo na bancada", Description = "Preciso de um arquivo", Icon = "🔧" },
            new TicketScenario { Id = "file", Title = "Banco de dados", Description = "Baixar um arquivo de fabrica", Icon = "📁" }
        };

        /// <summary>
        /// Filled by LoadMockData and cleared by ResetFormAfterScenario; the instance is never
        /// replaced, so bindings stay attached.
        /// </summary>
        public ObservableCollection<ClientServiceCategory> AvailableCategories { get; set; } = new ObservableCollection<ClientServiceCategory>();
        /// <summary>
        /// Filled by LoadMockSubcategories when a category is set, and cleared by the category and
        /// scenario resets.
        /// </summary>
        public ObservableCollection<ClientServiceSubcategory> AvailableSubcategories { get; set; } = new ObservableCollection<ClientServiceSubcategory>();
        /// <summary>
        /// Filled by LoadServicesForSubcategory and cleared by every reset level below the
        /// subcategory.
        /// </summary>
        public ObservableCollection<ClientService> AvailableServices { get; set; } = new ObservableCollection<ClientService>();
        /// <summary>
        /// Both the lazy getter and the setter notify HasAttachments; adding to or removing from
        /// the collection does not, so AddAttachment and RemoveAttachment raise it by hand.
        /// </summary>
        public ObservableCollection<FileAttachment> Attachments
        {
            get => _attachments ?? (_attachments = new ObservableCollection<FileAttachment>());
            set
            {
                _attachments = value;
                OnPropertyChanged(nameof(Attachments));
                OnPropertyChanged(nameof(HasAttachments));
            }
        }
        private ObservableCollection<FileAttachment> _attachments;

        /// <summary>
        /// Reading Attachments here creates the collection if needed, so this never throws on a
        /// null list.
        /// </summary>
        public bool HasAttachments => Attachments.Count > 0;

        /// <summary>
        /// Exposed read-only; additions and removals go through AddDtcCode, RemoveDtcCode and
        /// ClearForm.
        /// </summary>
        public ObservableCollection<string> DtcCodes => _dtcCodes;
        /// <summary>
        /// Each set also re-raises CanAddDtcCode so a command or button bound to it can refresh.
        /// </summary>
        public string NewDtcCode
        {
            get => _newDtcCode;
            set
            {
                _newDtcCode = value;
                OnPropertyChanged(nameof(NewDtcCode));
                OnPropertyChanged(nameof(CanAddDtcCode));
            }
        }

        /// <summary>
        /// Checks the raw typed length including spaces and punctuation, so "P0-301" (6 chars)
        /// passes but "P0 301 X" (8 chars) does not, even though cleaning would shorten it.
        /// </summary>
        public bool CanAddDtcCode => !string.IsNullOrWhiteSpace(NewDtcCode) && NewDtcCode.Length <= 7; // Máximo DTC code length.

        /// <summary>
        /// Like HasAttachments, this is notified manually by the methods that change DtcCodes.
        /// </summary>
        public bool HasDtcCodes => DtcCodes.Count > 0;

        // Computed Properties
        public bool CanSubmit => IsScenarioSelected && IsCategorySelected && IsSubcategorySelected && IsServiceSelected && !IsLoading && ValidateRequiredFields();

        /// <summary>
        /// Backs CanSubmit, which also needs a scenario, category, subcategory and service selected
        /// and IsLoading false. This check only covers the dynamic fields marked IsRequired, and
        /// with no fields built it passes.
        /// </summary>
        private bool ValidateRequiredFields()
        {
            // Only reachable as null before the constructor finishes; after that DynamicFields is
            // always an instance.
            if (DynamicFields == null) return true;

            // Every field created in LoadDynamicFieldsForService has IsRequired set, so all shown
            // fields must be filled.
            var requiredFields = DynamicFields.Where(f => f.IsRequired).ToList();
            foreach (var field in requiredFields)
            {
                // A required field the user never touched has no key at all, which counts as
                // empty.
                if (!FieldValues.ContainsKey(field.Name))
                    return false;

                if (FieldValues[field.Name] == null)
                    return false;

                // Rejects whitespace-only values; any non-null object whose ToString has a visible
                // character passes, including a cleaned value like "0".
                if (string.IsNullOrWhiteSpace(FieldValues[field.Name].ToString()))
                    return false;
            }

            // All required fields have non-blank values, or there were none to check.
            return true;
        }
        #endregion

        #region Commands
        /// <summary>
        /// All command properties are assigned once in InitializeCommands and have private setters.
        /// </summary>
        public ICommand SelectScenarioCommand { get; private set; }
        public ICommand SelectCategoryCommand { get; private set; }
        public ICommand SelectSubcategoryCommand { get; private set; }
        public ICommand SelectServiceCommand { get; private set; }
        public ICommand AddAttachmentCommand { get; private set; }
        public ICommand RemoveAttachmentCommand { get; private set; }
        /// <summary>
        /// Its can-execute predicate is CanSubmit, evaluated when the command is queried.
        /// </summary>
        public ICommand SubmitTicketCommand { get; private set; }
        public ICommand ClearFormCommand { get; private set; }
        public ICommand NavigateToProfileCommand { get; private set; }
        /// <summary>
        /// Guarded by CanAddDtcCode, and AddDtcCode checks it again before doing anything.
        /// </summary>
        public ICommand AddDtcCodeCommand { get; private set; }
        public ICommand RemoveDtcCodeCommand { get; private set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Pulls the three sub-services from clientAreaService, so that argument is dereferenced
        /// here. regionManager is rejected when null.
        /// </summary>
        public CreateTicketViewModel(IAuthService authService, INavigationService navigationService, IRegionManager regionManager, ClientAreaService clientAreaService)
            : base(authService, navigationService, clientAreaService)
        {
            // A null region manager fails construction, so later navigation calls can rely on it
            // being set.
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
            _dtcCodes = new ObservableCollection<string>();
            _newDtcCode = string.Empty;

            // Initialize services
            _ticketService = clientAreaService.Tickets;
            // The service list and support service are stored but the loaders in this class build
            // their lists from hard-coded data instead of calling them.
            _serviceService = clientAreaService.Services;
            _supportService = clientAreaService.Support;

            // Commands are created before the dynamic fields; neither step touches the selection
            // setters.
            InitializeCommands();
            // Must run before any selection setter or reset method, since those call Clear on
            // DynamicFields, which starts out null.
            InitializeDynamicFields();
        }

        private async void InitializeServices()
        {
            try
            {
                // Os serviços já estão inicializados no construtor
                // Apenas verificar se estão funcionando
                if (_ticketService == null || _serviceService == null || _supportService == null)
                {
                    throw new Exception("Servicos nao estao disponiveis");
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = $"Erro ao inicializar servicos: {ex.Message}";
                // Fallback para mock data
                LoadMockData();
            }
        }

        /// <summary>
        /// Fills AvailableCategories with fixed entries for the current scenario. Each category
        /// keeps the same Id whichever branch adds it: 1 and 2 for obd2, 3 to 6 for bench, 7 for
        /// file. The catch-all branch adds all seven.
        /// </summary>
        private void LoadMockData()
        {
            // Simular categorias baseado no cenário selecionado
            AvailableCategories.Clear();

            // Compared against the scenario ids from Scenarios; null or an unknown id reaches the
            // final else branch.
            if (SelectedScenario == "obd2")
            {
                AvailableCategories.Add(new ClientServiceCategory
                {
                    Id = 1,
                    Name = "PROGRAMACAO",
                    Description = "Programacao de modulos",
                    Instructions = "Conecte o scanner OBD2 no veiculos e aguarde o tecnico se conectar via AnyDesk. Siga as instrucoes do tecnico durante o atendimento."
                });

                AvailableCategories.Add(new ClientServiceCategory
                {
                    Id = 2,
                    Name = "DIAGNOSTICO",
                    Description = "Diagnostico de problemas",
                    Instructions = "Conecte o scanner OBD2 no veiculos e aguarde o tecnico se conectar via AnyDesk. Siga as instrucoes do tecnico durante o Diagnostico."
                });
            }
            else if (SelectedScenario == "bench")
            {
                AvailableCategories.Add(new ClientServiceCategory
                {
                    Id = 3,
                    Name = "SWAP",
                    Description = "Troca de modulos",
                    Instructions = "Preencha todas as informacoes do veiculos e modulo. Apos o processamento, voce recebera o arquivo correto para o modulo e carro."
                });

                AvailableCategories.Add(new ClientServiceCategory
                {
                    Id = 4,
                    Name = "CLONE",
                    Description = "Clonagem de modulos",
                    Instructions = "Preencha todas as informacoes do veiculos e modulo. Apos o processamento, voce recebera o arquivo correto para o modulo e carro."
                });

                AvailableCategories.Add(new ClientServiceCategory
                {
                    Id = 5,
                    Name = "RENEW",
                    Description = "Renovacao de modulos",
                    Instructions = "Preencha todas as informacoes do veiculos e modulo. Apos o processamento, voce recebera o arquivo correto para o modulo e carro."
                });

                AvailableCategories.Add(new ClientServiceCategory
                {
                    Id = 6,
                    Name = "IMOBILIZADOR",
                    Description = "Imobilizador",
                    Instructions = "Preencha todas as informacoes do veiculos e modulo. Apos o processamento, voce recebera o arquivo correto para o modulo e carro."
                });
            }
            else if (SelectedScenario == "file")
            {
                AvailableCategories.Add(new ClientServiceCategory
                {
                    Id = 7,
                    Name = "BAIXAR_ARQUIVO_FABRICA",
                    Description = "Baixar arquivo de fabrica",
                    Instructions = "Preencha os dados do modulo para baixar o arquivo de fabrica. Informe o numero da peca e software do modulo."
                });
            }
            else
            {
                // Se nenhum cenário selecionado, mostrar todas as categorias
                AvailableCategories.Add(new ClientServiceCategory
                {
                    Id = 1,
                    Name = "PROGRAMACAO",
                    Description = "Programacao de modulos",
                    Instructions = "Conecte o scanner OBD2 no veiculos e aguarde o tecnico se conectar via AnyDesk. Siga as instrucoes do tecnico durante o atendimento."
                });

                AvailableCategories.Add(new ClientServiceCategory
                {
                    Id = 2,
                    Name = "DIAGNOSTICO",
                    Description = "Diagnostico de problemas",
                    Instructions = "Conecte o scanner OBD2 no veiculos e aguarde o tecnico se conectar via AnyDesk. Siga as instrucoes do tecnico durante o Diagnostico."
                });

                AvailableCategories.Add(new ClientServiceCategory
                {
                    Id = 3,
                    Name = "SWAP",
                    Description = "Troca de modulos",
                    Instructions = "Preencha todas as informacoes do veiculos e modulo. Apos o processamento, voce recebera o arquivo correto para o modulo e carro."
                });

                AvailableCategories.Add(new ClientServiceCategory
                {
                    Id = 4,
                    Name = "CLONE",
                    Description = "Clonagem de modulos",
                    Instructions = "Preencha todas as informacoes do veiculos e modulo. Apos o processamento, voce recebera o arquivo correto para o modulo e carro."
                });

                AvailableCategories.Add(new ClientServiceCategory
                {
                    Id = 5,
                    Name = "RENEW",
                    Description = "Renovacao de modulos",
                    Instructions = "Preencha todas as informacoes do veiculos e modulo. Apos o processamento, voce recebera o arquivo correto para o modulo e carro."
                });

                AvailableCategories.Add(new ClientServiceCategory
                {
                    Id = 6,
                    Name = "IMOBILIZADOR",
                    Description = "Imobilizador",
                    Instructions = "Preencha todas as informacoes do veiculos e modulo. Apos o processamento, voce recebera o arquivo correto para o modulo e carro."
                });

                AvailableCategories.Add(new ClientServiceCategory
                {
                    Id = 7,
                    Name = "BAIXAR_ARQUIVO_FABRICA",
                    Description = "Baixar arquivo de fabrica",
                    Instructions = "Preencha os dados do modulo para baixar o arquivo de fabrica. Informe o numero da peca e software do modulo."
                });
            }

            // ObservableCollection already raises change events for each Add and Clear; this extra
            // notification tells bindings on the property itself to re-read it.
            OnPropertyChanged(nameof(AvailableCategories));
        }

        /// <summary>
        /// Builds the same six brands for every category, with Ids 1 to 6. CategoryId is the
        /// selected category's Id, or 1 when no category is selected.
        /// </summary>
        private void LoadMockSubcategories()
        {
            AvailableSubcategories.Clear();

            // The Name here ("VW", "GM", and so on) becomes the brand segment of the service id
            // and the CarBrand sent in the request.
            AvailableSubcategories.Add(new ClientServiceSubcategory
            {
                Id = 1,
                CategoryId = SelectedCategory?.Id ?? 1,
                Name = "VW",
                Description = "Volkswagen"
            });

            AvailableSubcategories.Add(new ClientServiceSubcategory
            {
                Id = 2,
                CategoryId = SelectedCategory?.Id ?? 1,
                Name = "GM",
                Description = "General Motors"
            });

            AvailableSubcategories.Add(new ClientServiceSubcategory
            {
                Id = 3,
                CategoryId = SelectedCategory?.Id ?? 1,
                Name = "FORD",
                Description = "Ford"
            });

            AvailableSubcategories.Add(new ClientServiceSubcategory
            {
                Id = 4,
                CategoryId = SelectedCategory?.Id ?? 1,
                Name = "BMW",
                Description = "BMW"
            });

            AvailableSubcategories.Add(new ClientServiceSubcategory
            {
                Id = 5,
                CategoryId = SelectedCategory?.Id ?? 1,
                Name = "MB",
                Description = "Mercedes-Benz"
            });

            AvailableSubcategories.Add(new ClientServiceSubcategory
            {
                Id = 6,
                CategoryId = SelectedCategory?.Id ?? 1,
                Name = "VOLVO",
                Description = "Volvo"
            });
        }

        private void InitializeCommands()
        {
            // The scenario command takes the scenario id string as its parameter, for example
            // "bench", not a TicketScenario object.
            SelectScenarioCommand = new RelayCommand<string>((scenarioId) => SelectScenario(scenarioId));
            SelectCategoryCommand = new RelayCommand<ClientServiceCategory>(SelectCategory);
            SelectSubcategoryCommand = new RelayCommand<ClientServiceSubcategory>(SelectSubcategory);
            SelectServiceCommand = new RelayCommand<ClientService>(SelectService);
            AddAttachmentCommand = new RelayCommand(AddAttachment);
            RemoveAttachmentCommand = new RelayCommand<FileAttachment>(RemoveAttachment);
            // SubmitTicketAsync catches its own exceptions, so the async lambda does not surface
            // failures to the command.
            SubmitTicketCommand = new RelayCommand(async () => await SubmitTicketAsync(), () => CanSubmit);
            ClearFormCommand = new RelayCommand(ClearForm);
            NavigateToProfileCommand = new RelayCommand(NavigateToProfile);
            // AddDtcCode is not bound to a parameter; it reads NewDtcCode directly.
            AddDtcCodeCommand = new RelayCommand(AddDtcCode, () => CanAddDtcCode);
            RemoveDtcCodeCommand = new RelayCommand<string>(RemoveDtcCode);
        }

        /// <summary>
        /// Replaces both containers with empty ones; the selection setters and reset methods depend
        /// on DynamicFields being non-null from here on.
        /// </summary>
        private void InitializeDynamicFields()
        {
            DynamicFields = new ObservableCollection<DynamicField>();
            FieldValues = new Dictionary<string, object>();
        }
        #endregion

        #region Methods
        /// <summary>
        /// The setter has already loaded categories once; the reset then nulls the lower
        /// selections, clears every list and loads categories again. Without that last reload,
        /// AvailableCategories would stay empty after the Clear.
        /// </summary>
        private void SelectScenario(string scenarioId)
        {
            SelectedScenario = scenarioId;

            // Limpar estado e recarregar categorias do zero
            ResetFormAfterScenario();
        }

        /// <summary>
        /// The reset runs before the assignment because it clears AvailableSubcategories. Setting
        /// the category afterwards refills the list; in the other order the fresh brands would be
        /// wiped.
        /// </summary>
        private void SelectCategory(ClientServiceCategory category)
        {
            // Limpar estado e recarregar subcategorias do zero
            ResetFormAfterCategory();

            // Passing null leaves the subcategory list empty and clears Instructions.
            SelectedCategory = category;
        }

        /// <summary>
        /// The reset empties DynamicFields first, so when SelectedSubcategory is set
        /// LoadDynamicFieldsForService finds no fields and builds a new set for the scenario.
        /// </summary>
        private void SelectSubcategory(ClientServiceSubcategory subcategory)
        {
            // Limpar estado e recarregar serviços do zero
            ResetFormAfterSubcategory();

            // Setting this loads services for the brand and builds the form fields for the current
            // scenario.
            SelectedSubcategory = subcategory;
        }

        /// <summary>
        /// Sets the service without any reset, so the dynamic fields and values entered so far stay
        /// as they are.
        /// </summary>
        private void SelectService(ClientService service)
        {
            SelectedService = service;
        }

        /// <summary>
        /// Public entry point for loading categories from outside, without changing the selected
        /// scenario.
        /// </summary>
        public void LoadCategories()
        {
            LoadCategoriesForScenario();
        }

        /// <summary>
        /// Any exception while loading is turned into ErrorMessage, leaving AvailableCategories
        /// however far it got.
        /// </summary>
        private void LoadCategoriesForScenario()
        {
            try
            {
                // Forçar carregamento simples de categorias mock
                LoadMockData();

                // Forçar atualização da UI
                OnPropertyChanged(nameof(AvailableCategories));
            }
            catch (Exception ex)
            {
                ErrorMessage = $"Erro ao carregar categorias: {ex.Message}";
            }
        }

        /// <summary>
        /// A null category skips loading, so AvailableSubcategories keeps whatever the caller left
        /// in it (the resets have already emptied it).
        /// </summary>
        private void LoadSubcategoriesForCategory()
        {
            if (SelectedCategory == null)
            {
                return;
            }

            try
            {
                // Errors are shown as "marcas" because the subcategories are car brands.
                LoadMockSubcategories();
            }
            catch (Exception ex)
            {
                ErrorMessage = $"Erro ao carregar marcas: {ex.Message}";
            }
        }

        /// <summary>
        /// An async void handler called from a property setter, so callers cannot await it. Because
        /// GetServicesForSubcategory finishes without awaiting anything, the await continues at
        /// once and the list is filled before this returns.
        /// </summary>
        private async void LoadServicesForSubcategory()
        {
            // Nulling the subcategory during resets reaches this guard and changes nothing.
            if (SelectedSubcategory == null) return;

            try
            {
                // IsLoading also makes CanSubmit false while services load; the finally block
                // always sets it back.
                IsLoading = true;
                LoadingMessage = "Carregando servicos...";

                // The services depend on SelectedCategory and SelectedScenario as well as the
                // subcategory Id passed in.
                var services = await GetServicesForSubcategory(SelectedSubcategory.Id);

                // Cleared only after the new list is built, so a failure while building leaves the
                // previous entries in place.
                AvailableServices.Clear();
                foreach (var service in services)
                {
                    AvailableServices.Add(service);
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = $"Erro ao carregar servicos: {ex.Message}";
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Empties the text when the category is null; otherwise the text comes from
        /// GetInstructionsForCategory, which prefers the scenario text over the category's own.
        /// </summary>
        private void LoadInstructionsForCategory()
        {
            if (SelectedCategory == null)
            {
                Instructions = string.Empty;
                return;
            }

            // Para todas categorias, usar instrucoes gerais do cenario
            Instructions = GetInstructionsForCategory(SelectedCategory);
        }

        /// <summary>
        /// Empties the text when the service is cleared. Otherwise it sets the scenario text and
        /// then asks for the dynamic fields, which is a no-op while fields already exist.
        /// </summary>
        private void LoadServiceInstructions()
        {
            if (SelectedService == null)
            {
                Instructions = string.Empty;
                return;
            }

            // For the three known scenarios this gives the same text as the category step, so
            // choosing a service does not visibly change Instructions.
            Instructions = GetInstructionsForService(SelectedService);

            // Carregar campos dinâmicos
            LoadDynamicFieldsForService();
        }

        private async System.Threading.Tasks.Task<List<ClientServiceCategory>> GetCategoriesForScenario(string scenario)
        {
            // Mock data para cenários simplificados
            var mockCategories = new Dictionary<string, List<string>>
            {
                ["obd2"] = new List<string> { "PROGRAMACAO", "DIAGNOSTICO" },
                ["bench"] = new List<string> { "SWAP", "CLONE", "RENEW", "IMOBILIZADOR" },
                ["file"] = new List<string> { "BAIXAR_ARQUIVO_FABRICA" }
            };

            var categories = mockCategories.ContainsKey(scenario)
                ? mockCategories[scenario]
                : new List<string>();

            var mockResponse = new List<ClientServiceCategory>();
            foreach (var name in categories)
            {
                mockResponse.Add(new ClientServiceCategory
                {
                    Id = mockResponse.Count + 1,
                    Name = name,
                    Description = GetCategoryDescription(name)
                });
            }

            return mockResponse;
        }

        // Lista de marcas DIRETA - sem API
        private async System.Threading.Tasks.Task<List<ClientServiceSubcategory>> GetSubcategoriesForCategory(int categoryId)
        {
            var mockBrands = new List<string>
            {
                "Volkswagen",
                "Audi", 
                "BMW",
                "Mercedes",
                "Ford",
                "Chevrolet"
            };

            var mockResponse = new List<ClientServiceSubcategory>();
            foreach (var brand in mockBrands)
            {
                mockResponse.Add(new ClientServiceSubcategory
                {
                    Id = mockResponse.Count + 1,
                    CategoryId = categoryId,
                    Name = brand,
                    Description = $"servicos para {brand}"
                });
            }

            return mockResponse;
        }

        // Serviços DIRETO - sem API
        private async System.Threading.Tasks.Task<List<ClientService>> GetServicesForSubcategory(int subcategoryId)
        {
            // Builds services from the selected category, not from the subcategory Id. PROGRAMACAO
            // and DIAGNOSTICO get one service per module type, 11 in all with Ids 1 to 11.
            // BAIXAR_ARQUIVO_FABRICA gets a single free self-service entry. SWAP, CLONE, RENEW,
            // IMOBILIZADOR and a null category get an empty list.
            var mockServices = new List<ClientService>();

            // Criar serviços baseados na categoria e marca
            if (SelectedCategory?.Name == "PROGRAMACAO" || SelectedCategory?.Name == "DIAGNOSTICO")
            {
                // Serviços específicos para cada módulo
                var moduleTypes = new[] { "Motor", "Transmissao", "ABS", "Ar Condicionado", "BCM (Carroceria)", "ACC", "Trava da coluna", "Painel de instrumentos", "Gateway", "Direcao Eletrica", "Multimidia" };

                foreach (var moduleType in moduleTypes)
                {
                    mockServices.Add(new ClientService
                    {
                        Id = mockServices.Count + 1,
                        SubcategoryId = subcategoryId,
                        Name = $"{SelectedCategory.Name} - {moduleType}",
                        Description = $"Serviço de {SelectedCategory.Name.ToLower()} para {moduleType}",
                        ExecutionMethod = GetExecutionMethodForScenario(SelectedScenario),
                        Price = GetPriceForService(SelectedCategory.Name, moduleType)
                    });
                }
            }
            else if (SelectedCategory?.Name == "BAIXAR_ARQUIVO_FABRICA")
            {
                mockServices.Add(new ClientService
                {
                    Id = 1,
                    SubcategoryId = subcategoryId,
                    Name = "Download de Arquivo de fabrica",
                    Description = "Baixar arquivo de fabrica do banco de dados",
                    ExecutionMethod = ClientServiceExecutionMethod.SelfService,
                    Price = 0
                });
            }

            return mockServices;
        }

        /// <summary>
        /// Opens a multi-select file dialog and adds one FileAttachment per chosen path. The size
        /// is read from disk at selection time.
        /// </summary>
        private void AddAttachment()
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "Arquivos suportados|*.jpg;*.jpeg;*.png;*.pdf;*.doc;*.docx;*.zip;*.rar;*.bin;*.hex|Imagens|*.jpg;*.jpeg;*.png|Documentos|*.pdf;*.doc;*.docx|Arquivos|*.zip;*.rar;*.bin;*.hex|Todos os arquivos|*.*",
                Multiselect = true
            };

            // ShowDialog returns a nullable bool, so cancel or close (false or null) adds nothing.
            if (openFileDialog.ShowDialog() == true)
            {
                foreach (var fileName in openFileDialog.FileNames)
                {
                    // Only the path and size are captured; the file contents are not read here,
                    // and the request later carries just the full paths.
                    var attachment = new FileAttachment
                    {
                        FileName = Path.GetFileName(fileName),
                        FilePath = fileName,
                        FileSize = new FileInfo(fileName).Length
                    };

                    Attachments.Add(attachment);
                }
                // Raised once after the loop rather than per file, since HasAttachments only flips
                // on the first addition.
                OnPropertyChanged(nameof(HasAttachments));
            }
        }

        /// <summary>
        /// Removes by reference; an attachment not in the list leaves it unchanged, and
        /// HasAttachments is raised either way.
        /// </summary>
        private void RemoveAttachment(FileAttachment attachment)
        {
            Attachments.Remove(attachment);
            OnPropertyChanged(nameof(HasAttachments));
        }

        /// <summary>
        /// Adds the cleaned code only when it is non-empty and not already listed. Cleaning
        /// uppercases, so "p0301" and "P0301" count as the same code. On rejection NewDtcCode is
        /// kept so the user can edit it.
        /// </summary>
        private void AddDtcCode()
        {
            if (CanAddDtcCode)
            {
                // For example " p0-301 " is trimmed, stripped of the dash and uppercased to
                // "P0301".
                var formattedCode = ValidateDtcCode(NewDtcCode);
                // An input made only of symbols, such as "--", cleans to empty and is ignored.
                if (!string.IsNullOrWhiteSpace(formattedCode) && !DtcCodes.Contains(formattedCode))
                {
                    DtcCodes.Add(formattedCode);
                    NewDtcCode = string.Empty;
                    OnPropertyChanged(nameof(HasDtcCodes));
                    // Mirrors the list into FieldValues as one comma-separated string under
                    // "dtc_codes". That key has no validation case, so it is stored as joined; the
                    // request itself uses the DtcCodes array.
                    UpdateFieldValue("dtc_codes", string.Join(", ", DtcCodes));
                }
            }
        }

        /// <summary>
        /// Matches the exact stored string, which is already uppercased, and refreshes the
        /// "dtc_codes" mirror after removal.
        /// </summary>
        private void RemoveDtcCode(string dtcCode)
        {
            if (!string.IsNullOrWhiteSpace(dtcCode) && DtcCodes.Contains(dtcCode))
            {
                DtcCodes.Remove(dtcCode);
                OnPropertyChanged(nameof(HasDtcCodes));
                UpdateFieldValue("dtc_codes", string.Join(", ", DtcCodes));
            }
        }

        /// <summary>
        /// Returns the trimmed input with everything but ASCII letters and digits removed, cut to 7
        /// characters and uppercased; blank input gives an empty string.
        /// </summary>
        private string ValidateDtcCode(string code)
        {
            // Callers treat the empty result as "nothing to add".
            if (string.IsNullOrWhiteSpace(code))
                return string.Empty;

            // Remove caracteres não alfanuméricos
            var cleanedCode = System.Text.RegularExpressions.Regex.Replace(code.Trim(), "[^a-zA-Z0-9]", "");

            // Trunca para máximo de 7 caracteres
            if (cleanedCode.Length > 7)
            {
                // For example "P0301ABCD" becomes "P0301AB" before uppercasing.
                cleanedCode = cleanedCode.Substring(0, 7);
            }

            // Converte para maiúsculas (padrão DTC)
            return cleanedCode.ToUpper();
        }

        /// <summary>
        /// Builds the request from the current form state and sends it. Returns the created ticket,
        /// or null when the service returns null or anything throws. IsLoading is cleared in every
        /// path.
        /// </summary>
        private async System.Threading.Tasks.Task<ClientTicket> SubmitTicketAsync()
        {
            try
            {
                IsLoading = true;
                LoadingMessage = "Criando ticket...";

                // Mapear dados para o formato esperado pela API
                var serviceRequest = CreateServiceRequest();

                // The request is built before the call, so form values changed while awaiting do
                // not affect what is sent.
                var ticket = await _ticketService.CreateTicketAsync(serviceRequest);

                // A null ticket with no exception is treated as a failure and handled by
                // HandleTicketCreationError.
                if (ticket != null)
                {
                    SuccessMessage = "Ticket criado com sucesso!";
                    // ClearForm runs after SuccessMessage is set and itself calls ClearMessages;
                    // navigation happens only after the form is reset.
                    ClearForm();
                    // Navigate back to dashboard
                    _regionManager?.RequestNavigate("MainRegion", "ClientArea/Dashboard");
                }
                else
                {
                    // Verificar se há mensagem de erro específica no serviço
                    HandleTicketCreationError();
                }

                // The returned ticket lets SaveDataInternalAsync report success as a bool.
                return ticket;
            }
            catch (Exception ex)
            {
                ErrorMessage = $"Erro ao criar ticket: {ex.Message}";
                return null;
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Keeps any ErrorMessage already present and only supplies a generic message when none
        /// exists; HasError is set in either case.
        /// </summary>
        private void HandleTicketCreationError()
        {
            // An empty or null ErrorMessage means nothing more specific was recorded.
            if (string.IsNullOrEmpty(ErrorMessage))
            {
                ErrorMessage = "Erro ao criar ticket. Tente novamente.";
            }
            
            // Sempre manter o erro para não limpar automaticamente
            HasError = true;
        }

        /// <summary>
        /// Asks Prism to show "ClientArea/Profile" in "MainRegion"; exceptions from the request
        /// become ErrorMessage instead of propagating.
        /// </summary>
        public void NavigateToProfile()
        {
            try
            {
                // The constructor already rejects a null region manager, so this check only
                // matters if the field could be null some other way.
                if (_regionManager != null)
                {
                    _regionManager.RequestNavigate("MainRegion", "ClientArea/Profile");
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = $"Erro ao navegar para o perfil: {ex.Message}";
            }
        }

        /// <summary>
        /// Maps selections and FieldValues into the API request. Missing text values become empty
        /// strings and a missing or non-numeric year becomes null.
        /// </summary>
        private ClientServiceRequest CreateServiceRequest()
        {
            // Category and brand names feed the composite service id; either one missing leaves
            // ServiceId empty.
            var categoryName = SelectedCategory?.Name ?? "";
            var brandName = SelectedSubcategory?.Name ?? "";
            var moduleType = GetFieldValue("module_type")?.ToString() ?? "";

            // Criar serviceId único combinando categoria, marca e tipo de módulo
            string serviceId = "";
            // Example: category "PROGRAMACAO", brand "VW", module "Motor" gives
            // "PROGRAMACAO_VW_Motor"; without a module it is "PROGRAMACAO_VW".
            if (!string.IsNullOrEmpty(categoryName) && !string.IsNullOrEmpty(brandName))
            {
                serviceId = $"{categoryName}_{brandName}";
                if (!string.IsNullOrEmpty(moduleType))
                {
                    serviceId += $"_{moduleType}";
                }
            }

            // ScheduleDate is sent as year-month-day text and ScheduleTime as the
            // SelectedScheduleTime string, for example "08:30".
            return new ClientServiceRequest
            {
                ServiceId = serviceId,
                CarBrand = SelectedSubcategory?.Name ?? "",
                CarModel = GetFieldValue("car_model")?.ToString() ?? "",
                CarYear = GetFieldValueAsInt("car_year"),
                ModuleType = GetFieldValue("module_type")?.ToString() ?? "",
                PartNumber = GetFieldValue("part_number")?.ToString() ?? "",
                SoftwareNumber = GetFieldValue("software_number")?.ToString() ?? "",
                ChassisVin = GetFieldValue("chassis_vin")?.ToString() ?? "",
                AnydeskId = GetFieldValue("anydesk_id")?.ToString() ?? "",
                DtcCodes = DtcCodes.ToArray(),
                ScheduleDate = ScheduleDate.ToString("yyyy-MM-dd"),
                ScheduleTime = SelectedScheduleTime,
                Description = GenerateTicketDescription(),
                Attachments = Attachments.Select(a => a.FilePath).ToList()
            };
        }

        /// <summary>
        /// Resets every selection, list input and schedule value to its starting state. Because
        /// SelectedScenario is set to null first, its setter reloads AvailableCategories with all
        /// seven categories, so the list is not empty after clearing.
        /// </summary>
        private void ClearForm()
        {
            // Each of these four assignments runs its setter, so lower lists and instructions are
            // cleared through the same loaders used during normal selection.
            SelectedScenario = null;
            SelectedCategory = null;
            SelectedSubcategory = null;
            SelectedService = null;
            Instructions = string.Empty;
            // Clearing DynamicFields and FieldValues here drops every entered value, including the
            // "dtc_codes" mirror.
            DynamicFields.Clear();
            FieldValues.Clear();
            Attachments.Clear();
            DtcCodes.Clear();
            OnPropertyChanged(nameof(HasDtcCodes));
            // Restores the defaults of tomorrow at 08:00; SelectedScheduleTime is not reassigned
            // here.
            ScheduleDate = DateTime.Today.AddDays(1);
            ScheduleTime = new TimeSpan(8, 0, 0);
            ClearMessages();
        }

        /// <summary>
        /// Clears everything below the scenario, then reloads categories for the scenario that is
        /// now selected.
        /// </summary>
        private void ResetFormAfterScenario()
        {
            // Limpar seleções subsequentes
            SelectedCategory = null;
            // Nulling the category first also clears Instructions through
            // LoadInstructionsForCategory before the explicit reset below.
            SelectedSubcategory = null;
            SelectedService = null;

            // Limpar coleções subsequentes
            AvailableCategories.Clear();
            // Lists are cleared after the selections are nulled, so any lists refilled by the
            // setters are emptied as well.
            AvailableSubcategories.Clear();
            AvailableServices.Clear();

            // Limpar instrucoes e campos dinâmicos
            Instructions = string.Empty;
            DynamicFields.Clear();
            FieldValues.Clear();

            // Recarregar categorias para o cenário selecionado
            LoadCategoriesForScenario();
        }

        /// <summary>
        /// Clears everything below the category but leaves AvailableCategories alone so the user
        /// can pick another one.
        /// </summary>
        private void ResetFormAfterCategory()
        {
            // Limpar seleções subsequentes
            SelectedSubcategory = null;
            // Setting SelectedSubcategory to null triggers LoadDynamicFieldsForService, but it
            // returns early, so the explicit Clear calls below are what actually empty the fields.
            SelectedService = null;

            // Limpar coleções subsequentes
            AvailableSubcategories.Clear();
            AvailableServices.Clear();

            // Limpar instrucoes e campos dinâmicos
            Instructions = string.Empty;
            DynamicFields.Clear();
            FieldValues.Clear();
        }

        /// <summary>
        /// Keeps the category and brand lists, clearing only the services, instructions and fields,
        /// so selecting a new brand rebuilds the form from scratch.
        /// </summary>
        private void ResetFormAfterSubcategory()
        {
            // Limpar seleções subsequentes
            SelectedService = null;

            // Limpar coleções subsequentes
            AvailableServices.Clear();

            // Limpar instrucoes e campos dinâmicos
            Instructions = string.Empty;
            DynamicFields.Clear();
            FieldValues.Clear();
        }

        /// <summary>
        /// Uses TimeSpan.TryParse, so "09:30" becomes 9 hours 30 minutes and text that does not
        /// parse is ignored.
        /// </summary>
        private void UpdateScheduleTimeFromString(string timeString)
        {
            // Setting ScheduleTime here re-raises both ScheduleTime and SelectedScheduleTime
            // notifications.
            if (TimeSpan.TryParse(timeString, out TimeSpan timeSpan))
            {
                ScheduleTime = timeSpan;
            }
        }

        /// <summary>
        /// Cleans a value by field name before it is stored. Null or empty values pass through
        /// unchanged. Fields without a case, such as "module_type", "software_number" and
        /// "dtc_codes", are stored as given.
        /// </summary>
        private object ValidateFieldValue(string fieldName, object value)
        {
            // Empty input is returned as the original object, not converted to an empty string.
            if (value == null || string.IsNullOrEmpty(value.ToString()))
                return value;

            var stringValue = value.ToString();

            // Each case turns the value into a cleaned string, so non-string inputs for these
            // names are stored as strings afterwards.
            switch (fieldName)
            {
                case "car_model":
                    // Limitar a 30 caracteres (apenas letras e números)
                    return ValidateLettersAndNumbers(stringValue, 30);

                // For example "20a16" becomes "2016" and "201612" is cut to "2016".
                case "car_year":
                    // Apenas números, máximo 4 dígitos
                    return ValidateNumbersOnly(stringValue, 4);

                case "part_number":
                    // Letras e números, máximo 20 caracteres
                    return ValidateLettersAndNumbers(stringValue, 20);

                case "chassis_vin":
                    // Letras e números, máximo 17 caracteres
                    return ValidateLettersAndNumbers(stringValue, 17);

                case "anydesk_id":
                    // Apenas números, máximo 10 caracteres
                    return ValidateNumbersOnly(stringValue, 10);

                default:
                    return value;
            }
        }

        /// <summary>
        /// Keeps ASCII digits 0 to 9 only and then truncates to maxLength, so digits beyond the
        /// limit are dropped from the end.
        /// </summary>
        private string ValidateNumbersOnly(string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;

            // Manter apenas números
            var numbersOnly = System.Text.RegularExpressions.Regex.Replace(value, "[^0-9]", "");

            // Limitar tamanho
            if (numbersOnly.Length > maxLength)
                numbersOnly = numbersOnly.Substring(0, maxLength);

            return numbersOnly;
        }

        /// <summary>
        /// Keeps ASCII letters, digits, the listed Portuguese accented letters and any whitespace.
        /// For example "Golf 1.4 TSI" becomes "Golf 14 TSI" because the dot is removed.
        /// </summary>
        private string ValidateLettersAndNumbers(string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;

            // Manter apenas letras, números e espaços
            var validated = System.Text.RegularExpressions.Regex.Replace(value, @"[^a-zA-Z0-9áàâãéêíóôõúçÁÀÂÃÉÊÍÓÔÕÚÇ\s]", "");

            // Limitar tamanho
            if (validated.Length > maxLength)
                validated = validated.Substring(0, maxLength);

            return validated;
        }

        private string ValidateDtcCodes(string value)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;

            // Dividir por vírgula e processar cada código
            var codes = value.Split(',');
            var validatedCodes = new List<string>();

            foreach (var code in codes)
            {
                var trimmedCode = code.Trim();
                if (!string.IsNullOrEmpty(trimmedCode))
                {
                    // Manter apenas letras e números
                    var cleanCode = System.Text.RegularExpressions.Regex.Replace(trimmedCode, "[^a-zA-Z0-9]", "");

                    // Limitar tamanho a 7 caracteres
                    if (cleanCode.Length > 7)
                        cleanCode = cleanCode.Substring(0, 7);

                    if (!string.IsNullOrEmpty(cleanCode))
                        validatedCodes.Add(cleanCode);
                }
            }

            return string.Join(", ", validatedCodes);
        }

        /// <summary>
        /// Public entry for storing a field value: it cleans the value, writes it under the field
        /// name (adding or replacing), may create a service from a module type, and re-raises
        /// CanSubmit.
        /// </summary>
        public void UpdateFieldValue(string fieldName, object value)
        {
            // Validar valor antes de armazenar
            var validatedValue = ValidateFieldValue(fieldName, value);

            // Atualizar dicionario com valor validado
            if (FieldValues.ContainsKey(fieldName))
            {
                // Duplicate names overwrite; each field name holds exactly one value.
                FieldValues[fieldName] = validatedValue;
            }
            else
            {
                FieldValues.Add(fieldName, validatedValue);
            }

            // Criar serviço baseado no tipo de módulo selecionado
            if (fieldName == "module_type")
            {
                // Tests the raw value, not the cleaned one; for "module_type" the two are the same
                // since that name has no validation case.
                if (!string.IsNullOrEmpty(value?.ToString()))
                {
                    // Assigning SelectedService runs LoadServiceInstructions, which fills
                    // Instructions and satisfies IsServiceSelected for CanSubmit. The Id is always
                    // 1, so different module types are told apart only by Name.
                    SelectedService = new ClientService
                    {
                        Id = 1,
                        Name = value.ToString(),
                        Description = $"Serviço de {value}"
                    };
                }
            }

            // CanSubmit depends on FieldValues, which raises no change events of its own, so this
            // notification lets the submit binding re-evaluate.
            OnPropertyChanged(nameof(CanSubmit));
        }

        private string GetCategoryDescription(string categoryName)
        {
            return categoryName switch
            {
                "PROGRAMACAO" => "servicos de Programacao de modulos",
                "DIAGNOSTICO" => "servicos de Diagnostico de problemas",
                "SWAP" => "Troca de modulos",
                "CLONE" => "Clonagem de modulos",
                "RENEW" => "Renovacao de modulos",
                "IMOBILIZADOR" => "servicos de imobilizador",
                "BAIXAR_ARQUIVO_FABRICA" => "Download de arquivos de fabrica",
                _ => "Categoria de serviço"
            };
        }

        /// <summary>
        /// Used both for the services' ExecutionMethod and the "Método" line of the ticket
        /// description; null or an unknown scenario maps to Hybrid.
        /// </summary>
        private ClientServiceExecutionMethod GetExecutionMethodForScenario(string scenario)
        {
            return scenario switch
            {
                "obd2" => ClientServiceExecutionMethod.Remote,
                "bench" => ClientServiceExecutionMethod.OnSite,
                "file" => ClientServiceExecutionMethod.SelfService,
                _ => ClientServiceExecutionMethod.Hybrid
            };
        }

        /// <summary>
        /// Multiplies a base price per category by a per-module factor. For example PROGRAMACAO
        /// with Motor gives 150 × 1.2 = 180, and DIAGNOSTICO with Transmissao gives 100 × 1.3 =
        /// 130. Modules not listed use 1.0.
        /// </summary>
        private decimal GetPriceForService(string categoryName, string moduleType)
        {
            // Preços base por categoria
            var basePrice = categoryName switch
            {
                "PROGRAMACAO" => 150m,
                "DIAGNOSTICO" => 100m,
                "SWAP" => 200m,
                "CLONE" => 180m,
                "RENEW" => 120m,
                "IMOBILIZADOR" => 250m,
                _ => 100m
            };

            // Multiplicadores por tipo de módulo
            var multiplier = moduleType switch
            {
                "Motor" => 1.2m,
                "Transmissao" => 1.3m,
                "ABS" => 1.0m,
                "BCM (Carroceria)" => 1.1m,
                _ => 1.0m
            };

            // Decimal arithmetic keeps these prices exact, so 150 × 1.2 is exactly 180.0.
            return basePrice * multiplier;
        }

        /// <summary>
        /// The scenario text takes precedence over the category's own Instructions. The category
        /// text, or a generic sentence when it is null, is only used when the scenario is none of
        /// the three known ids.
        /// </summary>
        private string GetInstructionsForCategory(ClientServiceCategory category)
        {
            // Usar instrucoes do cenário selecionado, não da categoria
            if (SelectedScenario == "obd2")
            {
                return "Conecte o scanner OBD2 no veiculos e aguarde o tecnico se conectar via AnyDesk. Siga as instrucoes do tecnico durante o atendimento.";
            }
            else if (SelectedScenario == "bench")
            {
                return "Preencha todas as informacoes do veiculos e modulo. Apos o processamento, voce recebera o arquivo correto para o modulo e carro.";
            }
            else if (SelectedScenario == "file")
            {
                return "Preencha os dados do modulo para baixar o arquivo de fabrica. Informe o numero da peca e software do modulo.";
            }

            // Fallback para outras instrucoes
            return category.Instructions ?? "Siga as instrucoes específicas para esta categoria.";
        }

        /// <summary>
        /// Same rule as GetInstructionsForCategory, with the service's own Instructions used as the
        /// fallback.
        /// </summary>
        private string GetInstructionsForService(ClientService service)
        {
            // Usar instrucoes do cenário, não do serviço específico
            if (SelectedScenario == "obd2")
            {
                return "Conecte o scanner OBD2 no veiculos e aguarde o tecnico se conectar via AnyDesk. Siga as instrucoes do tecnico durante o atendimento.";
            }
            else if (SelectedScenario == "bench")
            {
                return "Preencha todas as informacoes do veiculos e modulo. Apos o processamento, voce recebera o arquivo correto para o modulo e carro.";
            }
            else if (SelectedScenario == "file")
            {
                return "Preencha os dados do modulo para baixar o arquivo de fabrica. Informe o numero da peca e software do modulo.";
            }

            // Fallback para outras instrucoes
            return service.Instructions ?? "Siga as instrucoes específicas para este serviço.";
        }

        /// <summary>
        /// Builds the form fields for the current scenario only when none exist yet, so values
        /// already typed stay in place. The field set is obd2: 6 fields, file: 3, and any other
        /// scenario, bench included: 4. Values held in FieldValues are copied aside, the containers
        /// are cleared, and the values are put back after the fields are rebuilt.
        /// </summary>
        private void LoadDynamicFieldsForService()
        {
            // Se já temos campos carregados, não recriar (preserva valores)
            if (DynamicFields.Count > 0)
            {
                return;
            }
            
            // Preservar valores existentes em FieldValues
            var existingValues = new Dictionary<string, object>(FieldValues);
            
            // Both containers are emptied before the subcategory check, so when no brand is
            // selected the method returns with no fields and an empty FieldValues; the copied
            // values are not put back on that path.
            DynamicFields.Clear();
            FieldValues.Clear();

            // Se não tem marca selecionada, não mostrar campos
            if (SelectedSubcategory == null)
            {
                return;
            }

            // Campos do formulário baseados no cenário selecionado
            if (SelectedScenario == "obd2")
            {
                // Programacao ou Diagnostico - formulário completo
                DynamicFields.Add(new DynamicField
                {
                    Name = "car_model",
                    Label = "Modelo do veiculos",
                    IsRequired = true,
                    FieldType = FieldType.Text,
                    Placeholder = "Ex: Golf 1.4 TSI (max 30 caracteres)"
                });

                // Car year is a text field; ValidateFieldValue is what limits it to 4 digits.
                DynamicFields.Add(new DynamicField
                {
                    Name = "car_year",
                    Label = "Ano do veiculos",
                    IsRequired = true,
                    FieldType = FieldType.Text,
                    Placeholder = "Ex: 2016 (apenas numeros, max 4)"
                });

                // Picking an option here, through UpdateFieldValue, is what creates
                // SelectedService on this path.
                DynamicFields.Add(new DynamicField
                {
                    Name = "module_type",
                    Label = "Tipo de modulo",
                    IsRequired = true,
                    FieldType = FieldType.Select,
                    Placeholder = "Selecione o tipo de modulo...",
                    Options = new List<string> { 
                        "Motor", 
                        "Transmissao", 
                        "ABS", 
                        "Ar Condicionado", 
                        "BCM (Carroceria)", 
                        "ACC", 
                        "Trava da coluna", 
                        "Painel de instrumentos", 
                        "Gateway", 
                        "Direcao Eletrica", 
                        "Multimidia" 
                    }
                });

                DynamicFields.Add(new DynamicField
                {
                    Name = "part_number",
                    Label = "Numero da peca",
                    IsRequired = true,
                    FieldType = FieldType.Text,
                    Placeholder = "Ex: 02E927770AL (letras e numeros, max 20)"
                });

                DynamicFields.Add(new DynamicField
                {
                    Name = "chassis_vin",
                    Label = "Chassi (VIN)",
                    IsRequired = true,
                    FieldType = FieldType.Text,
                    Placeholder = "Ex: WAUAYJ8VXF1234567 (letras e numeros, max 17)"
                });

                DynamicFields.Add(new DynamicField
                {
                    Name = "anydesk_id",
                    Label = "ID do Anydesk",
                    IsRequired = true,
                    FieldType = FieldType.Text,
                    Placeholder = "Ex: 1455912345 (apenas numeros, max 10)"
                });

            }
            else if (SelectedScenario == "file")
            {
                // Download arquivo de fabrica - formulário simplificado
                DynamicFields.Add(new DynamicField
                {
                    Name = "module_type",
                    Label = "Tipo de modulo",
                    IsRequired = true,
                    FieldType = FieldType.Select,
                    Placeholder = "Selecione o tipo de modulo...",
                    Options = new List<string> { 
                        "Motor", 
                        "Transmissao", 
                        "ABS", 
                        "Ar Condicionado", 
                        "BCM (Carroceria)", 
                        "ACC", 
                        "Trava da coluna", 
                        "Painel de instrumentos", 
                        "Gateway", 
                        "Direcao Eletrica", 
                        "Multimidia" 
                    }
                });

                // Part number text goes through the 20-character letters-and-digits rule in
                // ValidateFieldValue, whatever the placeholder says.
                DynamicFields.Add(new DynamicField
                {
                    Name = "part_number",
                    Label = "Numero da peca",
                    IsRequired = true,
                    FieldType = FieldType.Text,
                    Placeholder = "Ex: 02E927770AL (apenas numeros, max 11)"
                });

                DynamicFields.Add(new DynamicField
                {
                    Name = "software_number",
                    Label = "Numero do Software",
                    IsRequired = true,
                    FieldType = FieldType.Text,
                    Placeholder = "Ex: 1234567890"
                });

            }
            else
            {
                // SWAP, CLONE, RENEW, IMOBILIZADOR - formulário completo
                DynamicFields.Add(new DynamicField
                {
                    Name = "car_model",
                    Label = "Modelo do veiculos",
                    IsRequired = true,
                    FieldType = FieldType.Text,
                    Placeholder = "Ex: Golf 1.4 TSI (max 30 caracteres)"
                });

                DynamicFields.Add(new DynamicField
                {
                    Name = "car_year",
                    Label = "Ano do veiculos",
                    IsRequired = true,
                    FieldType = FieldType.Text,
                    Placeholder = "Ex: 2016 (apenas numeros, max 4)"
                });

                DynamicFields.Add(new DynamicField
                {
                    Name = "module_type",
                    Label = "Tipo de modulo",
                    IsRequired = true,
                    FieldType = FieldType.Select,
                    Placeholder = "Selecione o tipo de modulo...",
                    Options = new List<string> { 
                        "Motor", 
                        "Transmissao", 
                        "ABS", 
                        "Ar Condicionado", 
                        "BCM (Carroceria)", 
                        "ACC", 
                        "Trava da coluna", 
                        "Painel de instrumentos", 
                        "Gateway", 
                        "Direcao Eletrica", 
                        "Multimidia" 
                    }
                });

                DynamicFields.Add(new DynamicField
                {
                    Name = "part_number",
                    Label = "Numero da peca",
                    IsRequired = true,
                    FieldType = FieldType.Text,
                    Placeholder = "Ex: 02E927770AL (apenas numeros, max 11)"
                });

            }

            // Restaurar valores existentes para campos que correspondem
            foreach (var existingValue in existingValues)
            {
                // Every saved key is written back, including keys that match no field in the new
                // set, such as "dtc_codes".
                FieldValues[existingValue.Key] = existingValue.Value;
            }
            
            // Forçar atualização da UI
            OnPropertyChanged(nameof(CanSubmit));
            // DynamicFields and FieldValues were changed in place, so these notifications make
            // bindings on the properties themselves refresh.
            OnPropertyChanged(nameof(DynamicFields));
            OnPropertyChanged(nameof(FieldValues));
            
            // Notificar que valores foram restaurados
            FieldValuesRestored?.Invoke();
            
            // Forçar atualização extra na UI
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                // Queued at Render priority so handlers run again after layout and rendering of
                // the new fields; this needs a running WPF Application, since Application.Current
                // is dereferenced.
                FieldValuesRestored?.Invoke();
            }), System.Windows.Threading.DispatcherPriority.Render);
        }

        private string GenerateTicketTitle()
        {
            var scenarioName = SelectedScenario switch
            {
                "obd2" => "Atendimento Remoto OBD2",
                "bench" => "Serviço na Bancada",
                "file" => "Download de Arquivo",
                _ => "Serviço"
            };

            return $"{scenarioName} - {SelectedSubcategory?.Name} {SelectedService?.Name}";
        }

        /// <summary>
        /// Produces a bulleted text listing category, brand, service and execution method, with the
        /// current instructions appended after a blank line when present. Missing selections print
        /// as empty after their labels.
        /// </summary>
        private string GenerateTicketDescription()
        {
            var description = $"Solicitação de serviço:\n";
            description += $"• Categoria: {SelectedCategory?.Name}\n";
            description += $"• Marca: {SelectedSubcategory?.Name}\n";
            description += $"• Serviço: {SelectedService?.Name}\n";
            description += $"• Método: {GetExecutionMethodForScenario(SelectedScenario)}\n";

            // HasInstructions is false for null or empty text, so no empty instructions header is
            // added.
            if (HasInstructions)
            {
                description += $"\ninstrucoes:\n{Instructions}";
            }

            return description;
        }

        private string GenerateCustomerNotes()
        {
            var notes = "informacoes adicionais:\n";

            foreach (var field in DynamicFields)
            {
                if (FieldValues.ContainsKey(field.Name) && FieldValues[field.Name] != null)
                {
                    notes += $"• {field.Label}: {FieldValues[field.Name]}\n";
                }
            }

            if (HasAttachments)
            {
                notes += $"\nAnexos ({Attachments.Count}):\n";
                foreach (var attachment in Attachments)
                {
                    notes += $"• {attachment.FileName}\n";
                }
            }

            return notes;
        }

        /// <summary>
        /// Returns null for a name that was never stored, so callers can chain ?.ToString() without
        /// a key lookup of their own.
        /// </summary>
        private object GetFieldValue(string fieldName)
        {
            if (!FieldValues.ContainsKey(fieldName))
                return null;
                
            return FieldValues[fieldName];
        }

        /// <summary>
        /// Parses the stored value's text as an int. For example "2016" gives 2016, and a missing,
        /// null or non-numeric value gives null.
        /// </summary>
        private int? GetFieldValueAsInt(string fieldName)
        {
            var value = GetFieldValue(fieldName);
            if (value == null)
                return null;

            // int.TryParse uses the current culture and rejects values outside the Int32 range,
            // returning null instead of throwing.
            if (int.TryParse(value.ToString(), out int result))
                return result;

            return null;
        }

        /// <summary>
        /// Base-class load hook; it completes at once, and categories are loaded through
        /// LoadCategories or the scenario setter instead.
        /// </summary>
        protected override async System.Threading.Tasks.Task LoadDataInternalAsync()
        {
            await System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>
        /// Base-class save hook that submits the ticket and maps a non-null result to true and a
        /// null result to false.
        /// </summary>
        protected override async System.Threading.Tasks.Task<bool> SaveDataInternalAsync()
        {
            // SubmitTicketAsync handles its own exceptions and messages, so this await does not
            // throw for service failures.
            var result = await SubmitTicketAsync();
            return result != null;
        }
        #endregion
    }
}
