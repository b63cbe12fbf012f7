namespace LandaDex.ViewModels.ClientArea
{
    /// <summary>
    /// Arquivo local anexado na criação de ticket
    /// </summary>
    public class FileAttachment
    {
        public string FileName { get; set; } = null!;
        public string FilePath { get; set; } = null!;
        public long FileSize { get; set; }
    }
}
