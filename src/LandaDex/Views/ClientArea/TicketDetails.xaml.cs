using System.Windows.Controls;

namespace LandaDex.Views.ClientArea
{
    /// <summary>
    /// Page for viewing and interacting with a specific ticket (its view model loads it on navigation)
    /// </summary>
    public partial class TicketDetails : Page
    {
        public TicketDetails()
        {
            InitializeComponent();
        }
    }
}
