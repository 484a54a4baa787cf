using UnityEngine;

/// <summary>
/// Helper script that delays the playing of an AudioClip until after the specified amount of time,
/// a good example of usage is for creating background ambience.
/// </summary>
public class PlayDelayedAudio : MonoBehaviour {

	/// <summary>
	/// The delay, in seconds.
	/// </summary>
	public float delay = 5.0f;

	/// <summary>
	/// The AudioClip to Play and its volume.
	/// </summary>
	public AudioClip clip;
	public float volume = 1.0f;

	/// <summary>
	/// Optional time delay between repeating the clip's playing
	/// </summary>
	public float repeatDelay;

	private float timeLeft;
	private const float GAUGE_WIDTH = 10.0f;
	private const float GAUGE_HEIGHT = 2.0f;
	private const float SAVE_BUFFER = 1.0f;
	
	// Use this for initialization
	protected void Start () {
		// The countdown starts from delay once, in Start.
		timeLeft = delay;
	
	}
	
	// Update is called once per frame
	protected void Update () {
		
		timeLeft -= Time.deltaTime;
		if(timeLeft <= 0.0f){
			// The sound plays through the AudioController on this GameObject, which must be
			// present. Disabling the component then stops Update, so playback starts once.
			GetComponent<AudioController>().Play(false);
			
			enabled = false;
		}
	}
	
	private void OnDrawGizmos(){
		Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 0.2f);
		Gizmos.DrawCube(new Vector3(transform.position.x, transform.position.y, transform.position.z),
			new Vector3(GAUGE_WIDTH, GAUGE_HEIGHT, 0.0f));
		
		Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 0.5f);
		// The green bar shrinks from full width to zero as the countdown runs. With delay 5 and 2
		// s left, the width is 4.
		Gizmos.DrawCube(new Vector3(transform.position.x, transform.position.y, transform.position.z + 0.1f),
			new Vector3((timeLeft/delay) * GAUGE_WIDTH, GAUGE_HEIGHT, 0.0f));
	}
}
