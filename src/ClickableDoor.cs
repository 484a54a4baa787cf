/*
 * Walk-to door that, once the hero arrives, loads levelName through the LevelManager on the
 * "camera" object. It does so only when no inventory item is selected in the buttons controller.
 */
using UnityEngine;

public class ClickableDoor : ClickableWalkTo {

	public Object levelToLoad;
	public string levelName;
	public HeroController.Direction heroDirection;
	private LevelManager levelManager;

	//Cleanup
	public override void OnDestroy(){
		base.OnDestroy();
		levelToLoad = null;
		levelManager = null;
	}

	// Use this for initialization
	protected override void Start (){
		base.Start();
		type = ClickableType.door;
		GameObject camera = GameObject.Find("camera");
		if (camera != null) {
			levelManager = camera.GetComponent<LevelManager>();	
		}
	}
	
	public override void Reached(){
		// When an item is selected at a low exit, the hero does a low interaction and comments
		// instead of going through the door.
		if(GameObject.Find("newcam/camera/buttons").GetComponent<ButtonsController>().GetSelectedItem() != null && interactionType == InteractionType.EXIT_LOW){
			heroController.Interact(InteractionType.INTERACT_LOW, direction, DoComment);
		} else {
			base.Reached();
		}
	}

	public override void DoAction(){
		bool validDoor = (GameObject.Find("newcam/camera/buttons").GetComponent<ButtonsController>().GetSelectedItem() == null);
		if (validDoor && levelManager) {
			if(CursorController.Instance){
				// The cursor is frozen during the level change. ChangingLevel is registered so the
				// base action runs when the LevelManager signals the change.
				CursorController.Instance.IsFrozen = true;
			}
			levelManager.AddPreChangeListener(new LevelManager.PreChange(ChangingLevel));
			levelManager.LoadNewLevel(levelName);
		} else {
			base.DoAction();
		}
	}

	public void ChangingLevel() {
		// C# delegates compare equal by target and method, so a fresh delegate removes the one
		// added in DoAction.
		levelManager.RemovePreChangeListener(new LevelManager.PreChange(ChangingLevel));
		base.DoAction();
	}
}
