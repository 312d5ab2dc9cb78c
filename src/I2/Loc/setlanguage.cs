using UnityEngine;

namespace I2.Loc
{
	/// <summary>
	/// Sets the language when this object is clicked.
	/// When changes the language, it notifies all I2Localization components in the game
	/// so all terms are updated to the new language
	/// </summary>

	[AddComponentMenu("I2/Localization/SetLanguage Button")]
	public class SetLanguage : MonoBehaviour
	{
		public string _Language;

		void OnClick ()
		{
			ApplyLanguage ();
        }

        public void ApplyLanguage()
		{
			// Assignment happens only when HasLanguage accepts the name; otherwise the current
			// language stays, so an unknown _Language does nothing.
			if (LocalizationManager.HasLanguage (_Language, true, true, true))
				LocalizationManager.CurrentLanguage = _Language;
		}
	}
}
