using UnityEngine;

/*
 * AudioController keeps audio components sane.
 * 
 * */

public class AudioController : MonoBehaviour
{
    public enum SoundStartType
    {
        RESTART = 0,
        CONTINUE_BASED_ON_ELAPSED_TIME
    }

    [SerializeField]
    private float repeatDelay;
    [SerializeField]
    private SoundStartType startingType;
    [SerializeField]
    private bool playOnAwake;
    [SerializeField]
    private float startDelay;

    private float defaultVolume;

	private bool isLooping;
    private float repeatTime;
    private WarpController warp;
    private WarpController.GameTime volumeSetFor;
    //keep track of the layer the sound is on to stop it on fast warps
    //prevent the sound from fading in the wrong direction during a warp
    private bool inFuture = true;
    private bool inPast = true;
    //the percentage of black, which controls the volume of the audio source
    private float fade = 1.0f;

    //by default, use the built-in fade controller
    private bool shouldFade = true;
    public bool ShouldFade
    {
        get
        {
            return shouldFade;
        }
        set
        {
            shouldFade = value;
        }
    }

    public void Awake()
    {
        // Without a clip nothing is set up; warp stays null, so volume is never changed by
        // timeline.
        if(GetComponent<AudioSource>().clip == null)
        {
            return;
        }

        if(Camera.main != null)
        {
            warp = Camera.main.GetComponent<WarpController>();
        }

        //determine which timeline this object sound should be heard on
        inPast = gameObject.layer == 0 || gameObject.layer == 8;
        inFuture = gameObject.layer == 0 || gameObject.layer == 9;

        //get volume from editor
        defaultVolume = GetComponent<AudioSource>().volume;
        // Starts silent; the volume is restored by SetVolume or Fading once the timeline is known.
        GetComponent<AudioSource>().volume = 0.0f;

		isLooping = GetComponent<AudioSource>().loop;
        //if looping, set up time until the next loop to add the correct amount of delay
        if(isLooping)
        {
            if (repeatDelay > 0.0f)
            {
                //turn off editor repeat since we need to control that via a delay
                GetComponent<AudioSource>().loop = false;

                repeatTime = GetComponent<AudioSource>().clip.length + repeatDelay;
            }
        }
    }

    public void Start()
    {
        if(warp != null)
        {
            //force the audio source to update volume properly
            volumeSetFor = WarpController.GameTime.PAST;
            if (warp.GetGameTime() == WarpController.GameTime.PAST)
            {
                volumeSetFor = WarpController.GameTime.FUTURE;
            }
            SetVolume();
        }

        //hook into the fade controller so that sound perfectly synchronizes with tranisition
        GameObject fadeObj = GameObject.Find("fade");
        if(fadeObj)
        {
            FadeController fader = fadeObj.GetComponent<FadeController>();
            if(fader)
            {
                // The same Fading delegate must be removed in OnDestroy, or the fader keeps
                // calling a destroyed component.
                fader.AddFadeChangeListener(Fading);
            }
            else if(Game.DEBUG_BUILD)
            {
                Debug.Log("Could not find FadeController component on fade object");
            }
        }
        else if(Game.DEBUG_BUILD)
        {
            Debug.Log("Could not find fade object");
        }
    }

    public void OnDestroy()
    {
        warp = null;

        GameObject fadeObj = GameObject.Find("fade");
        if (fadeObj != null)
        {
            FadeController fader = fadeObj.GetComponent<FadeController>();
            if (fader != null)
            {
                fader.RemoveFadeChangeListener(Fading);
            }
            else if (Game.DEBUG_BUILD)
            {
                Debug.Log("Could not find FadeController component on fade object", this);
            }
        }
        else
        {
            //most objects will not reach this point because they also are destroyed along with the level
        }
    }

    public void Update()
    {
        SetVolume();

        // While a start delay or playOnAwake is pending, the rest of Update is skipped, including
        // background restarts and repeats.
        if(startDelay > 0.0f || playOnAwake)
        {
            startDelay -= Time.deltaTime;
            if(startDelay <= 0.0f)
            {
                startDelay = 0.0f;

                if (GetComponent<AudioSource>().enabled)
                {
                    GetComponent<AudioSource>().Play();
                }

                playOnAwake = false;
            }

            return;
        }

        //need to play background music on a per-update basis
        if (tag == "BACKGROUND" && !GetComponent<AudioSource>().isPlaying && GetComponent<AudioSource>().clip != null)
        {
            // Works out where in the track the music would be if it had played since startup,
            // scaled by pitch.
            float timeThroughTrack = Time.time * GetComponent<AudioSource>().pitch;

            // Example: 130 s through a 60 s track gives 2 plays and a wrapped time of 10 s.
            int numberOfTimesPlayed = (int)(timeThroughTrack / GetComponent<AudioSource>().clip.length);

            float wrappedTime = timeThroughTrack - numberOfTimesPlayed * GetComponent<AudioSource>().clip.length;
            
            if (startingType == SoundStartType.CONTINUE_BASED_ON_ELAPSED_TIME)
            {
                GetComponent<AudioSource>().time = wrappedTime;
            }

            GetComponent<AudioSource>().Play();
        }

        //need to add a delay between repeats
        repeatTime -= Time.deltaTime;
        if(isLooping && repeatTime <= 0.0f)
        {
            if (repeatDelay > 0.0f)
            {
                repeatTime = GetComponent<AudioSource>().clip.length + repeatDelay;

                GetComponent<AudioSource>().Play();
            }
        }
    }

    /// <summary>
    /// Fading the specified percent.
    /// </summary>
    /// <param name="percent">Percent. ranges from 0-1</param>
    public void Fading(float percent)
    {
        if (!ShouldFade)
        {
            return;
        }

        // percent is how black the screen is, so 0.25 black leaves 0.75 of defaultVolume.
        fade = 1.0f - percent;

        // With no warp controller the sound is treated as heard on every timeline.
        if (warp == null ||
            (warp.GetGameTime() == WarpController.GameTime.FUTURE && inFuture ||
            warp.GetGameTime() == WarpController.GameTime.PAST && inPast))
        {
            // Only play sound if the sound should be heard on this timeline
            GetComponent<AudioSource>().volume = (defaultVolume * fade);
        }
        else
        {
            GetComponent<AudioSource>().volume = 0;
        }
    }

    public void PlayOneShotSound()
    {
        GetComponent<AudioSource>().PlayOneShot(GetComponent<AudioSource>().clip);
    }

    public void Play(bool isLoading = false)
    {
		// While loading, only looping sounds start, so one-shot sounds do not fire during level
		// load.
		if (!isLoading || isLooping)
		{
	        GetComponent<AudioSource>().enabled = true;
	        if (startingType == SoundStartType.CONTINUE_BASED_ON_ELAPSED_TIME)
	        {
	            // Sets the playback position from game time, wrapped into the clip length.
	            GetComponent<AudioSource>().time = Time.time % GetComponent<AudioSource>().clip.length;
	        }
	        GetComponent<AudioSource>().Play();
		}
    }

    public void Stop()
    {
        GetComponent<AudioSource>().Stop();
    }

    /// <summary>
    /// Applies volume only once per timeline change; fade updates between changes come through
    /// Fading.
    /// </summary>
    private void SetVolume()
    {
        // Set volume levels on warps after warping is done.
        if (warp == null)
        {
            return;
        }

        //detect time change, and set volume
        //assign the number of the timeline we've switched to so we only do this once per warp change
        if (volumeSetFor == WarpController.GameTime.PAST && //if it currently is set to past world
			warp.GetGameTime() == WarpController.GameTime.FUTURE) //and warp is in the future
        {
            volumeSetFor = WarpController.GameTime.FUTURE;
            // Only play sound if the sound should be heard on this timeline
            if (inFuture)
            {
                GetComponent<AudioSource>().volume = (defaultVolume * fade);
            }
            else
            {
                GetComponent<AudioSource>().volume = 0;
            }
        }
        else if (
			volumeSetFor == WarpController.GameTime.FUTURE && //if it currently is set to the future world
			warp.GetGameTime() ==  WarpController.GameTime.PAST) //and warp is in the past
        {
            volumeSetFor = WarpController.GameTime.PAST;
            // Only play sound if the sound should be heard on this timeline
            if (inPast)
            {
                GetComponent<AudioSource>().volume = (defaultVolume * fade);
            }
            else
            {
                GetComponent<AudioSource>().volume = 0;
            }
        }
    }
}
