/// <summary>
/// Helpers shared by the scripts of the scene
/// </summary>
public static class GlobalFunctions
{
    /// <summary>
    /// Picks the text of the current language: French when I2 Localization is set to French,
    /// English otherwise
    /// </summary>
    /// <param name="french">The French text</param>
    /// <param name="english">The English text</param>
    public static string Localize(string french, string english)
    {
        return I2.Loc.LocalizationManager.CurrentLanguage == "French" ? french : english;
    }
}
