/*
 * Plays the attached AudioSource's assigned clip once each time PlaySound is called.
 */
using UnityEngine;

public class HotelSoundController : MonoBehaviour {

	public void PlaySound()
	{
		AudioSource audio = GetComponent<AudioSource>();
		audio.PlayOneShot(audio.clip);
	}
}
