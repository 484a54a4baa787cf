/*
 * Sets the selected language, then uses the main camera's MenuLevelManager to load "headphone"
 * when the previous and current levels match. Otherwise it loads the previous level with true as
 * the second argument.
 */
using UnityEngine;

public class ClickableLanguageSelect : ClickableObject {
	[SerializeField]
	private GameLanguage language;

	public override bool Select() {
		
		base.Select();
		Game.SetSelectedLanguage(language);
		MenuLevelManager mlm = Camera.main.GetComponent<MenuLevelManager>();
		if(mlm) {
			if(mlm.GetPrevLevel() == mlm.GetCurLevel()) {
				mlm.LoadNewLevel("headphone");
			} else {
				mlm.LoadNewLevel(mlm.GetPrevLevel(), true);
			}
		}

		return true;
	}

}
