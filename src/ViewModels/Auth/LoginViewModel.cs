/*
 * Drives the login screen by validating the typed email and password, asking a maintenance-status
 * endpoint whether sign-in is allowed, then calling the auth service and branching on its result.
 * A login that needs a fiscal document opens a dialog, saves the document with its address and
 * logs in again, while one that needs the machine linked asks for confirmation, registers the
 * machine and retries. Every successful path remembers the email when asked, shows a greeting,
 * waits one second and navigates home. Remembered emails live in a JSON array file under the
 * user's application-data folder, loaded in InitializeAsync and rewritten after each remembered
 * login, newest first and at most ten.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using LandaDex.CoreServices;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.Navigation;
using LandaDex.CoreServices.State;
using LandaDex.Services;
using LandaDex.ViewModels.Shared;
using LandaDex.Views.Auth;
using LandaDex.Views.Shared;
using Prism.Regions;

namespace LandaDex.ViewModels.Auth
{
    /// <summary>
    /// ViewModel para LoginView
    /// </summary>
    public class LoginViewModel : BaseViewModel, INavigationAware
    {
        private string _email = string.Empty;
        private string _password = string.Empty;
        private bool _rememberMe = false;
        /// <summary>
        /// The constructor replaces this collection once; after that, LoadEmailHistory and
        /// AddEmailToHistory mutate the same instance rather than assigning a new one.
        /// </summary>
        private ObservableCollection<string> _emailHistory = new();
        /// <summary>
        /// Set once in the constructor to a JSON file holding an array of email strings; read by
        /// LoadEmailHistory and overwritten by SaveEmailHistory.
        /// </summary>
        private readonly string _emailHistoryFile;

        #region Properties

        /// <summary>
        /// Email de login
        /// </summary>
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        /// <summary>
        /// Senha de login
        /// </summary>
        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        /// <summary>
        /// Lembrar email para próximos logins
        /// </summary>
        public bool RememberMe
        {
            get => _rememberMe;
            set => SetProperty(ref _rememberMe, value);
        }

        /// <summary>
        /// Histórico de emails usados (máximo 10)
        /// </summary>
        public ObservableCollection<string> EmailHistory
        {
            get => _emailHistory;
            set => SetProperty(ref _emailHistory, value);
        }

        /// <summary>
        /// Versão da aplicação
        /// </summary>
        public string Version => AppVersion.Current;

        #endregion

        /// <summary>
        /// Only builds the history file path and creates its folder when missing, so a later write
        /// does not fail for a missing directory; the file itself is read later, in
        /// InitializeAsync.
        /// </summary>
        public LoginViewModel(
            IAuthService authService,
            INavigationService navigationService,
            IStateManager stateManager) : base(authService, navigationService, stateManager)
        {
            Title = "Login - Talbevio";

            // Inicializar histórico
            EmailHistory = new ObservableCollection<string>();

            // Carregar histórico de emails
            var appDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Talbevio");
            if (!Directory.Exists(appDataPath))
            {
                Directory.CreateDirectory(appDataPath);
            }
            _emailHistoryFile = Path.Combine(appDataPath, "email_history.json");
        }

        #region Commands

        private ICommand? _loginCommand;
        /// <summary>
        /// Created lazily on first access; it can execute only while not busy and while both email
        /// and password are non-blank, while the format and length rules are checked later by
        /// ValidateLogin.
        /// </summary>
        public ICommand LoginCommand => _loginCommand ??= new RelayCommand(
            async () => await OnLoginAsync(),
            () => !IsBusy && CanLogin());

        private ICommand? _forgotPasswordCommand;
        public ICommand ForgotPasswordCommand => _forgotPasswordCommand ??= new RelayCommand(
            async () => await OnForgotPasswordAsync());

        #endregion

        #region Lifecycle Methods

        /// <summary>
        /// History loads after base initialization; when the file has entries, the newest email is
        /// prefilled and RememberMe is switched on.
        /// </summary>
        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            // Carregar histórico de emails
            LoadEmailHistory();
        }

        /// <summary>
        /// An error is shown only when a SessionExpired parameter is present and true; a null
        /// context, a missing key or false leaves the screen unchanged.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Verificar se há parâmetro de sessão expirada
            if (navigationContext?.Parameters != null)
            {
                if (navigationContext.Parameters.ContainsKey("SessionExpired"))
                {
                    var sessionExpired = navigationContext.Parameters.GetValue<bool>("SessionExpired");
                    if (sessionExpired)
                    {
                        // Mostrar mensagem de sessão expirada
                        ShowError("Sessao expirada, faca o login novamente");
                    }
                }
            }
        }

        /// <summary>
        /// Returning true lets Prism reuse this existing instance whenever the login view is
        /// navigated to again, so typed values and history survive.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        #endregion

        #region Private Methods

        private async Task CheckExistingAuthenticationAsync()
        {
            try
            {
                // Verificar se existe autenticação válida
                var result = await AuthService.CheckAuthenticationAsync();

                if (result.Success)
                {
                    // Já autenticado, navegar direto
                    ShowSuccess("Bem-vindo de volta!");
                    await Task.Delay(1000);
                    NavigateToMainScreen();
                }
            }
            catch (Exception)
            {
                // Não autenticado, permanecer na tela de login
            }
        }

        /// <summary>
        /// Maps the maintenance endpoint's JSON; the attributes bind the snake_case key to
        /// MaintenanceMode.
        /// </summary>
        private class MaintenanceStatusDto
        {
            [JsonPropertyName("maintenance_mode")]
            public bool MaintenanceMode { get; set; }
            [JsonPropertyName("message")]
            public string? Message { get; set; }
        }

        /// <summary>
        /// Only a blank check feeding the command's can-execute state, so an email such as "x"
        /// still enables the button and is rejected by ValidateLogin.
        /// </summary>
        private bool CanLogin()
        {
            return !string.IsNullOrWhiteSpace(Email) &&
                   !string.IsNullOrWhiteSpace(Password);
        }

        private async Task OnLoginAsync()
        {
            await ExecuteAsync(async () =>
            {
                // The maintenance check runs before messages are cleared and before validation, so
                // during maintenance no login request is sent and earlier messages stay visible.
                if (await CheckMaintenanceAsync())
                    return;
                ClearMessages();

                // Validações
                if (!ValidateLogin())
                    return;

                // Realizar login com Django
                var result = await AuthService.LoginAsync(Email, Password);

                if (result.Success)
                {
                    // Sucesso - Lembrar email se solicitado
                    RememberEmailIfNeeded();

                    // Navegar para tela principal
                    ShowSuccess($"Bem-vindo, {result.AuthState?.Email}!");

                    await Task.Delay(1000);
                    NavigateToMainScreen();
                }
                else if (result.NeedsCpf)
                {
                    // The fiscal-document flow saves the data and performs its own relogin and
                    // navigation.
                    await RunCollectCpfSaveAndReloginAsync("CPF salvo! Entrando no sistema...");
                }
                else if (result.NeedsMachineIdLink)
                {
                    // MachineId do dispositivo nao esta na licenca - mostrar mensagem personalizada
                    var confirm = await LoadingService.Instance.ShowConfirmationAsync(
                        "Voce deseja ativar a licenca nesta maquina?",
                        "Ativar nesta maquina",
                        "Cancelar",
                        LoadingOverlayType.Info);

                    // Declining the prompt ends the attempt with an error; no registration or
                    // retry happens.
                    if (confirm)
                    {
                        // Mostrar loading
                        LoadingService.Instance.ShowLoading("Ativando licenca...", LoadingOverlayType.Loading);

                        // Usuario clicou em "Ativar nesta maquina" - chamar RegisterMachineIdAsync
                        var registerResult = await AuthService.RegisterMachineIdAsync(Email);
                        // The overlay is hidden before the result is inspected, so both the
                        // success and failure branches show their message without it.
                        LoadingService.Instance.HideLoading();

                        if (registerResult.Success)
                        {
                            // LoadingService oculto pelo RegisterMachineIdAsync
                            ShowSuccess("Licenca ativada! Fazendo login...");
                            await Task.Delay(1000);

                            // Fazer login novamente
                            var retryLogin = await AuthService.LoginAsync(Email, Password);

                            // The retry handles success and a fiscal-document request; any other
                            // outcome, including another machine-link request, ends with a generic
                            // error instead of prompting again.
                            if (retryLogin.Success)
                            {
                                ShowSuccess($"Bem-vindo, {retryLogin.AuthState?.Email}!");
                                RememberEmailIfNeeded();
                                await Task.Delay(1000);
                                NavigateToMainScreen();
                            }
                            else if (retryLogin.NeedsCpf)
                            {
                                await RunCollectCpfSaveAndReloginAsync("CPF salvo! Entrando no sistema...");
                            }
                            else
                            {
                                ShowError("Erro ao fazer login apos vinculacao. Tente novamente.");
                            }
                        }
                        else
                        {
                            ShowError($"Erro ao vincular dispositivo: {registerResult.ErrorMessage}");
                        }
                    }
                    else
                    {
                        ShowError("Vinculacao de dispositivo cancelada. Voce precisa vincular para usar a licenca.");
                    }
                }
                else
                {
                    // Mensagem de erro amigável usando userMessage se disponível
                    var friendlyMessage = GetFriendlyErrorMessage(result);
                    // Any failure not matched above, such as wrong credentials or a network error,
                    // goes through GetFriendlyErrorMessage.
                    ShowError(friendlyMessage);
                }
            }, "Autenticando...");
        }

        /// <summary>
        /// Verifica modo manutenção. Se em manutenção, mostra modal e retorna true (não tenta entrar). Se API offline, retorna false (tenta login).
        /// </summary>
        private async Task<bool> CheckMaintenanceAsync()
        {
            // Fails open: a non-success status, an empty or HTML body, a timeout after 5 seconds,
            // a network error or a parse error all return false so login proceeds.
            try
            {
                using var client = new HttpClient();
                client.Timeout = TimeSpan.FromSeconds(5);

                var response = await client.GetAsync(AppConfig.Endpoints.MaintenanceStatus);

                if (!response.IsSuccessStatusCode)
                    return false;

                var json = await response.Content.ReadAsStringAsync();
                // A body whose first non-space character is '<' is taken as an HTML page rather
                // than JSON.
                if (string.IsNullOrWhiteSpace(json) || json.TrimStart().StartsWith("<"))
                {
                    // Resposta HTML (página de erro, proxy, etc.) - tratar como offline
                    return false;
                }
                var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                var status = JsonSerializer.Deserialize<MaintenanceStatusDto>(json, options);

                // A JSON null or a missing field counts as not in maintenance, and a missing
                // message falls back to the default text.
                var inMaintenance = status?.MaintenanceMode ?? false;
                var message = status?.Message ?? "Sistema em manutencao. Tente novamente em instantes.";

                if (inMaintenance)
                {
                    // The method waits for the user to close the modal before returning true,
                    // which makes OnLoginAsync stop.
                    await LoadingService.Instance.ShowMessageAsync(message, "Fechar", LoadingOverlayType.Info);
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                // Qualquer falha (parse, timeout, rede) - sempre continuar com login (API offline)
                return false;
            }
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, showing only that message; for
        /// example, the password "abc12" (5 characters) is rejected while "abc123" passes.
        /// </summary>
        private bool ValidateLogin()
        {
            if (string.IsNullOrWhiteSpace(Email))
            {
                ShowError("Por favor, insira seu email.");
                return false;
            }

            if (!IsValidEmail(Email))
            {
                ShowError("Por favor, insira um email valido.");
                return false;
            }

            if (string.IsNullOrWhiteSpace(Password))
            {
                ShowError("Por favor, insira sua senha.");
                return false;
            }

            if (Password.Length < 6)
            {
                ShowError("A senha deve ter pelo menos 6 caracteres.");
                return false;
            }

            return true;
        }

        private bool IsValidEmail(string email)
        {
            try
            {
                var addr = new System.Net.Mail.MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Coleta Documento Fiscal numa tela opaca (Dialog), salva-o via API e refaz o login.
        /// </summary>
        private async Task RunCollectCpfSaveAndReloginAsync(string messageAfterSave)
        {
            // Any loading overlay is hidden and a 150 ms pause follows before the modal dialog
            // opens.
            LoadingService.Instance.HideLoading();
            await Task.Delay(150);

            // Criar e exibir dialog dentro do contexto da UI Thread
            // Exibir dialog diretamente na UI thread sem parentWindow
            Views.Auth.DocumentoFiscalDialog? docDialog = null;
            // The dialog is created and shown modally on the UI dispatcher; the awaited call
            // completes only after ShowDialog returns, so docDialog then holds the closed dialog's
            // results.
            await Application.Current.Dispatcher.InvokeAsync(() =>
            {
                docDialog = new Views.Auth.DocumentoFiscalDialog();
                docDialog.ShowDialog();
            });

            // Cancelling, closing the window or leaving the document blank ends the flow with an
            // error, before anything is saved or any relogin.
            if (docDialog == null || docDialog.DialogResult != true || string.IsNullOrWhiteSpace(docDialog.DocumentoResult))
            {
                ShowError("Documento fiscal obrigatorio. Voce precisa informar seu CPF ou CNPJ para acessar o sistema.");
                return;
            }

            LoadingService.Instance.ShowLoading("Salvando dados fiscais...", LoadingOverlayType.Loading);

            bool saved = await AuthService.UpdateCpfAsync(
                docDialog.DocumentoResult,
                docDialog.Cep,
                docDialog.Logradouro,
                docDialog.Numero,
                docDialog.Complemento,
                docDialog.Bairro,
                docDialog.Cidade,
                docDialog.CidadeIbge,
                docDialog.Estado);
            // When the save fails, no relogin is attempted.
            if (!saved)
            {
                ShowError("Erro ao salvar dados fiscais. Tente fazer login novamente.");
                return;
            }
            ShowSuccess(messageAfterSave);
            await Task.Delay(800);

            // A single relogin with the same credentials; any result but success, even another
            // fiscal-document request, shows a generic error, so this flow never loops.
            var loginResult = await AuthService.LoginAsync(Email, Password);
            if (loginResult.Success)
            {
                RememberEmailIfNeeded();
                ShowSuccess($"Bem-vindo, {loginResult.AuthState?.Email}!");
                await Task.Delay(1000);
                NavigateToMainScreen();
            }
            else
            {
                ShowError("Erro ao entrar apos salvar CPF. Tente novamente.");
            }
        }

        /// <summary>
        /// A server message is returned as-is unless it contains one of the two keywords or exactly
        /// equals the fixed incorrect-credentials text, all case-insensitive; otherwise ErrorType
        /// picks the text. Example: "Credenciais invalidas para usuario" contains a keyword, so
        /// InvalidCredentials maps to "Email ou senha incorretos.", while an unmapped type returns
        /// the server message, or the default text when it is blank.
        /// </summary>
        private string GetFriendlyErrorMessage(AuthResult result)
        {
            // Se já temos uma mensagem amigável do servidor, usar ela
            if (!string.IsNullOrWhiteSpace(result.ErrorMessage))
            {
                // Verificar se é uma mensagem técnica que precisa ser amigável
                var technicalKeywords = new[]
                {
                    "Credenciais invalidas",
                    "Email e senha sao obrigatorios"
                };

                // Both sides are lower-cased so the keyword match ignores case.
                var errorMsg = result.ErrorMessage.ToLower();
                if (!technicalKeywords.Any(k => errorMsg.Contains(k.ToLower())) &&
                    !errorMsg.Equals("email ou senha incorretos.", StringComparison.OrdinalIgnoreCase))
                {
                    return result.ErrorMessage;
                }
            }

            // Mensagens amigáveis baseadas no tipo de erro
            return result.ErrorType switch
            {
                AuthErrorType.InvalidCredentials =>
                    "Email ou senha incorretos.",
                AuthErrorType.NetworkError =>
                    "Erro de conexao. Verifique sua internet.",
                AuthErrorType.ServerError =>
                    "Erro no servidor. Tente novamente mais tarde.",
                AuthErrorType.NoMachineId =>
                    "Dispositivo nao vinculado a sua licenca.",
                AuthErrorType.InvalidMachineId =>
                    "Este dispositivo nao esta autorizado.",
                _ => result.ErrorMessage ?? "Erro desconhecido ao fazer login."
            };
        }

        /// <summary>
        /// Single exit point used by every successful login path.
        /// </summary>
        private void NavigateToMainScreen()
        {
            // Navegar para WelcomePage (rota "Home"; o histórico recomeça nela)
            NavigationService.NavigateToHome();
        }

        /// <summary>
        /// Opens the reset page through the shell so the default browser handles the URL; if
        /// starting it throws, the same URL is shown in a message so the user can open it by hand.
        /// </summary>
        private async Task OnForgotPasswordAsync()
        {
            try
            {
                // Abrir página de recuperação de senha no navegador
                var url = $"{AppConfig.ApiBaseUrl}/accounts/password_reset/";
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
            }
            catch (Exception)
            {
                await LoadingService.Instance.ShowMessageAsync(
                    $"Erro ao abrir pagina de recuperacao. Acesse manualmente:\n{AppConfig.ApiBaseUrl}/accounts/password_reset/",
                    "Fechar",
                    LoadingOverlayType.Error);
            }
        }

        private void RememberEmailIfNeeded()
        {
            if (RememberMe && !string.IsNullOrWhiteSpace(Email))
            {
                AddEmailToHistory(Email.Trim());
            }
        }

        /// <summary>
        /// Only the first ten entries are loaded, and the first is prefilled because
        /// AddEmailToHistory keeps the newest at the front. A missing file, an empty array or any
        /// read or parse error leaves the history and the form unchanged.
        /// </summary>
        private void LoadEmailHistory()
        {
            try
            {
                if (File.Exists(_emailHistoryFile))
                {
                    var json = File.ReadAllText(_emailHistoryFile);
                    var emails = JsonSerializer.Deserialize<string[]>(json);

                    if (emails != null && emails.Length > 0)
                    {
                        EmailHistory.Clear();
                        foreach (var email in emails.Take(10))
                        {
                            EmailHistory.Add(email);
                        }

                        // Auto-preencher o último email
                        Email = EmailHistory.First();
                        RememberMe = true;
                    }
                }
            }
            catch (Exception)
            {
                // Ignorar erro
            }
        }

        private void AddEmailToHistory(string email)
        {
            try
            {
                // Remover duplicatas
                if (EmailHistory.Contains(email))
                {
                    EmailHistory.Remove(email);
                }

                // Adicionar no início
                EmailHistory.Insert(0, email);

                // Limitar a 10 emails
                while (EmailHistory.Count > 10)
                {
                    EmailHistory.RemoveAt(EmailHistory.Count - 1);
                }

                // Salvar
                SaveEmailHistory();
            }
            catch (Exception)
            {
                // Ignorar erro
            }
        }

        /// <summary>
        /// The whole collection overwrites the file as an indented JSON array; write errors are
        /// swallowed so a failed save never affects the login itself.
        /// </summary>
        private void SaveEmailHistory()
        {
            try
            {
                var emails = EmailHistory.ToArray();
                var json = JsonSerializer.Serialize(emails, new JsonSerializerOptions
                {
                    WriteIndented = true
                });
                File.WriteAllText(_emailHistoryFile, json);
            }
            catch (Exception)
            {
                // Ignorar erro
            }
        }

        protected override void OnDispose()
        {
            base.OnDispose();
        }

        #endregion
    }
}
