/*
 * Loads the title scene of the chosen episode through the main camera's MenuLevelManager,
 * additively by default; a locked episode two loads its montage scene instead.
 */
using UnityEngine;

public class ClickableEpisodeSelect : ClickableObject
{
    public Episode episodeToLoad = 0;
    public bool loadAdditive = true;

    public override bool Select()
    {
        base.Select();

        // A value outside the Episode enum, such as a cast integer, loads nothing but still
        // reports the selection as handled.
        if (!System.Enum.IsDefined(typeof(Episode), episodeToLoad)) {
            return true;
        }

        switch (episodeToLoad) {
            case Episode.EPISODE_ONE: 
                LoadEpisode(Game.episodes[Episode.EPISODE_ONE].titleScene);
                break;
            case Episode.EPISODE_TWO: 
                // Check if episode two is locked
                if (Game.episodes[Episode.EPISODE_TWO].unlocked) {
                    LoadEpisode(Game.episodes[Episode.EPISODE_TWO].titleScene);
                }
                else {
                    LoadEpisode(Game.episodes[Episode.EPISODE_TWO].montageScene);
                }
                break;
            default: 
                Debug.LogError("Error: Unknown episode: " + episodeToLoad + " (" + GetType() + ")");
                break;
        }

        return true;
    }

    private void LoadEpisode(string episodeName)
    {
        MenuLevelManager menuLevelManager = Camera.main.GetComponent<MenuLevelManager>();

        if (menuLevelManager) {
            menuLevelManager.LoadNewLevel(episodeName, loadAdditive);
        }
    }

    public override void Scroll(Vector2 fingerPos)
    {
        return;
    }
}
