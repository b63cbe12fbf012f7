using System.Windows.Controls;

namespace LandaDex.Views.ClientArea
{
    /// <summary>
    /// Forms page for client
    /// </summary>
    public partial class FormsPage : Page
    {
        public FormsPage()
        {
            // Builds the content declared in the page's XAML; named elements exist only after this
            // call.
            InitializeComponent();
        }
    }
}
