using System.Collections.Generic;

namespace LandaDex.CoreServices.State
{
    /// <summary>
    /// Informações da licença: cota e recursos liberados
    /// </summary>
    public class LicenseInfo
    {
        public int MaxQuota { get; set; }
        public int CurrentQuota { get; set; }
        public List<string> EnabledFeatures { get; set; } = new List<string>();

        public bool IsFeatureEnabled(string featureName)
        {
            return EnabledFeatures.Contains(featureName);
        }
    }
}
