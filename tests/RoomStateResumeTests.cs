// Jobs 13 and 14 of the rooms issue: object state changes and their persistence; back to the menu
// and resuming where the player left.
using UnityEngine;
using Xunit;

public class RoomStateResumeTests : GameTest {
	static bool Shown(string name) {
		GameObject go = GameObject.Find(name);
		return !go.GetComponent<ClickableObject>().disabled && go.GetComponent<Renderer>().enabled;
	}

	static Material Mat(string name) { return GameObject.Find(name).GetComponent<Renderer>().material; }

	static void AssertLampBlue() {
		Color c = Mat("lamp_lab").color;
		Assert.Equal(new Vector3(0, 128 / 255f, 1), new Vector3(c.r, c.g, c.b));
	}

	[Fact]
	public void AnActionRowShowsHidesCreatesRemovesColoursAndRetexturesAndTheNextStartKeepsWhatWasSaved() {
		RoomLab.Enter();
		RoomScenes.Click("panel");
		Engine.RunFor(1f);
		Assert.True(Shown("lamp_lab") && Shown("note_lab"));
		Assert.False(Shown("vase") || Shown("screen"));
		AssertLampBlue();
		Assert.Equal("crate_rusty", Mat("crate").name);

		Relaunch();
		RoomLab.Enter(null);
		Assert.True(Shown("lamp_lab") && Shown("screen"));
		Assert.False(Shown("vase") || Shown("note_lab"));
		AssertLampBlue();
		Assert.Equal("crate_rusty", Mat("crate").name);
		Assert.False(Logged("EXCEPTION"));
	}
}
