/*
 * Door that, on action, runs the command enabling inv_time_machine and loads levelName through the
 * LevelManager on the "camera" object. If no manager was found, it falls back to the base action.
 */
using UnityEngine;

public class ClickableDebugDoor : ClickableObject {

	public string levelName;
	private LevelManager levelManager;

	public override void OnDestroy() {
		base.OnDestroy();
		levelManager = null;
	}
	
	// Use this for initialization
	protected override void Start () {
		base.Start();
		type = ClickableType.door;
		GameObject camera = GameObject.Find("camera");
		if (camera != null) {
			levelManager = camera.GetComponent<LevelManager>();	
		}
	}
	
	public override void DoAction(){
		ExecuteCommands("enable=inv_time_machine");
		if (levelManager) {
			levelManager.LoadNewLevel(levelName);
		} else {
			base.DoAction();
		}
	}
}
