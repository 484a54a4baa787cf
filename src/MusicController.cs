/*
 * Plays all audio for one GameObject: the required AudioSource carries level ambience and one-shot
 * sounds, a second source added in Awake carries effects, and each named music track gets its own
 * source. PlayMusic creates or revives a Track by name and StopMusic marks it dead; Update ramps
 * each track's volume toward its target, restarts delayed tracks, and destroys faded-out ones.
 * Warp sets the game time FadeDone uses to pick the ambience, and the fade controller found in
 * Start drives its volume through Fading.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class MusicController : MonoBehaviour {
    /// <summary>
    /// State of one named music track: volume is the target level, while music.volume is the
    /// current level that Update moves toward it.
    /// </summary>
    private class Track
    {
        public AudioSource music = null;
        public float timeLeft;
        public float repeatDelay;
        public bool isAlive = true;
        public float volume = 0f;

        public Track(GameObject gameObject, string trackName, float newDelay, float newVolume, AudioClip clip = null)
        {
            isAlive = true;
            music = gameObject.AddComponent<AudioSource>();
            if (clip == null)
            {
                music.clip = Resources.Load(trackName) as AudioClip; //Set the clip to be played
            }
            else
            {
                music.clip = clip;
            }
            // If no clip was found the track stays in the dictionary with target volume zero and
            // never plays.
            if (music.clip == null)
            {
                return;
            }
            // A zero delay loops the clip seamlessly; otherwise it plays once and Update restarts
            // it on the timeLeft timer.
            music.loop = (newDelay == 0f) ? true : false;
            music.volume = 0f;
            repeatDelay = newDelay;
            volume = newVolume;
            // A 30 s clip with a 5 s delay restarts 35 s later.
            timeLeft = music.clip.length + repeatDelay;
            music.Play();
        }
    }

    const float VOLUME_SPEED = 1f;
    WarpController.GameTime gameTime;
    FadeController fadeController;
    private AudioSource sfxAudioSource;
    private Dictionary<string, Track> tracks = new Dictionary<string, Track>();

    void Awake()
    {
        // Kept apart from the required source so effects don't cut off the ambience.
        sfxAudioSource = gameObject.AddComponent<AudioSource>();
        sfxAudioSource.spatialBlend = 0f;
    }

	void Start() {
        GameObject fadeObject = GameObject.Find("fade");
        if (fadeObject)
        {
            fadeController = fadeObject.GetComponent<FadeController>();
       
            if (fadeController)
            {
                fadeController.AddFadeChangeListener(Fading);
            } else
            {
                Debug.LogError("Could not find FadeController component on fade object", this);
            }
        } else
        {
            Debug.LogError("Could not find fade object");
        }
	}

    void OnDestroy()
    {
        if (fadeController)
        {
            fadeController.RemoveFadeChangeListener(Fading);
        }
        tracks = null;
        fadeController = null;
    }

    void Update()
    {
        List<string> tracksToRemove = new List<string>();

        foreach (KeyValuePair<string, Track> entry in tracks)
        {
            Track track = entry.Value;
            string trackName = entry.Key;
            if (!track.isAlive)
            {
                // Min stops the volume at zero; at VOLUME_SPEED 1 a full-volume track fades out in
                // one second.
                track.music.volume -= Mathf.Min(track.music.volume, VOLUME_SPEED * Time.deltaTime);
                if (track.music.volume <= 0f)
                {
                    Destroy(track.music);
                    // Removal waits for the second loop because the dictionary can't change while
                    // it is being enumerated.
                    tracksToRemove.Add(trackName);
                }
            } else
            {
                float delta = track.volume - track.music.volume;
                // Clamping to |delta| prevents overshoot: target 0.6, current 0.2 and deltaTime
                // 0.1 give a step of 0.1, so the volume becomes 0.3.
                float amount = Mathf.Min(Mathf.Abs(delta), VOLUME_SPEED * Time.deltaTime);
                track.music.volume += amount * Mathf.Sign(delta);
                if (track.repeatDelay != 0f)
                {
                    track.timeLeft -= Time.deltaTime;
                    if (track.timeLeft <= 0f)
                    {
                        track.timeLeft = track.music.clip.length + track.repeatDelay;
                        track.music.Play();
                    }
                }
            }
        }

        foreach(string trackName in tracksToRemove)
        {
           tracks.Remove(trackName);
        }
    }

    public void Warp(WarpController.GameTime newGameTime) {
		gameTime = newGameTime;
		// Reapplied after FadeDone, so ambience swapped in for the other game time continues from
		// the same point instead of restarting.
		float musicTime = GetComponent<AudioSource>().time;
		FadeDone();
		GetComponent<AudioSource>().time = musicTime;
		GetComponent<AudioSource>().volume = 1.0f;
	}

	public void FadeDone() {
		GameObject levelObj = GameObject.Find("level");
		if (levelObj != null) {
			LevelAmbience ambience = levelObj.GetComponent<LevelAmbience>();
			
			if (ambience != null) {
				// FUTURE picks the future ambience and every other game time the past one; a null
				// clip stops the ambience.
				AudioClip clip = (gameTime == WarpController.GameTime.FUTURE) ?
					ambience.ambienceFuture : ambience.ambiencePast;

                if (clip != null) {
					if(clip != GetComponent<AudioSource>().clip) {	//Don't restart the track if you're returning to the current track

						GetComponent<AudioSource>().clip = clip;
						GetComponent<AudioSource>().Play();
                    }
				} else {
					GetComponent<AudioSource>().Stop();
				}
			}
		}
	}

	public void Fading(float percent) {
		// Inverse of the fade progress: percent 0.25 gives volume 0.75, and 1 silences the
		// ambience.
		GetComponent<AudioSource>().volume = 1-percent;
	}

	public void PlaySound(string soundName) {
		GetComponent<AudioSource>().PlayOneShot(Resources.Load(soundName) as AudioClip);
	}

	public void StopSound() {
		GetComponent<AudioSource>().Stop();
	}

    public void PlaySfx(string soundName, float initialVolume = 0.5f, float volumeRandomization = 0f, float pitchRandomization = 0f, float initialPitch = 1f)
    {
        sfxAudioSource.clip = Resources.Load(soundName) as AudioClip;
        sfxAudioSource.volume = initialVolume + UnityEngine.Random.Range(-volumeRandomization, volumeRandomization);
        // Pitch is randomized in octaves: with initialPitch 1 and pitchRandomization 1 the
        // exponent lies in [-1, 1], giving a pitch between 0.5 and 2.
        sfxAudioSource.pitch = Mathf.Pow(2f, Mathf.Log(initialPitch, 2) + Mathf.Lerp(-pitchRandomization, pitchRandomization, UnityEngine.Random.value));
        sfxAudioSource.Play();
    }

    public void PlayMusic(string trackName, float volume = 1f, float repeatDelay = 0f)
    {
        Track track = null;

        //Update the track if it exists
        if (tracks.TryGetValue(trackName, out track))
        {
            // An existing track is not restarted; Update fades it toward the new volume, also when
            // StopMusic had begun fading it out.
            track.isAlive = true;
            track.volume = volume;
            track.repeatDelay = repeatDelay;
            track.music.loop = (repeatDelay == 0f) ? true : false;
        } else
        {
            //Fade in the track if it doesn't exist
            track = new Track(gameObject, trackName, repeatDelay, volume);
            tracks.Add(trackName, track);
        }
    }

    /// <summary>
    /// The clip is used only when the track is new; an existing track keeps its current clip.
    /// </summary>
    public void PlayMusic(string trackName, AudioClip clip, float volume = 1f, float repeatDelay = 0f)
    {
        Track track = null;

        //Update the track if it exists
        if (tracks.TryGetValue(trackName, out track))
        {
            track.isAlive = true;
            track.volume = volume;
            track.repeatDelay = repeatDelay;
            track.music.loop = (repeatDelay == 0f) ? true : false;
        }
        else
        {
            //Fade in the track if it doesn't exist
            track = new Track(gameObject, trackName, repeatDelay, volume, clip);
            tracks.Add(trackName, track);
        }
    }

    public void StopMusic(string trackName = "")
    {
        // An empty name fades out every track; an unknown name is ignored.
        if (trackName == string.Empty)
        {
            foreach (var entry in tracks)
            {
                entry.Value.isAlive = false;
                entry.Value.volume = 0f;
            }
        } else
        {
            Track track = null;
            if (tracks.TryGetValue(trackName, out track))
            {
                track.isAlive = false;
                track.volume = 0f;
            }
        }
    }
}
