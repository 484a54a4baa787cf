using UnityEngine;
using Xunit;
using static MenuHelperScenes;

public class MenuBackResetTests : GameTest {
	static T Find<T>() where T : Object {
		return (T)Object.FindObjectOfType(typeof(T));
	}

	static void TitleAndChapters() {
		Menu("pc_title", l => {
			Button<ClickableLoadChaptersScene>("button_chapters", l, -3);
			Button<ClickableExitGameButton>("button_exit", l, 3);
		});
		Menu("pc_chapters", l => {
			Button<ClickableBackButton>("button_back", l, -3);
			Button<ClickableGotoLevel>("button_help", l, 3).levelName = "help";
		});
		Menu("help", l => Button<ClickableDoBackButton>("button_back", l).Set("sceneToLoad", ""));
	}

	[Fact]
	public void BackButtonReturnsToTheTitleAndTheExitButtonEndsTheRun() {
		TitleAndChapters();
		Start("pc_title");
		Click(Find<ClickableLoadChaptersScene>());
		Settle("pc_chapters");
		Click(Find<ClickableBackButton>());
		Settle("pc_title");
		Assert.Equal("pc_title", Current);
		Assert.False(Engine.QuitRequested);

		Click(Find<ClickableExitGameButton>());
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void EscapeAndTheDoBackButtonFollowTheMenuBackMap() {
		TitleAndChapters();
		Menu("language_select");
		Start("language_select");
		// No language chosen yet: Escape on language_select stays there.
		Input.PressKey(KeyCode.Escape);
		Engine.RunFor(2f);
		Assert.Equal("language_select", Current);

		Camera.main.GetComponent<MenuLevelManager>().LoadNewLevel("help");
		Settle("help");
		Click(Find<ClickableDoBackButton>());
		Settle("pc_chapters");
		Input.PressKey(KeyCode.Escape);
		Settle("pc_title");
		Assert.False(Engine.QuitRequested);
		Input.PressKey(KeyCode.Escape);
		Engine.Frame();
		Assert.True(Engine.QuitRequested);
	}
}
