namespace LandaDex.CoreServices.State
{
    /// <summary>
    /// Preferências do usuário (persistidas pelo StateManager)
    /// </summary>
    public class UserPreferences
    {
    }
}
