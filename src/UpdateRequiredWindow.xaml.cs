using System.Windows;

namespace LandaDex
{
    public partial class UpdateRequiredWindow : Window
    {
        public UpdateRequiredWindow()
        {
            InitializeComponent();
            // Fechar de qualquer forma (OK, X da barra de título, Alt+F4) encerra o programa
            Closed += (s, e) => Application.Current.Shutdown();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
            Application.Current.Shutdown();
        }
    }
}
