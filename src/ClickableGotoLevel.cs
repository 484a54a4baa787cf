/*
 * Menu button that stops voice playback and then either opens levelName as a web link or loads it.
 * Loading goes through the main camera's MenuLevelManager, or else its LevelManager, passing
 * loadAdditive.
 */
using UnityEngine;

public class ClickableGotoLevel : ClickableObject {

	public bool resetGame;
	public bool endGame;
	public bool loadAdditive = true;
	public Object levelToLoad;				//A unity asset/scene object
	public string levelName;

	public override void OnDestroy() {
		base.OnDestroy();
		levelToLoad = null;
	}
	
	// Use this for initialization
	protected override void Start () {
		base.Start();
	}
	
	public override bool Select() {
		
		base.Select();
		VoiceController.Stop();

		// A name with an http or https scheme is opened externally. This returns before the reset
		// and endGame steps, so those are skipped.
		if(levelName.StartsWith("http://") || levelName.StartsWith("https://")) {
			Application.OpenURL(levelName);
			return true;
		}

		if(resetGame){
			PersistentData.ResetGame();
		}
		if(endGame) {
			// endGame stores "credits" under the MenuScene key before the level loads.
			PersistentData.SetString("MenuScene", "credits");
		}

		MenuLevelManager mlm = Camera.main.GetComponent<MenuLevelManager>();
		
		if(mlm) {
			mlm.LoadNewLevel(levelName, loadAdditive);
		} else {
			LevelManager lm = Camera.main.GetComponent<LevelManager>();
			if (lm != null) {
				lm.LoadNewLevel(levelName, loadAdditive);
			} else {
				Debug.Log("Could not find a level manager");
			}
		}
		
		return true;
	}

	public override void Scroll(Vector2 fingerPos) {}
}
