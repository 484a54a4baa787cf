/*
 * Deactivates and destroys its GameObject during Awake unless the game's VERSION setting is
 * ANDROID.
 */
using UnityEngine;

public class KeepOnAndroidOnly : MonoBehaviour {
    
	public KeepOnAndroidOnly() {
	}

    public void Awake(){
        if (Game.VERSION != VersionType.ANDROID)
            Kill ();    
    }

    private void Kill(){
        gameObject.SetActive(false);
        Destroy(gameObject);
    }
}
