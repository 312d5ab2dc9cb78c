using UnityEngine;

namespace I2.Loc
{
	/// <summary>
	/// Sets the language when a new option is chosen in the dropdown.
	/// When changes the language, it notifies all I2Localization components in the game
	/// so all terms are updated to the new language
	/// </summary>

	[AddComponentMenu("I2/Localization/SetLanguage Dropdown")]
	public class SetLanguageDropdown : MonoBehaviour
	{
		void OnEnable ()
		{
            var dropdown = GetComponent<UnityEngine.UI.Dropdown>();
            if (dropdown == null)
                return;
            // Read before sources are loaded and the options rebuilt, so the selection below shows
            // the language active on enable.
            var currentLanguage = LocalizationManager.CurrentLanguage;
            if (LocalizationManager.Sources.Count == 0)
				LocalizationManager.UpdateSources();

            var languages = LocalizationManager.GetAllLanguages(true);

            dropdown.ClearOptions();
            dropdown.AddOptions(languages);
            // IndexOf returns -1 when the current language is not in the list.
            dropdown.value = languages.IndexOf(currentLanguage);

            // The listener is attached after the value is set, so restoring the selection does not
            // reassign the language; removing it first keeps repeated enables from stacking
            // handlers.
            dropdown.onValueChanged.RemoveListener(OnValueChanged);
            dropdown.onValueChanged.AddListener(OnValueChanged);
		}


        void OnValueChanged(int index)
        {
            var dropdown = GetComponent<UnityEngine.UI.Dropdown>();
            // A negative index is reset to the first option before it indexes options.
            if (index < 0)
            {
                index = 0;
                dropdown.value = index;
            }
            // Option text is the language name itself, as filled from GetAllLanguages.
            LocalizationManager.CurrentLanguage = dropdown.options[index].text;
        }
	}
}
