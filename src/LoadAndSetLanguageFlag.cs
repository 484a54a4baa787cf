/*
 * Loads the flag texture named for the selected language code and puts it on this object's
 * renderer material.
 */
using UnityEngine;

public class LoadAndSetLanguageFlag : MonoBehaviour {
	// Use this for initialization
	void Start () {
		Renderer r = GetComponent<Renderer>();
		string languageCode = Game.GetSelectedLanguageInfo().code;
		Texture2D flagTexture = Resources.Load("flag_" + languageCode) as Texture2D;
		r.material.mainTexture = flagTexture;
	}
}
