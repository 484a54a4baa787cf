/*
 * Plays the attached AudioSource each time the configured key is pressed.
 */
using UnityEngine;

public class AudioTester : MonoBehaviour 
{
	public KeyCode keyCode = KeyCode.Z;
	
	private void Update()
	{
		if(Input.GetKeyDown(keyCode))
		{
			GetComponent<AudioSource>().Play();
		}
	}
}
