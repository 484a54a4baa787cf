/*
 * Picks the chapter selection scene that matches Game.CHAPTER_SELECTION_TYPE and loads it
 * additively through the first MenuLevelManager found.
 */
using UnityEngine;


public class ClickableLoadChaptersScene : ClickableObject
{
	public override bool Select()
	{
		base.Select();

		MenuLevelManager menuLevelManager = (MenuLevelManager)Object.FindObjectOfType(typeof(MenuLevelManager));

		if (menuLevelManager) {
			if (Game.CHAPTER_SELECTION_TYPE == ChapterSelectionType.PC) {
				menuLevelManager.LoadNewLevel(Game.PC_CHAPTERS_SCENE, true);
			}
            else if (Game.CHAPTER_SELECTION_TYPE == ChapterSelectionType.MERGED) {
                menuLevelManager.LoadNewLevel(Game.MERGED_CHAPTERS_SCENE, true);
            }
			else if (Game.CHAPTER_SELECTION_TYPE == ChapterSelectionType.SEPERATED) {
				// Load the episode the current chapter is specified in (normally episode 1, unless unlocked already...)
				menuLevelManager.LoadNewLevel(Game.episodes[Game.GetEpisode(Game.CurrentChapter)].chaptersScene, true);
			}
		}

		return true;
	}
}
