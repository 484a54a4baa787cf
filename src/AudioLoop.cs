/*
 * Drives a looping sound and a separate stop sound. Play starts the loop at a random pitch and
 * sample position, and Stop plays the stop sound only while the loop is playing, then stops the
 * loop.
 */
using UnityEngine;

public class AudioLoop : MonoBehaviour 
{
	[SerializeField] AudioSource loopSoundAudioSource;
	[SerializeField] AudioSource stopSoundAudioSource;

	[SerializeField] float loopPitchRand = 0.0f;
	[SerializeField] float stopPitchRand = 0.0f;
	
	/// <summary>
	/// These are the inspector pitches captured in Awake, and each random pitch is built from them.
	/// </summary>
	float loopSoundInitialPitch;
	float stopSoundInitialPitch;
	private void Awake()
	{
		if(loopSoundAudioSource != null)
		{
			loopSoundInitialPitch = loopSoundAudioSource.pitch;
		}
		
		if(stopSoundAudioSource != null)
		{
			stopSoundInitialPitch = stopSoundAudioSource.pitch;
		}
	}

	public void Play()
	{
		if(loopSoundAudioSource != null)
		{
			loopSoundAudioSource.pitch = Mathf.Pow(2, Mathf.Log(loopSoundInitialPitch, 2) + Mathf.Lerp(-loopPitchRand, loopPitchRand, Random.value));
			loopSoundAudioSource.Play();
			// This is set after Play so each start begins at a random point in the clip.
			loopSoundAudioSource.timeSamples = Random.Range(0, loopSoundAudioSource.clip.samples);
		}
	}
	
	public void Stop()
	{
		if(stopSoundAudioSource != null && loopSoundAudioSource != null && loopSoundAudioSource.isPlaying)
		{
			stopSoundAudioSource.pitch = Mathf.Pow(2, Mathf.Log(stopSoundInitialPitch, 2) + Mathf.Lerp(-stopPitchRand, stopPitchRand, Random.value));
			stopSoundAudioSource.Play();
		}
		
		if(loopSoundAudioSource != null)
		{
			loopSoundAudioSource.Stop();
		}
	}
}
