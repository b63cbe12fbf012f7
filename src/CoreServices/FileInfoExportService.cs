using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;

namespace LandaDex.CoreServices
{
    /// <summary>
    /// Serviço para exportar informações de arquivos para .txt
    /// </summary>
    public static class FileInfoExportService
    {
        /// <summary>
        /// Exporta informações do arquivo para .txt usando SaveFileDialog
        /// </summary>
        /// <param name="moduleName">Nome do módulo (ex.: "MSD85", "Fem-Bdc")</param>
        /// <param name="info">Dicionário com informações do arquivo (ex.: "VIN", "Model"...)</param>
        /// <param name="fileName">Nome padrão do arquivo (opcional)</param>
        /// <param name="initialDirectory">Diretório inicial (opcional)</param>
        /// <returns>true se foi exportado com sucesso, false caso contrário</returns>
        public static bool ExportToTxt(string moduleName, 
            Dictionary<string, string> info, 
            string fileName = "", 
            string initialDirectory = "")
        {
            // Every failure is reported as an error notification and returned as false, so this
            // method never throws. That includes a null moduleName, dialog errors and write
            // errors.
            try
            {
                // A null or empty dictionary is rejected before any dialog opens.
                if (info == null || info.Count == 0)
                {
                    NotificationService.ShowWarning("Nenhuma informacao disponivel para exportar.", 4);
                    return false;
                }

                // Nome padrão se não for fornecido
                if (string.IsNullOrEmpty(fileName))
                {
                    // The timestamp uses local time down to the second, so two exports in the same
                    // second suggest the same name.
                    fileName = $"Info_{DateTime.Now:yyyyMMdd_HHmmss}";
                }

                // Sanitiza o nome do arquivo (remove caracteres inválidos)
                foreach (char c in Path.GetInvalidFileNameChars())
                {
                    // This runs for supplied names too, so "A/B" is suggested as "A_B".
                    fileName = fileName.Replace(c, '_');
                }

                // Monta o conteúdo do arquivo
                var sb = new StringBuilder();
                sb.AppendLine($"=== INFORMACOES DO ARQUIVO {moduleName.ToUpper()} ===");
                sb.AppendLine();
                sb.AppendLine($"Modulo: {moduleName}");
                sb.AppendLine($"Data de Exportacao: {DateTime.Now:dd/MM/yyyy HH:mm:ss}");
                sb.AppendLine();
                sb.AppendLine("--- DADOS DO ARQUIVO ---");
                sb.AppendLine();

                foreach (var item in info)
                {
                    // Empty values and the "—" placeholder are skipped. A dictionary holding only
                    // placeholders still produces a file with just the header and footer.
                    if (!string.IsNullOrEmpty(item.Value) && item.Value != "—")
                    {
                        // Line breaks are flattened so each entry stays on one line. "\r\n"
                        // becomes a single space because "\n" is replaced before "\r" is removed.
                        string value = item.Value.Replace("\n", " ").Replace("\r", "");
                        sb.AppendLine($"{item.Key}: {value}");
                    }
                }

                sb.AppendLine();
                sb.AppendLine("--- FIM DO ARQUIVO ---");

                // Configura SaveFileDialog
                if (string.IsNullOrEmpty(initialDirectory))
                {
                    initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                }

                var saveFileDialog = new Microsoft.Win32.SaveFileDialog
                {
                    Filter = "Arquivos de texto (*.txt)|*.txt|Todos os arquivos (*.*)|*.*",
                    Title = $"Exportar Informacoes - {moduleName}",
                    FileName = fileName + ".txt",
                    InitialDirectory = initialDirectory
                };

                // Mostra o diálogo e salva
                if (saveFileDialog.ShowDialog() == true)
                {
                    // WriteAllText replaces any existing file. Encoding.UTF8 writes a byte order
                    // mark.
                    File.WriteAllText(saveFileDialog.FileName, sb.ToString(), Encoding.UTF8);
                    
                    NotificationService.ShowSuccess(
                        $"Informacoes exportadas com sucesso!\n{Path.GetFileName(saveFileDialog.FileName)}", 
                        4
                    );
                    return true;
                }

                // A cancelled dialog returns false and shows no notification.
                return false;
            }
            catch (Exception ex)
            {
                NotificationService.ShowError($"Erro ao exportar informacoes: {ex.Message}", 6);
                return false;
            }
        }

        /// <summary>
        /// Exporta informações usando VIN como nome padrão do arquivo
        /// </summary>
        public static bool ExportToTxtWithVin(string moduleName, 
            Dictionary<string, string> info, 
            string vin,
            string initialDirectory = "")
        {
            // The VIN becomes the suggested file name. Invalid file name characters in it are
            // still replaced by ExportToTxt.
            if (string.IsNullOrEmpty(vin) || vin == "—")
            {
                NotificationService.ShowWarning("VIN nao disponivel. Use ExportToTxt() com nome personalizado.", 4);
                return false;
            }

            return ExportToTxt(moduleName, info, vin, initialDirectory);
        }
    }
}
