using System.Windows.Controls;

namespace LandaDex.Views.ClientArea
{
    /// <summary>
    /// Plan page for client area
    /// </summary>
    public partial class PlanPage : Page
    {
        public PlanPage()
        {
            // Builds the content declared in the page's XAML; named elements exist only after this
            // call.
            InitializeComponent();
        }
    }
}
