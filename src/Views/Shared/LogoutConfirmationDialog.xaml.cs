/*
 * Shows a logout confirmation whose two commands close the hosting MaterialDesign DialogHost,
 * returning true on confirm and false on cancel as the dialog result for the caller.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MaterialDesignThemes.Wpf;

namespace LandaDex.Views.Shared
{
    /// <summary>
    /// ViewModel para o diálogo de confirmação de logout
    /// </summary>
    public class LogoutConfirmationViewModel
    {
        public ICommand CancelCommand { get; }

        public ICommand ConfirmCommand { get; }

        public LogoutConfirmationViewModel()
        {
            CancelCommand = new RelayCommand(OnCancel);
            ConfirmCommand = new RelayCommand(OnConfirm);
        }

        private void OnCancel()
        {
            // A null target makes the routed command start at the keyboard-focused element, which
            // has to be inside the open dialog for the close to reach it.
            DialogHost.CloseDialogCommand.Execute(false, null);
        }

        private void OnConfirm()
        {
            DialogHost.CloseDialogCommand.Execute(true, null);
        }
    }

    public partial class LogoutConfirmationDialog : UserControl
    {
        public LogoutConfirmationDialog()
        {
            InitializeComponent();
            DataContext = new LogoutConfirmationViewModel();
        }
    }
}
