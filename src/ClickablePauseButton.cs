/*
 * Pause button. A click tells the console controller, if one exists, that pause was clicked. It
 * then runs the back action on whichever input controller the main camera carries.
 */
using UnityEngine;

public class ClickablePauseButton : ClickableObject {
    protected override void OnEnable() {
    }


    protected override void ConsoleUpdate() {
    }

    protected override void Awake() {
        base.Awake();
    }


    protected override void Start() {
        base.Start();
    }

    /// <summary>
    /// Handle a click on the button
    /// </summary>

    public override bool Select() {
        base.Select();

		if (ConsoleController.Instance) {
			ConsoleController.Instance.HasClickedPause = true;
		}

        // Only one back action runs. MenuInputController is used only when the main camera has no
        // InputController.
        if (Camera.main.GetComponent<InputController>()) {
            Camera.main.GetComponent<InputController>().DoBack(null);
        } else if (Camera.main.GetComponent<MenuInputController>()) {
            Camera.main.GetComponent<MenuInputController>().DoBack(null);
        }

		return false;
	}
}
