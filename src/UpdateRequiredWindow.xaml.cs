using System.Windows;

namespace LandaDex
{
    public partial class UpdateRequiredWindow : Window
    {
        public UpdateRequiredWindow()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
            Application.Current.Shutdown();
        }
    }
}
