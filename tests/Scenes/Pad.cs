// The controller, a device: its buttons and axes by the action ids of ConsoleButtons and
// ConsoleAxis, on the player RewiredInputController reads. And the room's pause button, which
// the game root scene holds in the corner of the view.
using UnityEngine;

public static class Pad {
	static Rewired.Player Player { get { return Rewired.ReInput.players.GetPlayer(RewiredInputController.PLAYER_ID); } }

	public static void Hold(ConsoleButtons button, bool held) { Player.SetButton((int)button, held); }

	public static void Axis(ConsoleAxis axis, float value) { Player.SetAxis((int)axis, value); }

	// A press and release; the release is seen on the second frame.
	public static void Press(ConsoleButtons button) {
		Hold(button, true);
		Engine.Frame();
		Hold(button, false);
		Engine.Frame();
	}

	// The pause button under the camera, sized by interaction type: 1 with the mouse, 1.5 with a
	// controller, 2 for touch (its highlight scales it).
	public static ClickablePauseButton PauseButton() {
		ClickablePauseButton pause = null;
		Engine.Build(() => {
			GameObject go = SceneTools.Quad("pause_button", GameObject.Find("newcam/camera").transform, new Vector3(24, 17, 5));
			go.AddComponent<BoxCollider>();
			go.AddComponent<ConsoleObjectHighlight>().Set("fadeSpeed", 4f);
			UserInteractionScaleScript scale = go.AddComponent<UserInteractionScaleScript>();
			foreach (var size in new[] { ("mouseSettings", 1f), ("consoleSettings", 1.5f), ("touchSettings", 2f) }) {
				scale.Set(size.Item1, SceneTools.New(typeof(UserInteractionScaleScript), "InteractionSettings").Set("scale", size.Item2));
			}
			pause = go.AddComponent<ClickablePauseButton>();
		});
		return pause;
	}
}
