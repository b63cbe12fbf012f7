using System.Windows.Controls;

namespace LandaDex.Views.ClientArea
{
    /// <summary>
    /// Page for client downloads
    /// </summary>
    public partial class DownloadsPage : Page
    {
        public DownloadsPage()
        {
            // Builds the content declared in the page's XAML; named elements exist only after this
            // call.
            InitializeComponent();
        }
    }
}
