/*
 * Plays the attached AudioSource at corePitch shifted by a random amount of up to ±pitchRand
 * octaves, chosen in log2 space.
 */
using UnityEngine;

public class AnimationAudioTrigger : MonoBehaviour 
{
	[SerializeField] float pitchRand = 0.0f;
	[SerializeField] float corePitch = 1.0f;
	
	public void PlayAudio()
	{
		if (GetComponent<AudioSource>())
		{
			GetComponent<AudioSource>().pitch = Mathf.Pow(2, Mathf.Log(corePitch, 2) + Mathf.Lerp(-pitchRand, pitchRand, Random.value));   
			GetComponent<AudioSource>().Play();
		}
	}
}
