// Stand-in for Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog (not served): hands on to WPF's
// OpenFolderDialog for folders and OpenFileDialog for files.
using Microsoft.Win32;

namespace Microsoft.WindowsAPICodePack.Dialogs;

public enum CommonFileDialogResult
{
    None,
    Ok,
    Cancel
}

public class CommonOpenFileDialog
{
    public string? Title { get; set; }

    public bool IsFolderPicker { get; set; }

    public bool Multiselect { get; set; }

    public string FileName { get; private set; } = string.Empty;

    public CommonFileDialogResult ShowDialog()
    {
        CommonItemDialog dialog = IsFolderPicker
            ? new OpenFolderDialog { Title = Title, Multiselect = Multiselect }
            : new OpenFileDialog { Title = Title, Multiselect = Multiselect };
        if (dialog.ShowDialog() != true)
            return CommonFileDialogResult.Cancel;

        FileName = dialog is OpenFolderDialog folder ? folder.FolderName : ((OpenFileDialog)dialog).FileName;
        return CommonFileDialogResult.Ok;
    }
}
