/*
 * Backs a ticket detail screen. Prism navigation supplies a TicketId, and the class loads that
 * ticket with its attachments, comments and status history into observable collections, with
 * commands to comment, download and upload. A payment part creates a PIX or card charge, or
 * reopens one already stored on the ticket. Either path fills the modal's properties, starts an
 * expiration timer and a status poller. When the poller sees a paid result, a background sequence
 * shows a success overlay, closes the modal, waits for the ticket to reach InProgress and reloads.
 * The _paymentConfirmed and _isProcessingPaymentConfirmation flags are shared between that
 * callback and both start paths, so each start path resets them before polling begins.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Imaging;
using LandaDex.CoreServices;
using LandaDex.CoreServices.Authentication;
using LandaDex.CoreServices.Navigation;
using LandaDex.Models.ClientArea;
using LandaDex.Models.ClientArea.Services;
using Prism.Regions;
using MaterialDesignThemes.Wpf;
using System.Threading.Tasks;
using System.Diagnostics;
using LandaDex.Helpers;

namespace LandaDex.ViewModels.ClientArea
{
    /// <summary>
    /// Implements INavigationAware so Prism hands it the ticket id. The loading and error helpers,
    /// CurrentUser, _clientAreaService and _loadingService used below come from
    /// ClientBaseViewModel.
    /// </summary>
    public class TicketDetailViewModel : ClientBaseViewModel, INavigationAware
    {
        /// <summary>
        /// Required at construction: the constructor throws ArgumentNullException when it is null.
        /// </summary>
        private readonly IRegionManager _regionManager;
        
        /// <summary>
        /// Id of the ticket being shown. OnNavigatedTo sets it, and LoadDataInternalAsync refuses
        /// to fetch when it is zero or negative.
        /// </summary>
        private int _ticketId;
        /// <summary>
        /// Last ticket returned by the detail service. Many payment properties and both
        /// payment-opening paths read it.
        /// </summary>
        private ClientTicketDetail? _ticket;
        private string? _newCommentText;
        private bool _isInternalComment;
        private bool _isAdminView;
        /// <summary>
        /// Path chosen for upload through SetSelectedFile. It is reset to an empty string after a
        /// successful upload.
        /// </summary>
        private string? _selectedFilePath;
        /// <summary>
        /// The three collections are cleared and refilled in place rather than replaced, so views
        /// bound to these instances see every reload.
        /// </summary>
        private ObservableCollection<ClientTicketAttachment> _attachments = new();
        private ObservableCollection<ClientTicketComment> _comments = new();
        private ObservableCollection<ClientTicketStatusHistory> _statusHistory = new();
        
        // Payment modal properties
        private bool _isPaymentModalVisible;
        /// <summary>
        /// Holds "pagarme_pix", "pagarme_card" or null. The setter also raises IsPixPayment and
        /// IsCardPayment, which compare against these keys.
        /// </summary>
        private string? _currentPaymentProvider;
        private string? _paymentOrderId;
        private BitmapImage? _paymentQrCodeImage;
        private string? _paymentPixCode;
        private string? _paymentCheckoutUrl;
        private DateTime? _paymentExpiresAt;
        private TimeSpan _paymentTimeRemaining;
        /// <summary>
        /// Default modal text. ClosePaymentModal restores it, and poll results without a message
        /// fall back to the same wording.
        /// </summary>
        private string? _paymentStatusMessage = "Aguardando pagamento...";
        private bool _isPaymentReused = false;
        private bool _isPaymentExpired = false;
        
        // Performance optimization: timers and pollers
        private PaymentExpirationTimer? _expirationTimer;
        private PaymentStatusPoller? _statusPoller;
        /// <summary>
        /// Set once a poll reports a paid result with a PaidAt value. While true,
        /// StartStatusPolling returns early and unpaid results no longer change the status message.
        /// Only the generate and open-existing paths reset it.
        /// </summary>
        private bool _paymentConfirmed = false;
        /// <summary>
        /// True while the background confirmation sequence runs, so repeated paid results from
        /// later polls are ignored. The sequence's finally block clears it.
        /// </summary>
        private bool _isProcessingPaymentConfirmation = false;
        
        // Payment commands
        private RelayCommand? _generatePixPaymentCommand;
        private RelayCommand? _generateCardPaymentCommand;
        private RelayCommand? _checkPaymentStatusCommand;
        private RelayCommand? _closePaymentModalCommand;
        private RelayCommand? _openCheckoutCommand;
        private RelayCommand<string?>? _copyPixCodeCommand;
        private RelayCommand? _openExistingPaymentCommand;

        /// <summary>
        /// Dependencies other than the region manager are passed to ClientBaseViewModel.
        /// </summary>
        public TicketDetailViewModel(
            IAuthService authService,
            INavigationService navigationService,
            IRegionManager regionManager,
            ClientAreaService clientAreaService) : base(authService, navigationService, clientAreaService)
        {
            _regionManager = regionManager ?? throw new ArgumentNullException(nameof(regionManager));
        }

        #region Properties

        public int TicketId
        {
            get => _ticketId;
            set => SetProperty(ref _ticketId, value);
        }

        /// <summary>
        /// Raises change notifications only when the reference actually changes. The four computed
        /// payment flags have no backing fields, so they must be raised here.
        /// CommandManager.InvalidateRequerySuggested then makes WPF re-run CanExecute, so payment
        /// buttons enable or disable for the new ticket.
        /// </summary>
        public ClientTicketDetail? Ticket
        {
            get => _ticket;
            set
            {
                if (SetProperty(ref _ticket, value))
                {
                    OnPropertyChanged(nameof(CanGeneratePayment));
                    OnPropertyChanged(nameof(IsWaitingPayment));
                    OnPropertyChanged(nameof(IsPaymentCompleted));
                    OnPropertyChanged(nameof(ShowPaymentSection));
                    System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        public ObservableCollection<ClientTicketAttachment> Attachments
        {
            get => _attachments;
            set => SetProperty(ref _attachments, value);
        }

        public ObservableCollection<ClientTicketComment> Comments
        {
            get => _comments;
            set => SetProperty(ref _comments, value);
        }

        public ObservableCollection<ClientTicketStatusHistory> StatusHistory
        {
            get => _statusHistory;
            set => SetProperty(ref _statusHistory, value);
        }

        public string? NewCommentText
        {
            get => _newCommentText;
            set => SetProperty(ref _newCommentText, value);
        }

        public bool IsInternalComment
        {
            get => _isInternalComment;
            set => SetProperty(ref _isInternalComment, value);
        }

        public bool IsAdminView
        {
            get => _isAdminView;
            set => SetProperty(ref _isAdminView, value);
        }

        public string? SelectedFilePath
        {
            get => _selectedFilePath;
            set => SetProperty(ref _selectedFilePath, value);
        }

        #endregion

        #region Commands

        /// <summary>
        /// Expression-bodied, so every read of this property builds a new RelayCommand. The async
        /// lambda runs LoadDataAsync from the base class.
        /// </summary>
        public System.Windows.Input.ICommand LoadTicketCommand => new RelayCommand(
            execute: async () => await LoadDataAsync(),
            canExecute: null
        );
        
        public System.Windows.Input.ICommand RefreshCommandDetailed => new RelayCommand(
            execute: async () => await RefreshDataAsync(),
            canExecute: null
        );
        
        /// <summary>
        /// Enabled only when no load is running and the text is not blank. AddCommentAsync checks
        /// the text again before sending.
        /// </summary>
        public System.Windows.Input.ICommand AddCommentCommand => new RelayCommand(
            execute: async () => await AddCommentAsync(),
            canExecute: () => !IsLoading && !string.IsNullOrWhiteSpace(NewCommentText)
        );
        
        /// <summary>
        /// The command parameter supplies the attachment. A null parameter reaches
        /// DownloadAttachmentAsync, which reports it instead of throwing.
        /// </summary>
        public System.Windows.Input.ICommand DownloadAttachmentCommand => new RelayCommand<ClientTicketAttachment>(
            execute: async (attachment) => await DownloadAttachmentAsync(attachment),
            canExecute: null
        );
        
        public System.Windows.Input.ICommand UploadAttachmentCommand => new RelayCommand(
            execute: async () => await UploadAttachmentAsync(),
            canExecute: null
        );
        
        /// <summary>
        /// Enabled only when a non-blank path has been set, for example through SetSelectedFile,
        /// and no load is running.
        /// </summary>
        public System.Windows.Input.ICommand UploadSelectedFileCommand => new RelayCommand(
            execute: async () => await UploadSelectedFileAsync(),
            canExecute: () => !IsLoading && !string.IsNullOrWhiteSpace(SelectedFilePath)
        );
        
        public System.Windows.Input.ICommand DeleteAttachmentCommand => new RelayCommand<ClientTicketAttachment>(
            execute: async (attachment) => await DeleteAttachmentAsync(attachment),
            canExecute: null
        );

        #endregion

        #region Payment Commands

        /// <summary>
        /// A charge can be created only before any link exists. For example, status
        /// WaitingForCustomer, PaymentAmount 150 and PaymentLinkUrl null gives true. Once the link
        /// URL is stored, it turns false and IsWaitingPayment governs the buttons instead.
        /// </summary>
        public bool CanGeneratePayment =>
            Ticket != null &&
            (Ticket.Status == ClientTicketStatus.WaitingForAdmin || Ticket.Status == ClientTicketStatus.WaitingForCustomer) &&
            Ticket.PaymentAmount.HasValue &&
            Ticket.PaymentAmount.Value > 0 &&
            string.IsNullOrEmpty(Ticket.PaymentLinkUrl);

        /// <summary>
        /// A link exists, the status is WaitingForCustomer and no paid timestamp is present.
        /// OpenExistingPaymentCommand is gated on this flag.
        /// </summary>
        public bool IsWaitingPayment =>
            Ticket != null &&
            Ticket.Status == ClientTicketStatus.WaitingForCustomer &&
            !string.IsNullOrEmpty(Ticket.PaymentLinkUrl) &&
            !Ticket.PaymentPaidAt.HasValue;

        /// <summary>
        /// Ignores status entirely. It needs only a positive amount and a PaidAt value.
        /// </summary>
        public bool IsPaymentCompleted =>
            Ticket != null &&
            Ticket.PaymentAmount.HasValue &&
            Ticket.PaymentAmount.Value > 0 &&
            Ticket.PaymentPaidAt.HasValue;

        /// <summary>
        /// Requires a positive amount plus either waiting status. InProgress also qualifies, but
        /// only once PaidAt is set: an InProgress ticket with amount 150 and no PaidAt hides the
        /// section.
        /// </summary>
        public bool ShowPaymentSection =>
            Ticket != null &&
            Ticket.PaymentAmount.HasValue &&
            Ticket.PaymentAmount.Value > 0 &&
            (Ticket.Status == ClientTicketStatus.WaitingForAdmin ||
             Ticket.Status == ClientTicketStatus.WaitingForCustomer ||
             (Ticket.Status == ClientTicketStatus.InProgress && Ticket.PaymentPaidAt.HasValue));

        public bool IsPaymentModalVisible
        {
            get => _isPaymentModalVisible;
            set => SetProperty(ref _isPaymentModalVisible, value);
        }

        public string? CurrentPaymentProvider
        {
            get => _currentPaymentProvider;
            set
            {
                if (SetProperty(ref _currentPaymentProvider, value))
                {
                    OnPropertyChanged(nameof(IsPixPayment));
                    OnPropertyChanged(nameof(IsCardPayment));
                }
            }
        }
        
        /// <summary>
        /// Exact string comparison with the keys passed to GeneratePagarmePaymentAsync. A null or
        /// any other value makes both flags false.
        /// </summary>
        public bool IsPixPayment => CurrentPaymentProvider == "pagarme_pix";
        public bool IsCardPayment => CurrentPaymentProvider == "pagarme_card";

        public string? PaymentOrderId
        {
            get => _paymentOrderId;
            set => SetProperty(ref _paymentOrderId, value);
        }

        public BitmapImage? PaymentQrCodeImage
        {
            get => _paymentQrCodeImage;
            set => SetProperty(ref _paymentQrCodeImage, value);
        }

        public string? PaymentPixCode
        {
            get => _paymentPixCode;
            set => SetProperty(ref _paymentPixCode, value);
        }

        public string? PaymentCheckoutUrl
        {
            get => _paymentCheckoutUrl;
            set => SetProperty(ref _paymentCheckoutUrl, value);
        }

        public DateTime? PaymentExpiresAt
        {
            get => _paymentExpiresAt;
            set => SetProperty(ref _paymentExpiresAt, value);
        }

        /// <summary>
        /// Also derives IsPaymentExpired from the new value. For example, 00:00:05 gives false and
        /// 00:00:00 or a negative span gives true. This runs only when the value changes.
        /// </summary>
        public TimeSpan PaymentTimeRemaining
        {
            get => _paymentTimeRemaining;
            set
            {
                if (SetProperty(ref _paymentTimeRemaining, value))
                {
                    IsPaymentExpired = value.TotalSeconds <= 0;
                }
            }
        }

        public string? PaymentStatusMessage
        {
            get => _paymentStatusMessage;
            set => SetProperty(ref _paymentStatusMessage, value);
        }

        public bool IsPaymentReused
        {
            get => _isPaymentReused;
            set => SetProperty(ref _isPaymentReused, value);
        }

        public bool IsPaymentExpired
        {
            get => _isPaymentExpired;
            set => SetProperty(ref _isPaymentExpired, value);
        }

        /// <summary>
        /// Created once. CanExecute combines CanGeneratePayment with IsLoading and is re-evaluated
        /// whenever WPF re-queries commands, for example after the Ticket setter.
        /// </summary>
        public System.Windows.Input.ICommand GeneratePixPaymentCommand
        {
            get
            {
                _generatePixPaymentCommand ??= new RelayCommand(
                    execute: async () => await GeneratePagarmePaymentAsync("pagarme_pix"),
                    canExecute: () => CanGeneratePayment && !IsLoading
                );
                return _generatePixPaymentCommand;
            }
        }

        /// <summary>
        /// Same gate as the PIX command; only the provider key differs.
        /// </summary>
        public System.Windows.Input.ICommand GenerateCardPaymentCommand
        {
            get
            {
                _generateCardPaymentCommand ??= new RelayCommand(
                    execute: async () => await GeneratePagarmePaymentAsync("pagarme_card"),
                    canExecute: () => CanGeneratePayment && !IsLoading
                );
                return _generateCardPaymentCommand;
            }
        }

        /// <summary>
        /// Enabled only after a generated or reopened payment has set PaymentOrderId.
        /// ClosePaymentModal clears it again.
        /// </summary>
        public System.Windows.Input.ICommand CheckPaymentStatusCommand
        {
            get
            {
                _checkPaymentStatusCommand ??= new RelayCommand(
                    execute: async () => await CheckPaymentStatusAsync(),
                    canExecute: () => !IsLoading && !string.IsNullOrEmpty(PaymentOrderId)
                );
                return _checkPaymentStatusCommand;
            }
        }

        public System.Windows.Input.ICommand ClosePaymentModalCommand
        {
            get
            {
                _closePaymentModalCommand ??= new RelayCommand(
                    execute: () => ClosePaymentModal(),
                    canExecute: null
                );
                return _closePaymentModalCommand;
            }
        }

        public System.Windows.Input.ICommand OpenCheckoutCommand
        {
            get
            {
                // PaymentCheckoutUrl is filled only for the card provider, so this stays disabled
                // for PIX.
                _openCheckoutCommand ??= new RelayCommand(
                    execute: () => OpenCheckout(),
                    canExecute: () => !string.IsNullOrEmpty(PaymentCheckoutUrl)
                );
                return _openCheckoutCommand;
            }
        }

        public System.Windows.Input.ICommand CopyPixCodeCommand
        {
            get
            {
                // Copies the command parameter rather than PaymentPixCode, so whatever the view
                // binds as the parameter is what reaches the clipboard. A blank parameter disables
                // the command.
                _copyPixCodeCommand ??= new RelayCommand<string?>(
                    execute: (pixCode) => CopyPixCodeToClipboard(pixCode),
                    canExecute: (pixCode) => !string.IsNullOrWhiteSpace(pixCode)
                );
                return _copyPixCodeCommand;
            }
        }

        public System.Windows.Input.ICommand OpenExistingPaymentCommand
        {
            get
            {
                // Available only while IsWaitingPayment holds, meaning a link is stored and not
                // yet paid.
                _openExistingPaymentCommand ??= new RelayCommand(
                    execute: async () => await OpenExistingPaymentAsync(),
                    canExecute: () => IsWaitingPayment && !IsLoading
                );
                return _openExistingPaymentCommand;
            }
        }

        #endregion

        #region Data Loading

        /// <summary>
        /// IsAdminView is true only when CurrentUser exists and IsStaff is exactly true; a null
        /// user gives false. Inside the loading wrapper, the ticket detail is fetched once. If it
        /// already carries all three related lists, those are used. Otherwise the lists are fetched
        /// separately.
        /// </summary>
        protected override async Task LoadDataInternalAsync()
        {
            IsAdminView = CurrentUser?.IsStaff == true;
            await ExecuteWithLoadingAsync(async () =>
            {
                // Stops before any service call when navigation did not supply a usable id,
                // leaving the collections as they were.
                if (TicketId <= 0)
                {
                    ShowError("Ticket invalido");
                    return;
                }

                // Usar cache tipado
                var detailService = _clientAreaService.TicketDetails;
                
                // Usar GetTicketDetailsAsync que já carrega todos os dados relacionados
                Ticket = await detailService.GetTicketDetailsAsync(TicketId);

                // Se o ticket foi carregado e tem dados relacionados, usar eles
                if (Ticket != null && 
                    Ticket.Comments != null && 
                    Ticket.Attachments != null && 
                    Ticket.StatusHistory != null)
                {
                    // Popular as coleções da ViewModel com os dados do ticket
                    Attachments.Clear();
                    // Each attachment is stamped with the current TicketId. When the API sent no
                    // FileUrl but a positive Id, it gets a relative download path built from both
                    // ids: ticket 42 and attachment 7 give /api/v1/tickets/42/attachments/7/. An
                    // attachment with Id 0 keeps its empty URL.
                    foreach (var attachment in Ticket.Attachments)
                    {
                        attachment.TicketId = TicketId;
                        
                        // Garantir que a URL do arquivo esteja presente se não vier da API
                        if (string.IsNullOrEmpty(attachment.FileUrl) && attachment.Id > 0)
                        {
                            // A URL será gerada pela API na rota de download
                            // Mas podemos preencher aqui se necessário
                            attachment.FileUrl = $"/api/v1/tickets/{TicketId}/attachments/{attachment.Id}/";
                        }
                        
                        Attachments.Add(attachment);
                    }

                    // Comments keep the API's order and are stamped with TicketId. AddCommentAsync
                    // later inserts new comments at index 0.
                    Comments.Clear();
                    foreach (var comment in Ticket.Comments)
                    {
                        comment.TicketId = TicketId;
                        Comments.Add(comment);
                    }

                    // History entries are added unchanged, without stamping.
                    StatusHistory.Clear();
                    foreach (var history in Ticket.StatusHistory)
                    {
                        StatusHistory.Add(history);
                    }
                }
                else
                {
                    // Se não veio completo, buscar separadamente
                    var attachmentsTask = detailService.GetTicketAttachmentsAsync(TicketId);
                    // This fallback also runs when Ticket is null. The three requests start
                    // together and Task.WhenAll waits for all of them. If any fails, the awaited
                    // WhenAll throws and none of the collections below is cleared or refilled.
                    var commentsTask = detailService.GetTicketCommentsAsync(TicketId);
                    var historyTask = detailService.GetTicketStatusHistoryAsync(TicketId);

                    await Task.WhenAll(attachmentsTask, commentsTask, historyTask);

                    Attachments.Clear();
                    // Result does not block here because WhenAll has already completed every task.
                    foreach (var attachment in attachmentsTask.Result)
                    {
                        attachment.TicketId = TicketId;
                        
                        // Garantir que a URL do arquivo esteja presente se não vier da API
                        if (string.IsNullOrEmpty(attachment.FileUrl) && attachment.Id > 0)
                        {
                            // A URL será gerada pela API na rota de download
                            // Mas podemos preencher aqui se necessário
                            attachment.FileUrl = $"/api/v1/tickets/{TicketId}/attachments/{attachment.Id}/";
                        }
                        
                        Attachments.Add(attachment);
                    }

                    Comments.Clear();
                    foreach (var comment in commentsTask.Result)
                    {
                        comment.TicketId = TicketId;
                        Comments.Add(comment);
                    }

                    StatusHistory.Clear();
                    foreach (var history in historyTask.Result)
                    {
                        StatusHistory.Add(history);
                    }
                }

                // Checked after the collections are filled. A null Ticket can therefore still
                // leave separately fetched attachments, comments and history on screen alongside
                // the error.
                if (Ticket == null)
                {
                    ShowError("nao foi possivel carregar os detalhes do ticket");
                }
            }, "Carregando detalhes do ticket...");
        }

        /// <summary>
        /// This view has nothing to persist, so the base save path always gets true.
        /// </summary>
        protected override async Task<bool> SaveDataInternalAsync()
        {
            await Task.CompletedTask;
            return true;
        }

        #endregion

        #region Actions

        /// <summary>
        /// Builds the request from the typed text and the internal flag. On a non-null reply, the
        /// comment is shown at the top and the text box is cleared, which also disables
        /// AddCommentCommand again. A null reply only reports an error and keeps the text for
        /// another try.
        /// </summary>
        private async Task AddCommentAsync()
        {
            await ExecuteAsync(async () =>
            {
                if (string.IsNullOrWhiteSpace(NewCommentText))
                {
                    ShowError("Digite uma mensagem para comentar");
                    return;
                }

                var detailService = _clientAreaService.TicketDetails;
                
                var request = new CreateTicketCommentRequest
                {
                    Message = NewCommentText,
                    IsInternal = IsInternalComment
                };

                // Uses the same TicketId the view was loaded with. If the call throws, the
                // exception goes to ExecuteAsync.
                var comment = await detailService.AddCommentAsync(TicketId, request);
                
                if (comment != null)
                {
                    Comments.Insert(0, comment);
                    NewCommentText = string.Empty;
                    ShowSuccess("comentario adicionado");
                }
                else
                {
                    ShowError("nao foi possivel adicionar o comentario");
                }
            }, "Adicionando comentario...");
        }

        private async Task DownloadAttachmentAsync(ClientTicketAttachment? attachment)
        {
            await ExecuteAsync(async () =>
            {
                if (attachment == null)
                {
                    ShowError("Anexo invalido");
                    return;
                }

                var detailService = _clientAreaService.TicketDetails;
                
                var fileData = await detailService.DownloadAttachmentAsync(TicketId, attachment.Id);
                
                if (fileData == null || fileData.Length == 0)
                {
                    ShowError("Arquivo nao disponivel para download");
                    return;
                }
                
                var saveDialog = new Microsoft.Win32.SaveFileDialog
                {
                    Title = "Salvar arquivo",
                    FileName = attachment.FileName,
                    Filter = $"Arquivo {attachment.FileExtension}|*{attachment.FileExtension?.ToLower()}|Todos os arquivos|*.*"
                };
                
                // ShowDialog returns a nullable bool, and only true continues; cancelling does
                // nothing. Write failures are caught here and reported with the exception.
                if (saveDialog.ShowDialog() == true && !string.IsNullOrEmpty(saveDialog.FileName))
                {
                    try
                    {
                        await System.IO.File.WriteAllBytesAsync(saveDialog.FileName, fileData);
                        ShowSuccess($"Arquivo salvo em: {System.IO.Path.GetFileName(saveDialog.FileName)}");
                    }
                    catch (Exception ex)
                    {
                        ShowError("Erro ao salvar arquivo", ex);
                    }
                }
            }, "Baixando arquivo...");
        }

        /// <summary>
        /// Shows only a hint. The actual upload runs through UploadSelectedFileAsync, using the
        /// path stored by SetSelectedFile.
        /// </summary>
        private Task UploadAttachmentAsync()
        {
            try
            {
                ShowSuccess("Use o botao 'Escolher Arquivo' para selecionar um arquivo");
                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                ShowError("Erro ao fazer upload do anexo", ex);
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Sends the one selected path as a single-item list with null as the third argument. A
        /// non-empty returned list counts as success. The path is then cleared and the attachment
        /// list reloaded.
        /// </summary>
        private async Task UploadSelectedFileAsync()
        {
            await ExecuteAsync(async () =>
            {
                if (string.IsNullOrWhiteSpace(SelectedFilePath))
                {
                    ShowError("Nenhum arquivo selecionado");
                    return;
                }

                var detailService = _clientAreaService.TicketDetails;
                var attachments = await detailService.UploadAttachmentsAsync(TicketId, new List<string> { SelectedFilePath }, null);
                
                if (attachments != null && attachments.Count > 0)
                {
                    ShowSuccess("Arquivo enviado com sucesso");
                    SelectedFilePath = "";
                    await RefreshAttachmentsAsync();
                }
                else
                {
                    ShowError("Falha ao enviar arquivo");
                }
            }, "Enviando arquivo...");
        }

        private Task DeleteAttachmentAsync(ClientTicketAttachment? attachment)
        {
            try
            {
                if (attachment == null)
                {
                    ShowError("Anexo invalido");
                    return Task.CompletedTask;
                }

                ShowSuccess("Funcionalidade de exclusao sere implementada em breve");
                return Task.CompletedTask;
            }
            catch (Exception ex)
            {
                ShowError("Erro ao excluir anexo", ex);
                return Task.CompletedTask;
            }
        }

        #endregion

        #region Upload Methods

        /// <summary>
        /// Public entry point for setting the upload path. The property change lets
        /// UploadSelectedFileCommand re-evaluate whether it is enabled.
        /// </summary>
        public void SetSelectedFile(string? filePath)
        {
            SelectedFilePath = filePath;
        }

        /// <summary>
        /// Replaces the collection contents in place with the service's current list. Failures are
        /// reported through ShowError rather than thrown back to UploadSelectedFileAsync.
        /// </summary>
        private async Task RefreshAttachmentsAsync()
        {
            try
            {
                var attachments = await _clientAreaService.TicketDetails.GetTicketAttachmentsAsync(TicketId);
                Attachments.Clear();
                foreach (var attachment in attachments)
                {
                    Attachments.Add(attachment);
                }
            }
            catch (Exception ex)
            {
                ShowError("Erro ao recarregar anexos", ex);
            }
        }

        #endregion

        #region Payment Methods

        /// <summary>
        /// Works in two phases. Inside ExecuteAsync, the API call and the 300x300 QR bitmap are
        /// produced and kept in locals; the bitmap uses QrCode first, falling back to QrCodeUrl.
        /// Only if ExecuteAsync succeeded and the API reported success does the second phase run:
        /// reset confirmation flags, copy the data into bound properties, open the modal, start the
        /// timer and start polling.
        /// </summary>
        private async Task GeneratePagarmePaymentAsync(string provider)
        {
            // Variáveis para armazenar resultados
            PaymentGenerationResult? paymentResult = null;
            BitmapImage? qrCodeImage = null;
            
            // Gerar pagamento primeiro
            var success = await ExecuteAsync(async () =>
            {
                // Guards against a missing ticket or amount. Returning here leaves paymentResult
                // null, and the check after ExecuteAsync then stops the method.
                if (Ticket == null || !Ticket.PaymentAmount.HasValue)
                {
                    ShowError("Ticket invalido ou sem valor de pagamento");
                    return;
                }

                // Gerar pagamento via API
                paymentResult = await _clientAreaService.ApiService.GeneratePagarmePaymentAsync(TicketId, provider);

                // The API error text is appended to the message. paymentResult stays non-null but
                // unsuccessful, which the check after ExecuteAsync also catches.
                if (!paymentResult.Success)
                {
                    ShowError($"Erro ao gerar pagamento: {paymentResult.ErrorMessage}");
                    return;
                }

                // Preparar QR Code se for PIX
                if (provider == "pagarme_pix")
                {
                    if (!string.IsNullOrWhiteSpace(paymentResult.QrCode))
                    {
                        try
                        {
                            // QR generation failures are swallowed. The modal still opens, with a
                            // null image and the PIX code text available for copying.
                            qrCodeImage = await QrCodeHelper.GenerateQrCodeSmartAsync(paymentResult.QrCode, 300, 300);
                        }
                        catch (Exception)
                        {
                            // Se falhar a geração do QR code, continuar sem ele
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(paymentResult.QrCodeUrl))
                    {
                        try
                        {
                            qrCodeImage = await QrCodeHelper.GenerateQrCodeSmartAsync(paymentResult.QrCodeUrl, 300, 300);
                        }
                        catch (Exception)
                        {
                            // Se falhar a geração do QR code, continuar sem ele
                        }
                    }
                }
            }, "Gerando pagamento...");

            // Leaves all modal state untouched when either the wrapper or the API reported
            // failure.
            if (!success || paymentResult == null || !paymentResult.Success)
            {
                return;
            }

            // Resetar estado de confirmação para novo pagamento
            _paymentConfirmed = false;
            // Without this reset, a _paymentConfirmed left true by an earlier payment would make
            // StartStatusPolling return immediately.
            _isProcessingPaymentConfirmation = false;

            // Configurar UI imediatamente após resposta da API (antes de updates em batch)
            // Isso mostra o QR Code mais rápido
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Runs inside a synchronous Dispatcher.Invoke, so every property is set and the
                // modal is visible before the timer and poller start.
                CurrentPaymentProvider = provider;
                PaymentOrderId = paymentResult.OrderId;
                PaymentExpiresAt = paymentResult.ExpiresAt;
                IsPaymentReused = paymentResult.Reused;
                IsPaymentExpired = false;

                // Definir dados específicos do provider
                if (provider == "pagarme_pix")
                {
                    PaymentQrCodeImage = qrCodeImage;
                    PaymentPixCode = paymentResult.QrCode;
                }
                
                // Only card payments set the checkout URL. PIX fields are set in the branch above,
                // and ClosePaymentModal clears both kinds.
                if (provider == "pagarme_card")
                {
                    PaymentCheckoutUrl = paymentResult.CheckoutUrl;
                }

                // Mostrar modal - isso permite que PIX mostre QR Code se já estiver disponível
                IsPaymentModalVisible = true;
            });

            // Iniciar timer de expiração (otimizado: apenas se necessário)
            if (paymentResult.ExpiresAt.HasValue)
            {
                // A payment without ExpiresAt gets no countdown, and PaymentTimeRemaining keeps
                // whatever value it last had.
                StartExpirationTimer(paymentResult.ExpiresAt.Value);
            }

            // Iniciar polling otimizado
            StartStatusPolling();
        }

        /// <summary>
        /// Manual check. Status is confirmed only when the call succeeds, reports Paid and carries
        /// PaidAt. The method then stops the timer and poller, shows success, waits 2 seconds so
        /// the message is visible, closes the modal and reloads everything. A Paid result without
        /// PaidAt falls through to the plain message update.
        /// </summary>
        private async Task CheckPaymentStatusAsync()
        {
            try
            {
                if (string.IsNullOrEmpty(PaymentOrderId))
                {
                    return;
                }

                // Queried by TicketId; PaymentOrderId only decides whether a check runs at all.
                var result = await _clientAreaService.ApiService.CheckPaymentStatusAsync(TicketId);

                if (result.Success && result.Paid)
                {
                    if (result.PaidAt.HasValue)
                    {
                        PaymentStatusMessage = "Pagamento Confirmado!";
                        
                        // Parar timers e polling quando pagamento confirmado
                        StopExpirationTimer();
                        StopStatusPolling();
                        
                        // Mostrar mensagem de sucesso
                        ShowSuccess("Pagamento confirmado! Recarregando dados...");
                        
                        // Aguardar um pouco para mostrar a confirmação antes de fechar
                        await Task.Delay(2000);
                        
                        // Fechar modal
                        ClosePaymentModal();
                        
                        // Recarregar dados do ticket completamente com relacionamentos
                        await LoadDataAsync();
                        return;
                    }
                }

                PaymentStatusMessage = result.Message ?? "Aguardando pagamento...";
            }
            catch (Exception)
            {
                // Any exception becomes a modal status line plus an error notice. Nothing
                // propagates to the command.
                PaymentStatusMessage = "?? Erro ao verificar status. Tente novamente em alguns instantes.";
                ShowError("nao foi possivel verificar o status do pagamento. Tente novamente.");
            }
        }

        /// <summary>
        /// Stops and drops the timer and poller before resetting the fields, so neither keeps a
        /// reference into this modal session.
        /// </summary>
        private void ClosePaymentModal()
        {
            // Parar timers e polling ao fechar
            StopExpirationTimer();
            StopStatusPolling();
            
            IsPaymentModalVisible = false;
            CurrentPaymentProvider = null;
            PaymentOrderId = null;
            PaymentQrCodeImage = null;
            PaymentPixCode = null;
            PaymentCheckoutUrl = null;
            PaymentExpiresAt = null;
            PaymentTimeRemaining = TimeSpan.Zero;
            PaymentStatusMessage = "Aguardando pagamento...";
            IsPaymentReused = false;
            // Setting PaymentTimeRemaining to zero above sets IsPaymentExpired to true when the
            // value changed. This line puts it back to false for the next session.
            IsPaymentExpired = false;
        }

        /// <summary>
        /// UseShellExecute true lets the operating system open the URL with its default handler.
        /// With false, Process.Start would treat the URL as an executable path. Failures show the
        /// exception message.
        /// </summary>
        private void OpenCheckout()
        {
            try
            {
                if (string.IsNullOrEmpty(PaymentCheckoutUrl))
                {
                    ShowError("URL de checkout nao disponivel");
                    return;
                }

                Process.Start(new ProcessStartInfo
                {
                    FileName = PaymentCheckoutUrl,
                    UseShellExecute = true
                });

                ShowSuccess("Checkout aberto no navegador!");
            }
            catch (Exception ex)
            {
                ShowError("Erro ao abrir navegador: " + ex.Message);
            }
        }

        private void CopyPixCodeToClipboard(string? pixCode)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(pixCode))
                {
                    ShowError("codigo PIX nao disponivel");
                    return;
                }

                // Clipboard.SetText can throw when another process holds the clipboard. That case
                // is caught and shown to the user.
                Clipboard.SetText(pixCode);
                ShowSuccess("codigo PIX copiado!");
            }
            catch (Exception ex)
            {
                ShowError("Erro ao copiar codigo PIX: " + ex.Message);
            }
        }

        /// <summary>
        /// Inicia o timer otimizado para verificar expiração do pagamento.
        /// </summary>
        private void StartExpirationTimer(DateTime expiresAt)
        {
            try
            {
                // Stops any running timer first, so only one instance writes PaymentTimeRemaining.
                StopExpirationTimer();

                // Each tick's remaining time goes to PaymentTimeRemaining, which also derives
                // IsPaymentExpired. The expiry callback marks the payment expired, sets the
                // message and stops polling, but leaves the modal open.
                _expirationTimer = new PaymentExpirationTimer(
                    expiresAt,
                    (remaining) =>
                    {
                        PaymentTimeRemaining = remaining;
                    },
                    () =>
                    {
                        IsPaymentExpired = true;
                        PaymentStatusMessage = "? Pagamento expirado";
                        StopStatusPolling();
                    }
                );

                // Failures while creating or starting the timer are swallowed. The modal then
                // works without a countdown.
                _expirationTimer.Start();
            }
            catch (Exception)
            {
                // Se falhar o timer, continuar sem ele
            }
        }

        /// <summary>
        /// Para o timer de expiração.
        /// </summary>
        private void StopExpirationTimer()
        {
            // Does nothing when no timer exists, so it can be called repeatedly. Clearing the
            // field lets a later start create a fresh timer.
            if (_expirationTimer != null)
            {
                _expirationTimer.Stop();
                _expirationTimer = null;
            }
        }

        /// <summary>
        /// Inicia o polling otimizado para verificar status do pagamento.
        /// </summary>
        private void StartStatusPolling()
        {
            try
            {
                // Se o pagamento já foi confirmado, não criar novo poller
                if (_paymentConfirmed)
                {
                    return;
                }

                // Parar poller anterior se existir e estiver rodando
                if (_statusPoller != null && _statusPoller.IsRunning)
                {
                    // A poller that is still running is stopped first. One that has already
                    // finished is simply replaced below.
                    StopStatusPolling();
                }

                _statusPoller = new PaymentStatusPoller(10, 60);

                // The returned task is not awaited; only synchronous failures reach the catch
                // below. The first delegate fetches status by TicketId; the second handles each
                // result.
                _statusPoller.StartPollingAsync(
                    async () =>
                    {
                        // Verificar status usando API
                        return await _clientAreaService.ApiService.CheckPaymentStatusAsync(TicketId);
                    },
                    (result) =>
                    {
                        // Verificar se o pagamento foi confirmado (tanto para cartão quanto para PIX)
                        if (result.Success && result.Paid && result.PaidAt.HasValue)
                        {
                            // Repeated paid results from later polls must not start the
                            // confirmation sequence twice.
                            if (_isProcessingPaymentConfirmation || _paymentConfirmed)
                            {
                                return; // Já está processando ou já foi confirmado
                            }
                            
                            // Both flags are set before dispatching. From then on, unpaid results
                            // in the else branch no longer overwrite the message.
                            _isProcessingPaymentConfirmation = true;
                            _paymentConfirmed = true;
                            
                            // Dispatcher.Invoke runs these updates on the UI thread that owns the
                            // bound properties. The rest of the sequence is handed to Task.Run so
                            // this callback returns quickly.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                PaymentStatusMessage = "Pagamento Confirmado!";
                                StopExpirationTimer();
                                StopStatusPolling();
                                
                                // Executar processamento em thread de background para não bloquear a UI
                                _ = Task.Run(async () =>
                                {
                                    try
                                    {
                                        // 1. Mostrar Loading Service
                                        await Application.Current.Dispatcher.InvokeAsync(() =>
                                        {
                                            // The success overlay is shown on the UI thread and
                                            // stays visible for the 5-second delay that follows.
                                            _loadingService.ShowLoading("Pagamento Confirmado!", LoadingOverlayType.Success);
                                        });
                                        
                                        // Manter o loading visível por pelo menos 5 segundos para garantir que o usuário veja
                                        await Task.Delay(5000);
                                        
                                        // 2. Fechar modal de pagamento e esconder loading
                                        await Application.Current.Dispatcher.InvokeAsync(() =>
                                        {
                                            // Hides the overlay and resets the modal together, on
                                            // the UI thread.
                                            _loadingService.HideLoading();
                                            ClosePaymentModal();
                                        });
                                        
                                        // 3. Aguardar até o ticket aparecer em andamento no backend
                                        bool ticketUpdated = false;
                                        // Up to five fetches with a 2-second wait before each, so
                                        // at most about 10 seconds of waiting for InProgress. If
                                        // the third fetch already shows InProgress, the loop
                                        // breaks after about 6 seconds.
                                        int maxRetries = 5;
                                        
                                        for (int i = 0; i < maxRetries; i++)
                                        {
                                            await Task.Delay(2000); // Aguardar entre tentativas
                                            
                                            // Buscar dados do ticket
                                            var ticket = await _clientAreaService.TicketDetails.GetTicketDetailsAsync(TicketId);
                                            
                                            if (ticket != null && ticket.Status == ClientTicketStatus.InProgress)
                                            {
                                                ticketUpdated = true;
                                                break;
                                            }
                                        }
                                        
                                        // The outcome is discarded. The reload below runs whether
                                        // or not InProgress was seen.
                                        _ = ticketUpdated;
                                        
                                        // Recarregar dados do ticket completamente na thread principal
                                        await Application.Current.Dispatcher.InvokeAsync(async () =>
                                        {
                                            // InvokeAsync with an async lambda returns a
                                            // DispatcherOperation wrapping a Task. Awaiting it
                                            // waits until the lambda has returned that Task, not
                                            // until LoadDataAsync finishes.
                                            await LoadDataAsync();
                                        });
                                    }
                                    finally
                                    {
                                        // Clears the processing flag even when a fetch throws.
                                        // _paymentConfirmed stays true, so polling stays off until
                                        // a new payment path resets it.
                                        _isProcessingPaymentConfirmation = false;
                                    }
                                });
                            });
                        }
                        else
                        {
                            // Unpaid results update the message only while no confirmation is
                            // pending or done.
                            if (!_isProcessingPaymentConfirmation && !_paymentConfirmed)
                            {
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    PaymentStatusMessage = result.Message ?? "Aguardando pagamento...";
                                });
                            }
                        }
                    }
                );
            }
            catch (Exception)
            {
                // Se falhar o polling, continuar sem ele
            }
        }

        /// <summary>
        /// Para o polling de status.
        /// </summary>
        private void StopStatusPolling()
        {
            // Same pattern as StopExpirationTimer: safe to call when no poller exists, and the
            // field is cleared.
            if (_statusPoller != null)
            {
                _statusPoller.Stop();
                _statusPoller = null;
            }
        }

        /// <summary>
        /// Abre o pagamento existente do ticket, mostrando os dados salvos no banco de dados.
        /// Não gera novo pagamento, apenas exibe os dados salvos.
        /// </summary>
        private async Task OpenExistingPaymentAsync()
        {
            // Variáveis para armazenar dados de forma thread-safe
            string? provider = null;
            // These locals carry results out of the ExecuteAsync lambda to the UI updates after
            // it.
            System.Windows.Media.Imaging.BitmapImage? qrCodeImage = null;
            bool isExpired = false;
            
            // Processar dados fora da thread de UI
            var success = await ExecuteAsync(async () =>
            {
                if (Ticket == null)
                {
                    ShowError("Ticket invalido");
                    return;
                }

                // Determinar qual pagamento existe
                if (!string.IsNullOrEmpty(Ticket.PaymentQrCode) || !string.IsNullOrEmpty(Ticket.PaymentQrCodeUrl))
                {
                    // PIX takes precedence whenever any QR data is stored, even if a checkout URL
                    // is also present.
                    provider = "pagarme_pix";
                }
                else if (!string.IsNullOrEmpty(Ticket.PaymentCheckoutUrl))
                {
                    provider = "pagarme_card";
                }

                // A ticket with neither QR data nor a checkout URL has nothing to show, so the
                // error is reported and provider stays null.
                if (string.IsNullOrEmpty(provider))
                {
                    ShowError("Dados de pagamento nao encontrados");
                    return;
                }

                // Verificar se está expirado
                isExpired = Ticket.PaymentExpiresAt.HasValue && Ticket.PaymentExpiresAt.Value <= DateTime.UtcNow;

                // Preparar QR Code se for PIX (fora da thread de UI)
                if (provider == "pagarme_pix")
                {
                    // The QR content prefers PaymentQrCode and falls back to PaymentQrCodeUrl.
                    // Generation failures leave the image null.
                    string? qrCodeToUse = string.IsNullOrWhiteSpace(Ticket.PaymentQrCode) ? Ticket.PaymentQrCodeUrl : Ticket.PaymentQrCode;
                    
                    if (!string.IsNullOrWhiteSpace(qrCodeToUse))
                    {
                        try
                        {
                            qrCodeImage = await QrCodeHelper.GenerateQrCodeSmartAsync(qrCodeToUse, 300, 300);
                        }
                        catch (Exception)
                        {
                            // Se falhar a geração do QR code, continuar sem ele
                        }
                    }
                }
            }, "Abrindo detalhes do pagamento...");

            // Exits without touching modal state when the wrapper failed or no provider was found.
            if (!success || string.IsNullOrEmpty(provider))
            {
                return;
            }

            // Verificar se pagamento já foi confirmado e NÃO processar polling para pagamentos confirmados
            if (Ticket.PaymentPaidAt.HasValue)
            {
                // Pagamento já confirmado, não precisa abrir modal ou fazer polling
                return;
            }
            
            // Resetar estado de confirmação para pagamento existente
            _paymentConfirmed = false;
            // Reset for the same reason as in GeneratePagarmePaymentAsync: a stale confirmation
            // would block the poller started below.
            _isProcessingPaymentConfirmation = false;

            // Atualizar UI na thread de UI
            CurrentPaymentProvider = provider;
            PaymentOrderId = Ticket.PaymentOrderId;
            PaymentExpiresAt = Ticket.PaymentExpiresAt;
            // Always true on this path, since the data comes from the stored ticket rather than a
            // new charge.
            IsPaymentReused = true; // Marcar como reutilizado/existente
            // isExpired compares the stored expiry with DateTime.UtcNow. An expiry of 10:00 UTC
            // checked at 10:05 UTC gives true, and the modal then opens already in the expired
            // state.
            IsPaymentExpired = isExpired;

            // Definir dados específicos do provider na thread de UI
            if (provider == "pagarme_pix")
            {
                // The bitmap and code are assigned inside Dispatcher.Invoke. The other properties
                // here are set directly, on the thread the method continues on.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    PaymentQrCodeImage = qrCodeImage;
                    PaymentPixCode = Ticket.PaymentQrCode;
                });
            }
            
            if (provider == "pagarme_card")
            {
                PaymentCheckoutUrl = Ticket.PaymentCheckoutUrl;
            }

            // Iniciar timer de expiração (otimizado: apenas se necessário)
            if (Ticket.PaymentExpiresAt.HasValue && !IsPaymentExpired)
            {
                // The countdown starts only for unexpired payments. Polling below starts
                // regardless, so an expired payment can still be reported as paid.
                StartExpirationTimer(Ticket.PaymentExpiresAt.Value);
            }

            // Iniciar polling otimizado
            StartStatusPolling();

            // Mostrar modal na thread de UI
            IsPaymentModalVisible = true;
        }

        #endregion

        #region INavigationAware

        /// <summary>
        /// Reads TicketId from the navigation parameters and starts loading without awaiting. When
        /// the key is missing, only an error is shown and the previous TicketId stays.
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters.ContainsKey("TicketId"))
            {
                TicketId = navigationContext.Parameters.GetValue<int>("TicketId");
                LoadDataAsync();
            }
            else
            {
                ShowError("ID do ticket nao foi fornecido.");
            }
        }

        /// <summary>
        /// Returning true tells Prism to reuse this instance for every navigation to the view.
        /// OnNavigatedTo then replaces TicketId and reloads.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        #endregion
    }
}
