/*
 * Plays voice and emotion audio through one persistent VoiceController. Play2DSound and
 * Play3DSound stop the current voice, place the shared instance, then load a clip from Resources
 * into its AudioSource, storing an optional callback, delay and bool. Update polls the source each
 * frame. When playback ends and a callback is set, it waits callbackDelay seconds, then calls the
 * callback with the stored bool, but only if the source still holds the clip recorded at play
 * time. Emotion sounds use a separate AudioSource with no callback. Awake keeps the first instance
 * across scene loads and destroys later ones.
 */
using System;
using UnityEngine;

public class VoiceController : MonoBehaviour
{
    //----------------------------------------------
    // Private member variables

    private static VoiceController instance = null;
    /// <summary>
    /// True from PlaySound until Update sees the AudioSource stopped.
    /// </summary>
    private bool IsPlaying { get; set; }
    private Action<bool> FinishedPlayingCallback { get; set; }
    private bool isWaitingToCallCallback = false;
    private bool callbackParameter = false;
    private float callbackDelay = 0;
    private string ClipName { get; set; }
    /// <summary>
    /// Set when the stop is detected; callbackDelay is measured from this time.
    /// </summary>
    private float finishedPlayingTime = 0;


    //----------------------------------------------
    // Inspector settings
    [SerializeField]
    private AudioSource emotionAudioSource;


    //----------------------------------------------
    // Private member variables

    /// <summary>
    /// Manages all voice or dialogue related audio files
    /// </summary>
	private static VoiceController Instance
	{
		get
		{
			if(instance == null)
			{
				// The instance is looked up lazily and cached. Unity's == null is also true for a
				// destroyed object, so a destroyed cached instance is looked up again.
				instance = (VoiceController)FindObjectOfType(typeof(VoiceController));
			}
			
			return instance;
		}

		set
		{
			instance = value;
		}
	}


    //----------------------------------------------
    // Static functions

    public static void Stop()
    {
        if(Instance)
        {
            Instance.GetComponent<AudioSource>().Stop();
            // Reset clears the callback, so a stopped voice never calls its callback.
            Instance.Reset();
        }
    }


    //----------------------------------------------
    // Callback functions

    /// <summary>
    /// Plays the emotion sound for the specified
    /// character, in the specified category, with
    /// two trailing digits in the file name
    /// </summary>
    public static void PlayEmotion(string character, string category, int number)
    {
        if(Game.DISABLE_EMOTION_SOUNDS)
        {
            return;
        }

        string filename = "audio." + Game.GetSelectedLanguageInfo().code;
        filename += ".emotion." + character;
        filename += "." + category;
        // Pads to two digits: 7 becomes "07" and 12 stays "12".
        filename += "." + (number < 10 ? "0" : string.Empty) + number;
        // With number 7 this loads "audio.<code>.emotion.<character>.<category>.07", where code is
        // the selected language code.
        AudioClip clip = Resources.Load(filename) as AudioClip;

        if(Game.DEBUG_BUILD)
        {
            Debug.Log("(" + typeof(VoiceController) + ") - PlayEmotion: \"" + filename + " => File found? " + (clip != null ? "Yes!" : "No!"), Instance ? Instance.gameObject : null);
        }

        if(Instance && Instance.emotionAudioSource)
        {
            Instance.emotionAudioSource.clip = clip;
            Instance.emotionAudioSource.Play();
        }
    }

    //..............................................

    public static bool Play3DSound(string filename, Vector3 pos, float newCallbackDelay = 0, 
        Action<bool> callback = null, bool param = false)
    {
        if(Game.DISABLE_VOICE_SOUNDS)
        {
            return false;
        }

        // Stopping first clears any pending callback from the previous sound before the new one is
        // stored.
        Stop();
        // Unlike Stop, this uses Instance without a null check, so a VoiceController must exist.
        Instance.transform.position = pos;
        return Instance.PlaySound(filename, newCallbackDelay, callback, param);
    }

    //..............................................

    public static bool Play2DSound(string filename, float newCallbackDelay = 0, 
        Action<bool> callback = null, bool param = false)
    {
        if(Game.DISABLE_VOICE_SOUNDS)
        {
            return false;
        }

        Stop();
        // 2D voices always play from the fixed point (0, 0, 80).
        Instance.transform.position = new Vector3(0, 0, 80f);

        return Instance.PlaySound(filename, newCallbackDelay, callback, param);
    }


    //----------------------------------------------
    // Setup functions

    protected void Awake()
    {
        // More than one means this player arrived with a reloaded scene, so it removes itself and
        // the existing one stays.
        if(FindObjectsOfType(typeof(VoiceController)).Length > 1)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
    }


    //----------------------------------------------
    // Game functions


    private void Update()
    {
        if(IsPlaying)
        {
            if(!GetComponent<AudioSource>().isPlaying)
            {
                // With no callback, the state is cleared at once. With a callback, playback
                // switches to a waiting phase handled by the else branch on later frames.
                if(FinishedPlayingCallback != null)
                {
                    IsPlaying = false;
                    finishedPlayingTime = Time.time;
                    isWaitingToCallCallback = true;
                }
                else
                {
                    Reset();
                }
            }
        }
        else if(isWaitingToCallCallback && (Time.time - finishedPlayingTime > callbackDelay))
        {
            // For example, with a 0.5 s delay and a stop detected at time 10.0, this runs on the
            // first frame after 10.5.
            isWaitingToCallCallback = false;
            //This prevents us from calling a callback that we shouldn't (if the player re-clicks on the head to play, for instance)
            if(GetComponent<AudioSource>().clip.name == ClipName)
            {
                if(FinishedPlayingCallback != null)
                {
                    // The callback is copied before Reset clears it. Resetting first means a
                    // callback that starts a new sound keeps that sound's state.
                    Action<bool> callback = FinishedPlayingCallback;
                    Reset();
                    callback(callbackParameter);
                }
                else
                {
                    Reset();
                }
            }
        }
    }

    protected bool PlaySound(string filename, float newCallbackDelay = 0,
        Action<bool> callback = null, bool param = false)
    {
        // The static callers run this on Instance, so this object and Instance are the same.
        AudioClip clip = Resources.Load(filename) as AudioClip;

        if(Game.DEBUG_BUILD)
        {
            Debug.Log("(" + this.GetType() + ") - Play: \"" + filename + "\" => Delay:" + newCallbackDelay + " => File found? " + (clip != null ? "Yes!" : "No!"), this.gameObject);
        }

        if(clip != null && Instance)
        {
            Instance.GetComponent<AudioSource>().clip = clip;
            Instance.ClipName = clip.name;
            Instance.callbackDelay = newCallbackDelay;
            Instance.FinishedPlayingCallback = callback;
            Instance.callbackParameter = param;

            Instance.GetComponent<AudioSource>().Play();
            Instance.IsPlaying = true;
            // Returns true only when the clip loaded and a callback was given.
            return FinishedPlayingCallback != null; //Will return false if there's no callback
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Clears only the playback and callback state; it does not stop the AudioSource, which Stop
    /// does.
    /// </summary>
    protected void Reset()
    {
        IsPlaying = false;
        isWaitingToCallCallback = false;
        FinishedPlayingCallback = null;
    }
    
}//END class VoiceController
