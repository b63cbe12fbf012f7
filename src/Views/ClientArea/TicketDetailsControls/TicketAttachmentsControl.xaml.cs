/*
 * Lets the user pick one file to attach to a ticket. The browse button opens a file dialog, shows
 * the chosen path in a text box, and passes the path to the ticket detail view model when that is
 * the data context.
 */
using System.Windows.Controls;
using LandaDex.ViewModels.ClientArea;

namespace LandaDex.Views.ClientArea.TicketDetailsControls
{
    public partial class TicketAttachmentsControl : UserControl
    {
        public TicketAttachmentsControl()
        {
            InitializeComponent();
        }

        private void BrowseFile_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Title = "Selecionar arquivo para anexar",
                Filter = "Todos os arquivos (*.*)|*.*|Documentos PDF|*.pdf|Documentos Word|*.doc;*.docx|Imagens|*.jpg;*.jpeg;*.png;*.gif|Arquivos compactados|*.zip;*.rar",
                Multiselect = false,
                CheckFileExists = true,
                CheckPathExists = true
            };

            // ShowDialog returns a nullable bool, so comparing it with true treats both a
            // cancelled dialog and a null result as no selection.
            if (openFileDialog.ShowDialog() == true)
            {
                if (!string.IsNullOrEmpty(openFileDialog.FileName))
                {
                    FilePathTextBox.Text = openFileDialog.FileName;
                    
                    // Notificar o ViewModel sobre o arquivo selecionado
                    if (DataContext is TicketDetailViewModel viewModel)
                    {
                        viewModel.SetSelectedFile(openFileDialog.FileName);
                    }
                }
            }
        }
    }
}
