/*
 * Dialog content for a MaterialDesign DialogHost that lists the given missing field names and
 * closes the host with false or true. It also stores the choice in GoToProfile, so the caller can
 * read it after the dialog closes.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using MaterialDesignThemes.Wpf;

namespace LandaDex.Views.ClientArea.Dialogs
{
    public partial class ProfileIncompleteDialog : UserControl
    {
        public bool GoToProfile { get; private set; }

        public ProfileIncompleteDialog(List<string> missingFields)
        {
            InitializeComponent();
            MissingFieldsList.ItemsSource = missingFields;

            CancelButton.Click += (s, e) =>
            {
                GoToProfile = false;
                DialogHost.CloseDialogCommand.Execute(false, null);
            };

            GoToProfileButton.Click += (s, e) =>
            {
                GoToProfile = true;
                DialogHost.CloseDialogCommand.Execute(true, null);
            };
        }
    }
}
