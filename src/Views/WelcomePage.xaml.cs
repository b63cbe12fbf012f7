using System.Windows.Controls;
using System.Windows;

namespace LandaDex.Views
{
    public partial class WelcomePage : Page
    {
        /// <summary>
        /// Texto da versão para exibição na interface
        /// </summary>
        public string VersionText => "Versao " + AppVersion.Current + " - Sistema Talbevio";

        public WelcomePage()
        {
            InitializeComponent();
            DataContext = this;

            Loaded += (sender, e) =>
            {
                
            };

            SizeChanged += (sender, e) =>
            {
                
            };
        }
    }
}
