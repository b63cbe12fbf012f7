namespace LandaDex.CoreServices.State
{
    /// <summary>
    /// Estado geral da aplicação (persistido pelo StateManager)
    /// </summary>
    public class AppState
    {
    }
}
