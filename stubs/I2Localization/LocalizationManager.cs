// Stand-in for I2 Localization's LocalizationManager: the current language and the language source
// of the program, which holds its two languages, English and French.
using System.Collections.Generic;
using System.Linq;

namespace I2.Loc
{
    public class LanguageSourceData
    {
        public List<string> Languages = new List<string>();
    }

    public static class LocalizationManager
    {
        public static List<LanguageSourceData> Sources = new List<LanguageSourceData>();

        public static string CurrentLanguage = "English";

        /// <summary>Loads the program's language source.</summary>
        public static void UpdateSources()
        {
            Sources.Clear();
            Sources.Add(new LanguageSourceData { Languages = { "English", "French" } });
        }

        public static List<string> GetAllLanguages(bool skipDisabled = true)
        {
            return Sources.SelectMany(s => s.Languages).Distinct().ToList();
        }

        public static bool HasLanguage(string language, bool allowDiscartingRegion = true, bool initialize = true, bool skipDisabled = true)
        {
            if (initialize && Sources.Count == 0) UpdateSources();
            return GetAllLanguages(skipDisabled).Contains(language);
        }
    }
}
