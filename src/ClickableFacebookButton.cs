/*
 * Button that tries the Facebook app's profile link first. If the application was not paused
 * within one second, it opens the web page instead.
 */
using System.Collections;
using UnityEngine;

public class ClickableFacebookButton : ClickableObject {

	public Object levelToLoad;
	public string levelName;
	protected bool leftApp;

	public override void OnDestroy() {
		base.OnDestroy();
		levelToLoad = null;
	}
	
	protected override void Start () {
		base.Start();
	}
	
	public override bool Select() {
		base.Select();
		StartCoroutine(OpenFacebookPage());
		return true;
	}
	
	private IEnumerator OpenFacebookPage() {
		leftApp = false;
		Application.OpenURL("fb://profile/000000000000000");
		yield return new WaitForSeconds(1);
		if(leftApp) {
			leftApp = false;
		} else {
			Application.OpenURL("https://www.facebook.com/ExampleGamePage");
		}
	}

	private void OnApplicationPause() {
		// Any pause callback during that second counts as the app having been left, so the web
		// fallback is skipped.
		leftApp = true;
	}

	public override void Scroll(Vector2 fingerPos) {
	}
}
