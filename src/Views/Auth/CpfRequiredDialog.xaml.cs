/*
 * A modal window that collects an 11-digit CPF. Keystroke and paste filters keep non-digits out of
 * the box, and the text-changed handler updates the digit counter, the error label and whether
 * Save is enabled. The save click checks the value again, stores it in CpfResult and closes the
 * window with DialogResult true.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

namespace LandaDex.Views.Auth
{
    public partial class CpfRequiredDialog : Window
    {
        public string CpfResult { get; private set; } = string.Empty;

        public CpfRequiredDialog()
        {
            InitializeComponent();
            CpfTextBox.Focus();
        }

        private void CpfTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Each typed chunk must be all digits; marking the event handled drops it, so letters,
            // spaces and punctuation never reach the box.
            e.Handled = !Regex.IsMatch(e.Text, @"^\d+$");
        }

        private void CpfTextBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                var text = (string)e.DataObject.GetData(typeof(string));
                if (!Regex.IsMatch(text, @"^\d+$"))
                    e.CancelCommand();
            }
            else
            {
                // Pastes that carry no text format are cancelled outright.
                e.CancelCommand();
            }
        }

        private void CpfTextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            var count = CpfTextBox.Text.Length;
            DigitCountLabel.Text = $"{count} / 11 digitos";
            SaveButton.IsEnabled = count == 11;

            // Empty text shows no error; only a partial entry of 1 to 10 digits does. A 12-digit
            // entry would hide the error but leave Save disabled, since only a count of exactly 11
            // enables it.
            if (count > 0 && count < 11)
            {
                ErrorLabel.Text = "O CPF deve ter exatamente 11 digitos.";
                ErrorLabel.Visibility = Visibility.Visible;
            }
            else
            {
                ErrorLabel.Visibility = Visibility.Collapsed;
            }
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            var cpf = CpfTextBox.Text.Trim();
            // Re-checks the trimmed text apart from the input filters; on failure CpfResult stays
            // empty and the dialog stays open.
            if (cpf.Length != 11 || !Regex.IsMatch(cpf, @"^\d{11}$"))
            {
                ErrorLabel.Text = "CPF invalido. Informe exatamente 11 digitos numericos.";
                ErrorLabel.Visibility = Visibility.Visible;
                return;
            }

            CpfResult = cpf;
            // A caller using ShowDialog gets true and can then read CpfResult.
            DialogResult = true;
            Close();
        }
    }
}
