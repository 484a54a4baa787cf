/*
 * In debug builds, lays out one debug button per ClickableDoor in the scene and rebuilds the row
 * on each level load, using a LevelManager found on the object named "camera". Each button gets
 * the door's levelName and shows it as its text; outside debug builds the object destroys itself
 * in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugEnableDoors : MonoBehaviour {
	
	[SerializeField]
	protected GameObject buttonPrefab;
	protected List<GameObject> buttons;
	protected const float SPACING = 10;
	protected LevelManager levelManager;
	
	private void Awake () {
		if (!Game.DEBUG_BUILD){
			Destroy (gameObject);
			return;
		}//end if
	}
	
	private void Start () {
		buttons = new List<GameObject>();
		GameObject cameraObject = GameObject.Find("camera");
		if(cameraObject != null){
			levelManager = cameraObject.GetComponent<LevelManager>();
		}//end if

		if (levelManager == null){
			return;
		}//end if

		levelManager.AddLevelLoadedListener(LevelLoaded);
	}//end Start
	
	private void LevelLoaded(string level){
		ClearButtons();
		ClickableDoor[] doors = FindObjectsOfType(typeof(ClickableDoor)) as ClickableDoor[];
		int count = 0;
		foreach(ClickableDoor door in doors){
			GameObject button = Instantiate(buttonPrefab);
			button.transform.parent = transform;
			// Buttons step 10 units along local x at height 1, so the third door's button sits at
			// x 20.
			button.transform.localPosition = new Vector3(count++ * SPACING, 1, 0);
			button.GetComponent<ClickableDebugDoor>().levelName = door.levelName;
			button.transform.Find("text").GetComponent<TextMesh>().text = door.levelName;
			buttons.Add (button);
		}//end foreach
	}//end LevelLoaded
	
	private void OnDestroy () {
		if (levelManager != null){
			// Unsubscribing keeps the LevelManager from calling back into a destroyed object.
			levelManager.RemoveLevelLoadedListener(LevelLoaded);
			levelManager = null;
		}//end if
		
		ClearButtons();
	}//end OnDestroy
	
	protected void ClearButtons(){
  		if (buttons != null){
			foreach (GameObject button in buttons)
			{
				Destroy (button);
			}

			buttons.Clear();
		}
	}//end ClearButtons
}//end class
