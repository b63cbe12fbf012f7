/*
 * Pinout view bound to the injected PowershiftPinagemViewModel. Clicking its picture opens the
 * image in a viewer window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LandaDex.ViewModels.Ford;
using LandaDex.Views;

namespace LandaDex.Marcas.FORD.TCM
{
    public partial class powershift_pinagem : Page
    {
        public powershift_pinagem(PowershiftPinagemViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        /// <summary>
        /// Show is non-modal, so each click opens another viewer owned by the hosting window.
        /// </summary>
        private void powershift_foto_pinout_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            new ImageViewerWindow(((PowershiftPinagemViewModel)DataContext).PinoutImagem, "Pinagem Powershift") { Owner = Window.GetWindow(this) }.Show();
        }
    }
}
