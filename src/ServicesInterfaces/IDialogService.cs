/*
 * Dialog contract: folder and file pickers return a nullable path, and messages carry default
 * titles in Portuguese. ShowClonadores returns a bool and reports two size choices through out
 * flags.
 */
using System.Threading.Tasks;

namespace LandaDex.ServicesInterfaces
{
    public interface IDialogService
    {
        string? SelectFolder(string title);
        string? SelectFile(string title, string filter);
        void ShowInfo(string message, string title = "Informação");
        void ShowError(string message, string title = "Erro");
        void ShowSuccess(string message, string title = "Sucesso");
        Task<bool> ConfirmAsync(string message, string title = "Confirmação");
        bool ShowClonadores(out bool is40KBSelected, out bool is1504KBSelected);
    }
}
