/*
 * Shows and hides a separate payment window in step with the view model's IsPaymentModalVisible
 * flag. The control subscribes to PropertyChanged on whichever TicketDetailViewModel is its
 * DataContext. When the flag turns true it opens one PaymentModalWindow owned by the containing
 * window, and it closes that window when the flag turns false or the control unloads. Closing the
 * window directly runs the view model's close command, so the flag and the window stay in
 * agreement.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LandaDex.ViewModels.ClientArea;
using WpfClipboard = System.Windows.Clipboard;

namespace LandaDex.Views.ClientArea.TicketDetailsControls
{
    public partial class TicketPaymentControl : UserControl
    {
        /// <summary>
        /// The single open payment window; null while none is open.
        /// </summary>
        private PaymentModalWindow? _paymentModalWindow;

        public TicketPaymentControl()
        {
            InitializeComponent();
            DataContextChanged += (s, e) =>
            {
                if (e.OldValue is TicketDetailViewModel oldVm)
                    oldVm.PropertyChanged -= ViewModel_PropertyChanged;

                if (e.NewValue is TicketDetailViewModel newVm)
                    newVm.PropertyChanged += ViewModel_PropertyChanged;
            };

            Loaded += (s, e) =>
            {
                // Modal is now displayed in separate window, not within this control
                if (DataContext is TicketDetailViewModel vm)
                {
                    // Removing before adding keeps the handler attached only once, even when
                    // DataContextChanged already subscribed it.
                    vm.PropertyChanged -= ViewModel_PropertyChanged;
                    vm.PropertyChanged += ViewModel_PropertyChanged;
                }
            };

            Unloaded += (s, e) =>
            {
                ClosePaymentWindow();
                if (DataContext is TicketDetailViewModel vm)
                    vm.PropertyChanged -= ViewModel_PropertyChanged;
            };
        }

        private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TicketDetailViewModel.IsPaymentModalVisible))
            {
                if (sender is TicketDetailViewModel vm)
                {
                    if (vm.IsPaymentModalVisible)
                        OpenPaymentWindow(vm);
                    else
                        ClosePaymentWindow();
                }
            }
        }

        private void OpenPaymentWindow(TicketDetailViewModel viewModel)
        {
            // A repeated open request restores and re-activates the existing window instead of
            // creating a second one.
            if (_paymentModalWindow != null)
            {
                if (_paymentModalWindow.WindowState == WindowState.Minimized)
                    _paymentModalWindow.WindowState = WindowState.Normal;
                _paymentModalWindow.Activate();
                return;
            }

            _paymentModalWindow = new PaymentModalWindow
            {
                DataContext = viewModel,
                Owner = Window.GetWindow(this)
            };

            _paymentModalWindow.Closed += (s, e) =>
            {
                _paymentModalWindow = null;
                // When the user closes the window directly, the flag is still true, so the close
                // command is run to clear it. When the close came from the flag turning false,
                // this check skips the command.
                if (viewModel.IsPaymentModalVisible)
                    viewModel.ClosePaymentModalCommand?.Execute(null);
            };

            _paymentModalWindow.Show();
            _paymentModalWindow.Activate();
            _paymentModalWindow.Focus();
        }

        private void ClosePaymentWindow()
        {
            if (_paymentModalWindow != null)
            {
                _paymentModalWindow.Close();
                _paymentModalWindow = null;
            }
        }

        private void ModalOverlay_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only clicks that land on the overlay itself, not on elements inside it, close the
            // modal.
            if (DataContext is TicketDetailViewModel vm && e.OriginalSource == sender)
                vm.ClosePaymentModalCommand?.Execute(null);
        }

        private void ModalBorder_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the modal through the same command as an overlay click.
            if (e.Key == Key.Escape && DataContext is TicketDetailViewModel vm)
                vm.ClosePaymentModalCommand?.Execute(null);
        }
    }
}
