using UnityEngine;

/// <summary>
/// Removes the continue button when no chapter has been started (no "CurrentChapter" stored).
/// </summary>
public class MenuContinueButtonScript : MonoBehaviour
{
    void Start()
    {
        // simples hack to determine a user who hasn't played the game yet
        // we're using PlayerPrefs because this will check both the android saved game and any locally saved game
        // this hack will not work if we are going to introduce a Save/Load game menu
        if(!Game.HasPlayedBefore)
            Object.Destroy(this.gameObject);
    }
}
