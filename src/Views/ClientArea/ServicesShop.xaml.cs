using System.Windows.Controls;

namespace LandaDex.Views.ClientArea
{
    /// <summary>
    /// Page for client services shop
    /// </summary>
    public partial class ServicesShop : Page
    {
        public ServicesShop()
        {
            // Builds the content declared in the page's XAML; named elements exist only after this
            // call.
            InitializeComponent();
        }
    }
}
