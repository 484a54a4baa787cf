/*
 * Holds a music clip with a volume and a repeat delay. When Trigger is called, it hands them to
 * the MusicController on the main camera, naming the track with the clip's ToString text.
 */
using UnityEngine;

public class TriggerMusic : MonoBehaviour
{
    //----------------------------------------------
    // Public member variables

    public AudioClip  clip;
    public float      repeatDelay;
    public float      volume = 1;


    //----------------------------------------------
    // Game functions

    public void Trigger()
    {
        if (clip != null)
        {
            // This requires a main camera that has a MusicController; otherwise the call throws.
            Camera.main.GetComponent<MusicController>().PlayMusic(clip.ToString (), clip, volume, repeatDelay);
        }
    }

    //..............................................

    public void OnDestroy ()
    {
        clip = null;
    }
}//END class TriggerMusic
