using System.Globalization;
using time.track.logic.Resources.Localization;

namespace time.track.logic
{
    public static class Shared
    {
        // language is "PT", "EN", "FR" or "ES"; Portuguese is the neutral language of Resx.
        public static string Rm_GetString(string name, string language)
        {
            return Resx.ResourceManager.GetString(name, new CultureInfo(language.ToLowerInvariant()));
        }
    }
}
