using System.Windows.Controls;
using LandaDex.ViewModels.Auth;

namespace LandaDex.Views.Auth
{
    /// <summary>
    /// Tela de login
    /// </summary>
    public partial class LoginView : Page
    {
        public LoginView(LoginViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;

            // A senha não é vinculável: o PasswordBox a entrega ao ViewModel
            PasswordBox.PasswordChanged += (sender, e) => viewModel.Password = PasswordBox.Password;
            Loaded += async (sender, e) => await viewModel.InitializeAsync();
        }
    }
}
