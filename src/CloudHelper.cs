/*
 * Applies cloud-loaded keys to the local unlock state. After a successful load, an episode chapter
 * key raises the local unlocked chapter to the higher of the cloud and local values. The
 * episode-two status key unlocks that episode when its data is 1. After a failed load, local
 * fallbacks are applied instead. Unknown keys are ignored, and the store argument appears only in
 * debug logs.
 */
using UnityEngine;
using System;

public class CloudHelper : MonoBehaviour {
	public const int MAX_DATA_SLOTS = 4;

    public static void HandleSuccessfulKeyLoad(int key, string data, CloudService store) {
        if (Game.DEBUG_BUILD) {
            Debug.Log("CloudHelper - HandleSuccessfulKeyLoad: => key: " + key + "(" + Enum.GetName(typeof(CloudKeys), key) + "), data: " + data + " store: " + store.ToString());
        }
        
        switch (key) {
        case (int)CloudKeys.EPISODE_ONE_UNLOCKED:
            HandleChapterUnlocking(Episode.EPISODE_ONE, data);
            break;
        case (int)CloudKeys.EPISODE_TWO_UNLOCKED:
            HandleChapterUnlocking(Episode.EPISODE_TWO, data);
            break;
        case (int)CloudKeys.EPISODE_TWO_UNLOCKED_STATUS:
            HandleEpisodeUnlocking(Episode.EPISODE_TWO, data);
            break;    
        default:
            break;
        }
    }
    
    public static void HandleFailedKeyLoad(int key, CloudService store) {
        if (Game.DEBUG_BUILD) {
            Debug.Log("CloudHelper - HandleFailedKeyLoad: => key: " + key + "(" + Enum.GetName(typeof(CloudKeys), key) + "), store: " + store.ToString());
        }
        switch (key) {
        case (int)CloudKeys.EPISODE_ONE_UNLOCKED:
            // Fixed chapter numbers are unlocked instead: 1 for episode one and 6 for episode two,
            // with the same false argument as the success path.
            Game.UnlockChapter(1, false);
            break;
        case (int)CloudKeys.EPISODE_TWO_UNLOCKED:
            Game.UnlockChapter(6, false);
            break;
        case (int)CloudKeys.EPISODE_TWO_UNLOCKED_STATUS:
            // Falls back to the locally persisted episode-two flag when the cloud value could not
            // be read.
            if (PersistentData.GetInt(PersistentData.EPISODE_TWO_UNLOCKED) == 1) {
                Game.UnlockEpisode(Episode.EPISODE_TWO);
            }
            break;    
        default:
            break;
        }
    }
    
    private static void HandleChapterUnlocking(Episode episode, string data) {
        int unlockedChapter;
        // Non-numeric data is ignored. For example, cloud 3 with local 5 unlocks 5, cloud 7 with
        // local 5 unlocks 7, and equal values do nothing.
        if (Int32.TryParse(data, out unlockedChapter)) {

            int localChapter = Game.GetUnlockedChapters(episode);
            if (unlockedChapter != localChapter) {
                Game.UnlockChapter(Mathf.Max(unlockedChapter, localChapter), false);
            }
        }
    }
    private static void HandleEpisodeUnlocking(Episode episodeToUnlock, string data) {
        int unlockedStatus;

        if (Int32.TryParse(data, out unlockedStatus)) {
            // Only the value 1 has an effect. Episode one takes no action, and episode two is
            // unlocked only if it is not unlocked already.
            if (unlockedStatus == 1) {
                switch (episodeToUnlock) {
                case Episode.EPISODE_ONE:
                    break;
                case Episode.EPISODE_TWO:
                    if (!Game.episodes[Episode.EPISODE_TWO].unlocked) {
                        Game.UnlockEpisode(Episode.EPISODE_TWO);
                    }
                    break;
                default:
                    Debug.LogError("Error: Unknown episode: " + episodeToUnlock.ToString() + " (Game)");
                    break;
                }
            }
        }
    }
}
