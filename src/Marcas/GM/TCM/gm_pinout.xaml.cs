/*
 * Shows a GM TCM pinout image with a title and subtitle chosen from a module code, and opens that
 * image in a separate viewer window when clicked. The parameterless constructor uses the code
 * "6T_S10"; the other constructor takes the code, which the TCM form passes from its current
 * ModeloModulo.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using LandaDex.Models;
using LandaDex.Views;
using WpfPage = System.Windows.Controls.Page;

namespace LandaDex.Marcas.GM.TCM
{
    public partial class gm_pinout : WpfPage
    {
        public gm_pinout()
        {
            InitializeComponent();
            ConfigurarPinout("6T_S10");
        }

        public gm_pinout(string modeloModulo)
        {
            InitializeComponent();
            ConfigurarPinout(modeloModulo);
        }

        /// <summary>
        /// Configura a imagem de pinagem de acordo com o modelo do módulo.
        /// </summary>
        private void ConfigurarPinout(string modeloModulo)
        {
            // These defaults apply when the code is null or empty: the 6T image with a generic
            // title and subtitle.
            string pinoutUri = "pack://application:,,,/xaml_img/6t_pinout.png";
            string pinoutNome = "Pinagem GM TCM";
            string pinoutDescricao = "Diagrama de conexoes do modulo GM";

            if (!string.IsNullOrEmpty(modeloModulo))
            {
                // The comparison is case-insensitive. "6T_S10" and "6L_50" select the 6L50
                // diagram. Any other non-empty code, such as "6T_G2", selects the 6T diagram with
                // 6T texts.
                if (modeloModulo.Equals("6T_S10", StringComparison.OrdinalIgnoreCase) ||
                    modeloModulo.Equals("6L_50", StringComparison.OrdinalIgnoreCase))
                {
                    pinoutUri = "pack://application:,,,/xaml_img/6l50_pinout.png";
                    pinoutNome = "Pinagem 6L50";
                    pinoutDescricao = "Diagrama de conexoes do modulo GM 6L50";
                }
                else
                {
                    pinoutUri = "pack://application:,,,/xaml_img/6t_pinout.png";
                    pinoutNome = "Pinagem 6T";
                    pinoutDescricao = "Diagrama de conexoes do modulo GM 6T";
                }
            }

            // Each named element is checked and set on its own, so a missing one does not stop the
            // others from updating.
            if (PinoutImage != null)
            {
                PinoutImage.Source = new BitmapImage(new Uri(pinoutUri));
            }

            if (PinoutTitleText != null)
            {
                PinoutTitleText.Text = pinoutNome;
            }

            if (PinoutSubtitleText != null)
            {
                PinoutSubtitleText.Text = pinoutDescricao;
            }
        }

        private void PinoutImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Casts the current Source to BitmapImage and passes its URI and the title to a
            // non-modal viewer owned by this page's window. The car list's CloseAllOtherWindows
            // closes such viewers.
            new ImageViewerWindow(((BitmapImage)PinoutImage.Source).UriSource.ToString(), PinoutTitleText.Text) { Owner = Window.GetWindow(this) }.Show();
        }
    }
}
