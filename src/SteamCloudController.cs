using UnityEngine;

// Steam's cloud is only reached in a Steam build (Game.STEAM_BUILD); this build has no Steam API,
// so both calls return at once.
public static class SteamCloudController {
	public static void UnlockEpisode(Episode episodeToUnlock) {
	}

	public static void UnlockChapter(Episode episode, int chapterToUnlock, bool alwaysSave = false) {
	}
}
