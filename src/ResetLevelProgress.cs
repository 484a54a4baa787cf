/*
 * Wipes saved progress through PersistentData.ResetGame when the component starts, keeping the
 * settings that method preserves.
 */
using UnityEngine;

public class ResetLevelProgress : MonoBehaviour {
	
	private void Start () {
		PersistentData.ResetGame();
	}
}
