/*
 * Plays several audio sources, each scheduled on the DSP clock after its own delay, with a random
 * pitch, and moves through the sources round-robin across calls.
 */
using UnityEngine;

public class DelayedAudioTrigger : MonoBehaviour
{
  [SerializeField] private AudioSource[] audioSources;
  private ClickableObject[] clickableObjects;
  [SerializeField] private float[] delays;
  [SerializeField] private float pitchRand;

  private float initialPitch;
  private int currentAudioSourceIndex = 0;

  private void Awake()
  {
    clickableObjects = new ClickableObject[audioSources.Length];
    for (int i=0;i<audioSources.Length;++i)
    {
      if (audioSources[i] != null)
      {
        // Every source shares the pitch of the last non-null one.
        initialPitch = audioSources[i].pitch;
        clickableObjects[i] = audioSources[i].GetComponent<ClickableObject>();
      }
    }
  }

  public void Play()
  {
    for (int i=0;i<delays.Length;++i)
    {
      if(audioSources[currentAudioSourceIndex] != null)
      {
        // Sources on a disabled ClickableObject are skipped, but the index still advances.
        if (clickableObjects[currentAudioSourceIndex] == null || !clickableObjects[currentAudioSourceIndex].disabled)
        {
          // The offset is in octaves: with initial pitch 1 and pitchRand 1, the pitch ranges from
          // 0.5 to 2.
          audioSources[currentAudioSourceIndex].pitch = Mathf.Pow(2.0f, Mathf.Log(initialPitch, 2.0f) + Mathf.Lerp(-pitchRand, pitchRand, Random.value));
          audioSources[currentAudioSourceIndex].PlayScheduled(AudioSettings.dspTime + delays[i]);
        }
      }
      currentAudioSourceIndex = (currentAudioSourceIndex+1) % audioSources.Length;
    }
  }
}
