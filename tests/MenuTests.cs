using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest {
	public MenuTests() {
		MenuScenes.Register();
	}

	static string[] Menus() {
		return Engine.LoadedScenes.Where(s => s != MenuScenes.GameStart).ToArray();
	}

	[Fact]
	public void GameStartRoutesToTheStoredMenuThenTheTitleThenLanguageSelect() {
		MenuScenes.StartAtGameStart();
		Assert.Equal(new[] { "language_select" }, Menus());
		Assert.True(GameObject.Find("level/button_english"));

		PlayerPrefs.SetString("language", "ENGLISH");
		PlayerPrefs.SetString("MenuScene", "pc_chapters");
		Relaunch();
		MenuScenes.Register();
		MenuScenes.StartAtGameStart();
		Assert.Equal("pc_chapters", MenuScenes.Manager.GetCurLevel());
		Assert.Equal("", PlayerPrefs.GetString("MenuScene"));
		// The spawn point of the new menu is selected: it turns the hero to its direction (left).
		Assert.True(GameObject.Find("hero").transform.localScale.x < 0);

		Relaunch();
		MenuScenes.Register();
		MenuScenes.StartAtGameStart();
		Assert.Equal(new[] { "pc_title" }, Menus());
		Assert.DoesNotContain(Engine.Logs, l => l.StartsWith("EXCEPTION"));
	}
}
