// Controller input switches to console mode, mouse or touch
// input switches back; buttons rescale and the cursor changes with the mode.
using UnityEngine;
using Xunit;

public class ControllerModeTests : GameTest {
	static Vector2 Cursor { get { return CursorController.Instance.Position2D; } }

	[Fact]
	public void ControllerInputSwitchesToConsoleAndMouseOrTouchSwitchBack() {
		RoomScenes.EnterGame();
		Transform button = Pad.PauseButton().transform;
		RoomScenes.Hover(new Vector3(5, 10, 0));
		Engine.Frame();
		Assert.Equal(UserInteractionType.MOUSE, Game.CurrentUserInteraction);
		Assert.Equal(5, Cursor.x, 3);

		Pad.Axis(ConsoleAxis.CURSOR_VERTICAL, 0.1f);
		Engine.Frame();
		Pad.Axis(ConsoleAxis.CURSOR_VERTICAL, 0f);
		Assert.Equal(UserInteractionType.CONSOLE, Game.CurrentUserInteraction);
		Assert.True(ConsoleController.Instance.IsInConsoleMode);
		Engine.RunFor(0.5f);
		Assert.Equal(1.5f, button.localScale.x, 3);
		// The cursor now follows the stick, not the mouse.
		RoomScenes.Hover(new Vector3(-5, 10, 0));
		Engine.Frames(2);
		Assert.Equal(5, Cursor.x, 3);
		Assert.False(CursorController.Instance.IsHidden);

		RoomScenes.Click(new Vector3(-5, 10, 0));
		Assert.Equal(UserInteractionType.MOUSE, Game.CurrentUserInteraction);
		Assert.False(ConsoleController.Instance.IsInConsoleMode);
		Assert.InRange(Cursor.x, -5.5f, -4.5f);
		Engine.RunFor(0.5f);
		Assert.Equal(1f, button.localScale.x, 3);
		Assert.False(CursorController.Instance.IsHidden);

		// A touch, which the engine also reports as mouse button 0.
		Input.SetTouches(new Touch(0, TouchPhase.Began, Input.mousePosition));
		Input.SetMouseButton(0, true);
		Engine.Frame();
		Assert.Equal(UserInteractionType.TOUCH, Game.CurrentUserInteraction);
		Engine.RunFor(0.5f);
		Assert.True(CursorController.Instance.IsHidden);
		Assert.Equal(2f, button.localScale.x, 3);
		Assert.False(Logged("EXCEPTION"));
	}

	[Fact]
	public void TheCursorFadesOutFromTheAlphaItShows() {
		RoomScenes.EnterGame();
		RoomScenes.Hover(new Vector3(5, 10, 0));
		Engine.RunFor(1f);
		ConsoleObjectHighlight cursor = GameObject.Find("cursorParent/cursor").GetComponent<ConsoleObjectHighlight>();
		Assert.Equal(HelperFuncs.Smoothstep(0.75f, 0f, 1f), cursor.GetAlpha(), 4);
		// A touch hides it: the first frame takes one step (fade speed 4) off the 0.75 it shows.
		Input.SetTouches(new Touch(0, TouchPhase.Began, Input.mousePosition));
		Input.SetMouseButton(0, true);
		Engine.Frames(2);
		Assert.True(CursorController.Instance.IsHiding);
		Assert.Equal(HelperFuncs.Smoothstep(0.75f - 4f * Time.deltaTime, 0f, 1f), cursor.GetAlpha(), 4);
	}
}
