using UnityEngine;
using System.Collections.Generic;

public class DebugEnableDoors : MonoBehaviour {
	
	[SerializeField]
	protected GameObject buttonPrefab;
	protected List<GameObject> buttons;
	protected const float SPACING = 10;
	protected LevelManager levelManager;
	
	private void Awake () {
		// Destroying here stops Start from running, so no listener is added; OnDestroy then finds
		// no manager and no button list and does nothing.
		if (!Game.DEBUG_BUILD){
			Destroy (gameObject);
			return;
		}//end if
	}
	
	private void Start () {
		buttons = new List<GameObject>();
		GameObject go = GameObject.Find("camera");
		if(go != null){
			levelManager = go.GetComponent<LevelManager>();
		}//end if

		if (levelManager == null){
			return;
		}//end if

		levelManager.AddLevelLoadedListener(LevelLoaded);
	}//end Start
	
	private void LevelLoaded(string level){
		// Buttons from the previous level are destroyed first, so only the current level's doors
		// are listed.
		ClearButtons();
		ClickableDoor[] doors = FindObjectsOfType(typeof(ClickableDoor)) as ClickableDoor[];
		int count = 0;
		foreach(ClickableDoor current in doors){
			GameObject newGO = Instantiate(buttonPrefab);
			newGO.transform.parent = transform;
			// One row along local x: the third door's button sits at x = 20.
			newGO.transform.localPosition = new Vector3(count++ * SPACING, 1, 0);
			newGO.GetComponent<ClickableDebugDoor>().levelName = current.levelName;
			newGO.transform.Find("text").GetComponent<TextMesh>().text = current.levelName;
			buttons.Add (newGO);
		}//end foreach
	}//end LevelLoaded
	
	private void OnDestroy () {
		if (levelManager != null){
			levelManager.RemoveLevelLoadedListener(LevelLoaded);
			levelManager = null;
		}//end if
		
		ClearButtons();
	}//end OnDestroy
	
	protected void ClearButtons(){
  		if (buttons != null){
			foreach (GameObject go in buttons)
			{
				Destroy (go);
			}

			buttons.Clear();
		}
	}//end ClearButtons
}//end class
