/*
 * Implements the dialog service with Windows shell and WPF dialogs. The folder and file pickers
 * return the chosen path or null, the message methods forward to NotificationService, and
 * confirmation goes through the LoadingService overlay. Picker and option-dialog failures are
 * caught and reported through ShowError, so callers get null or false instead of an exception. A
 * null or false result can therefore mean either a cancel or an error the user has already been
 * shown.
 */
using System;
using System.Windows;
using LandaDex.ServicesInterfaces;
using LandaDex.Marcas.VAG.TCM;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;
using System.Threading.Tasks;

namespace LandaDex.CoreServices.Dialog
{
    public class DialogService : IDialogService
    {
        public string? SelectFolder(string title)
        {
            try
            {
                var dialog = new CommonOpenFileDialog
                {
                    Title = title,
                    IsFolderPicker = true,
                    Multiselect = false
                };

                // Only an Ok result yields a path; FileName holds the selected folder because
                // IsFolderPicker is set.
                return dialog.ShowDialog() == CommonFileDialogResult.Ok 
                    ? dialog.FileName 
                    : null;
            }
            catch (Exception ex)
            {
                ShowError($"Erro ao abrir seletor de pasta: {ex.Message}");
                return null;
            }
        }

        public string? SelectFile(string title, string filter)
        {
            try
            {
                var dialog = new OpenFileDialog
                {
                    Title = title,
                    Filter = filter,
                    Multiselect = false
                };

                // ShowDialog returns bool?, and comparing with true treats both false and null as
                // a cancel.
                return dialog.ShowDialog() == true 
                    ? dialog.FileName 
                    : null;
            }
            catch (Exception ex)
            {
                ShowError($"Erro ao abrir seletor de arquivo: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// None of the three message methods uses its title argument; each passes only the message
        /// and its own fixed number to NotificationService.
        /// </summary>
        public void ShowInfo(string message, string title = "Informacao")
        {
            NotificationService.ShowInfo(message, 4);
        }

        public void ShowError(string message, string title = "Erro")
        {
            NotificationService.ShowError(message, 6);
        }

        public void ShowSuccess(string message, string title = "Sucesso")
        {
            NotificationService.ShowSuccess(message, 5);
        }

        public async Task<bool> ConfirmAsync(string message, string title = "Confirmacao")
        {
            // The title is not passed on here either; the overlay gets "Sim" and "Nao" as its two
            // button labels.
            return await LoadingService.Instance.ShowConfirmationAsync(
                message, 
                "Sim", 
                "Nao", 
                LoadingOverlayType.Info);
        }

        public bool ShowClonadores(out bool is40KBSelected, out bool is1504KBSelected)
        {
            try
            {
                var dialog = new LandaDex.Marcas.VAG.TCM.Clonadores();
                var result = dialog.ShowDialog();

                // C# requires both out flags to be assigned on every path. They are copied from
                // the dialog only when it returns true; a cancel or an exception leaves both
                // false.
                if (result == true)
                {
                    is40KBSelected = dialog.Is40KBSelected;
                    is1504KBSelected = dialog.Is1504KBSelected;
                    return true;
                }
                else
                {
                    is40KBSelected = false;
                    is1504KBSelected = false;
                    return false;
                }
            }
            catch (Exception ex)
            {
                ShowError($"Erro ao abrir dialogo de opcoes: {ex.Message}");
                is40KBSelected = false;
                is1504KBSelected = false;
                return false;
            }
        }
    }
}
