// In a room the stick walks the hero, the right stick moves the
// cursor and the buttons click, cycle the inventory, warp, pause and advance dialogues.
using UnityEngine;
using Xunit;
using static HeroAnimation.AnimationType;

public class ControllerRoomTests : GameTest {
	static HeroAnimation.AnimationType State(HeroController hero) { return hero.GetComponent<HeroAnimation>().GetAnimation(); }
	static Vector2 Cursor { get { return CursorController.Instance.Position2D; } }

	[Fact]
	public void TheSticksWalkAndMoveTheCursorAndClickClicksAtTheCursor() {
		HeroController hero = RoomScenes.EnterGame();
		RoomScenes.Hover(new Vector3(0, 15, 0));
		Engine.Frame();
		// Left on the stick walks left on screen, toward growing world x; releasing stops him.
		Pad.Axis(ConsoleAxis.HORIZONTAL, -1f);
		Engine.RunFor(1f);
		Assert.Equal(WALK, State(hero));
		Assert.InRange(hero.transform.position.x, 10f, 20f);
		Pad.Axis(ConsoleAxis.HORIZONTAL, 0f);
		Engine.Frame();
		Assert.Equal(IDLE, State(hero));
		float x = hero.transform.position.x;
		Engine.RunFor(0.5f);
		Assert.Equal(x, hero.transform.position.x);

		// The d-pad with a run button held runs.
		Pad.Hold(ConsoleButtons.DPAD_RIGHT, true);
		Pad.Hold(ConsoleButtons.RUN_RIGHT, true);
		Engine.RunFor(0.5f);
		Assert.Equal(RUN, State(hero));
		Assert.True(hero.transform.position.x < x - 10);
		Pad.Hold(ConsoleButtons.DPAD_RIGHT, false);
		Pad.Hold(ConsoleButtons.RUN_RIGHT, false);
		Assert.True(RoomScenes.WaitUntilStanding());

		// The right stick moves the cursor 80 units a second (to the right: world x falls), up to
		// the edge of the view.
		float start = Time.time, cursorX = Cursor.x;
		Pad.Axis(ConsoleAxis.CURSOR_HORIZONTAL, 1f);
		Engine.RunFor(0.1f);
		Assert.Equal(cursorX - 80 * (Time.time - start), Cursor.x, 2);
		Engine.RunFor(1f);
		Assert.Equal(Camera.main.ViewportToWorldPoint(Vector3.one).x, Cursor.x, 3);
		Assert.Equal(15, Cursor.y, 3);
		Pad.Axis(ConsoleAxis.CURSOR_HORIZONTAL, 0f);

		// Click clicks the floor at the cursor as the mouse would: a marker and a walk there. A
		// press after the double-click time walks again; a second within it runs.
		Pad.Press(ConsoleButtons.CLICK);
		Engine.Frame();
		Assert.Equal(WALK_START, State(hero));
		Assert.Equal(Cursor.x, GameObject.Find("pointer_noObjectPrefab(Clone)").transform.position.x, 3);
		Engine.RunFor(0.5f);
		Pad.Press(ConsoleButtons.CLICK);
		Engine.Frame();
		Assert.Equal(WALK, State(hero));
		Pad.Press(ConsoleButtons.CLICK);
		Engine.Frame();
		Assert.Equal(RUN, State(hero));
		Assert.True(RoomScenes.WaitUntilStanding());
		Assert.InRange(hero.transform.position.x, Cursor.x - 1, Cursor.x + 1);
		Assert.False(Logged("EXCEPTION"));
	}

	static string Monologue() { return RoomScenes.DialogText("monologBoxContainer/monologbox").Trim(); }

	[Fact]
	public void ButtonsCycleAndDropItemsWarpAdvanceADialogueAndPause() {
		MenuScenes.Register(); // the pause returns to game_start
		RoomScenes.EnterGame();
		Pad.PauseButton();
		ButtonsController inventory = RoomScenes.Find<ButtonsController>("buttons");
		ClickableObject.ExecuteCommands("show=inv_key,inv_time_machine_on,inv_note");
		Engine.RunFor(1.1f);
		// Next and previous cycle the held item, past the time machine, without using one on the
		// other; Cancel drops it.
		Pad.Press(ConsoleButtons.NEXT_INVENTORY);
		Assert.Equal("inv_key", inventory.GetSelectedItem().name);
		Assert.True(GameObject.Find("inventory_circle"));
		Pad.Press(ConsoleButtons.NEXT_INVENTORY);
		Assert.Equal("inv_note", inventory.GetSelectedItem().name);
		Assert.Equal(3, inventory.NumberOfItems);
		Pad.Press(ConsoleButtons.PREV_INVENTORY);
		Assert.Equal("inv_key", inventory.GetSelectedItem().name);
		Pad.Press(ConsoleButtons.CANCEL);
		Assert.Null(inventory.GetSelectedItem());
		Assert.Null(GameObject.Find("inventory_circle"));

		// TimeMachine clicks the time machine: a warp to the future.
		Pad.Press(ConsoleButtons.TIME_MACHINE);
		Assert.Equal(WarpController.GameTime.FUTURE, Camera.main.GetComponent<WarpController>().GetGameTime());
		Assert.Equal(1, PlayerPrefs.GetInt("gameTime"));

		// During a dialogue Click advances it and the other buttons are ignored.
		ClickableObject.ExecuteCommands("click=npc");
		Assert.True(Engine.RunUntil(() => DialogController.IsDialogueWindowOnScreen(), 3f));
		Assert.True(Engine.RunUntil(() => !DialogController.IsDialogueWindowOnScreen(), 5f));
		ClickableObject.ExecuteCommands("click=npc");
		Assert.True(Engine.RunUntil(() => DialogController.IsDialogueWindowOnScreen(), 3f));
		Pad.Press(ConsoleButtons.START);
		Assert.False(ConsoleController.Instance.HasClickedPause);
		Assert.Equal("I should look around.", Monologue());
		Pad.Press(ConsoleButtons.CLICK);
		Assert.Equal("Maybe the box opens.", Monologue());
		Pad.Press(ConsoleButtons.CLICK);
		Assert.False(DialogController.IsDialogueWindowOnScreen());

		// Start hides the cursor the stick brought back and presses the pause button, which returns
		// to the menus.
		Pad.Axis(ConsoleAxis.CURSOR_VERTICAL, 1f);
		Engine.RunFor(0.5f);
		Pad.Axis(ConsoleAxis.CURSOR_VERTICAL, 0f);
		Assert.False(CursorController.Instance.IsHidden);
		Pad.Press(ConsoleButtons.START);
		Engine.RunFor(0.5f);
		Assert.True(CursorController.Instance.IsHidden);
		Assert.True(Engine.RunUntil(() => Engine.LoadedScenes.Contains(MenuScenes.GameStart), 3f));
		Assert.False(Logged("EXCEPTION"));
	}

	[Fact]
	public void AWallStopsTheHeroAtItsEdgeAndFreezesWhatItSaysWhileHeIsInsideAndSkipButtonsTakeAClick() {
		HeroController hero = RoomScenes.EnterGame();
		RoomScenes.Hover(new Vector3(0, 15, 0));
		Engine.Frame();
		ClickableWall wall = null;
		Engine.Build(() => {
			GameObject go = SceneTools.Make("wall", GameObject.Find("level").transform, new Vector3(10, 0, 5));
			go.AddComponent<BoxCollider>().size = new Vector3(10, 40, 1);
			wall = go.AddComponent<ClickableWall>();
		});
		// Walking into the wall (x 5 to 15), he stops inside its edge.
		Pad.Axis(ConsoleAxis.HORIZONTAL, -1f);
		Engine.RunFor(1.5f);
		Assert.Equal(IDLE, State(hero));
		float x = hero.transform.position.x;
		Assert.InRange(x, 5f, 6f);
		Pad.Axis(ConsoleAxis.HORIZONTAL, 0f);

		// A wall that freezes movement, clicks or the cursor does so while he stands inside it; a
		// plain one lets him walk back out.
		wall.Set("disableConsoleMovement", true);
		Pad.Axis(ConsoleAxis.HORIZONTAL, 1f);
		Engine.RunFor(0.5f);
		Pad.Axis(ConsoleAxis.HORIZONTAL, 0f);
		Assert.Equal(x, hero.transform.position.x);
		wall.Set("disableConsoleMovement", false).Set("disableConsoleClicking", true);
		Pad.Press(ConsoleButtons.CLICK);
		Engine.RunFor(0.5f);
		Assert.Equal(x, hero.transform.position.x);
		Assert.Null(GameObject.Find("pointer_noObjectPrefab(Clone)"));
		wall.Set("disableConsoleClicking", false).Set("disableConsoleCursor", true);
		Pad.Axis(ConsoleAxis.CURSOR_HORIZONTAL, 1f);
		Engine.RunFor(0.5f);
		Pad.Axis(ConsoleAxis.CURSOR_HORIZONTAL, 0f);
		Assert.Equal(0, Cursor.x, 3);
		Assert.True(CursorController.Instance.IsHidden);
		wall.Set("disableConsoleCursor", false);
		Pad.Axis(ConsoleAxis.HORIZONTAL, 1f);
		Engine.Frames(2);
		Pad.Axis(ConsoleAxis.HORIZONTAL, 0f);
		Assert.True(RoomScenes.WaitUntilStanding());
		Assert.True(hero.transform.position.x < x);
		x = hero.transform.position.x;

		// A skip button on screen takes Click instead of the cursor, once.
		int skipped = 0;
		ClickableGenericButton skip = null;
		Engine.Build(() => skip = SceneTools.Quad("skip_button").AddComponent<ClickableGenericButton>());
		skip.onClickedCallback = () => skipped++;
		Pad.Press(ConsoleButtons.CLICK);
		Pad.Press(ConsoleButtons.CLICK);
		Engine.RunFor(0.5f);
		Assert.Equal(1, skipped);
		Assert.Equal(x, hero.transform.position.x);
		Assert.False(Logged("EXCEPTION"));
	}

	[Fact]
	public void TheControllersItemFollowsRemovalsAndAReselectedItemFadesFromWhereItStands() {
		RoomScenes.EnterGame();
		ButtonsController inventory = RoomScenes.Find<ButtonsController>("buttons");
		ClickableObject.ExecuteCommands("show=inv_key,inv_note,inv_coin,inv_pen");
		Engine.RunFor(1.1f);
		// Taken again while it still fades back in, the key's graphic fades down from there at once.
		ConsoleObjectHighlight key = GameObject.Find("inv_key").GetComponent<InventoryItem>().gfxObj;
		Pad.Press(ConsoleButtons.NEXT_INVENTORY);
		Engine.RunFor(0.5f);
		Pad.Press(ConsoleButtons.NEXT_INVENTORY);
		Engine.Frame();
		Pad.Hold(ConsoleButtons.PREV_INVENTORY, true);
		Engine.Frame();
		float shown = key.GetAlpha();
		Pad.Hold(ConsoleButtons.PREV_INVENTORY, false);
		Engine.Frame();
		Assert.Equal("inv_key", inventory.GetSelectedItem().name);
		Assert.True(key.GetAlpha() < shown);

		// An item before the held one goes: the controller's item is still the held one.
		Pad.Press(ConsoleButtons.NEXT_INVENTORY);
		ClickableObject.ExecuteCommands("hide=inv_key");
		Engine.RunFor(1.1f);
		Assert.Equal("inv_note", inventory.GetSelectedItem().name);
		Assert.Equal("inv_note", ConsoleController.Instance.SelectedInventoryItem.name);
		// The held item goes: the controller holds nothing, and Next starts again at the first.
		ClickableObject.ExecuteCommands("hide=inv_note");
		Engine.RunFor(1.1f);
		Assert.Null(ConsoleController.Instance.SelectedInventoryItem);
		Pad.Press(ConsoleButtons.NEXT_INVENTORY);
		Assert.Equal("inv_coin", inventory.GetSelectedItem().name);
		Assert.False(Logged("EXCEPTION"));
	}
}
