namespace LandaDex.Models.ClientArea
{
    /// <summary>
    /// Artigo de ajuda
    /// </summary>
    public class ClientHelpArticle
    {
    }
}
