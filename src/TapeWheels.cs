/*
 * Alternates a prop between spinning and resting. While spinning it shows its original texture and
 * plays its animation for spinTime seconds. While resting it shows the tape texture, stops the
 * animation and takes a random tilt for pauseTime seconds. Update counts elapsed time and flips
 * the state once the count exceeds the current limit.
 */
using UnityEngine;

public class TapeWheels : MonoBehaviour {

	public Texture tape;//texture showing that the prop is turned off
	public float spinTime;//the time the prop is spinning
	public float pauseTime;//the time the prop is turned off

	protected Texture originalTexture;//the original texture of the prop
	protected float timePassed;//keeps track of spinning/not spinning time passed
	protected float timeToCheck;//used to determine whether the prop should be spinning or not
	protected bool isSpinning;

	//initialize
	void Start () {
		timePassed = 0f;
		isSpinning = true;//the prop is spinning when it comes to the scene
		timeToCheck = spinTime;//the prop should pass this amount of time before turning state
		// Read before Update can swap textures; without it the spinning look could not be
		// restored.
		originalTexture = GetComponent<Renderer>().material.mainTexture;
	}

	//measure the time that has passed since turning to the current state
	void Update () {
		//if it should stop/spin
		if (timePassed > timeToCheck) {
			//if it's spinning
			if (isSpinning) {
				//change the texture to 'turned off' texture, stop the wheels spinning
				GetComponent<Renderer>().material.mainTexture = tape;
				GetComponent<Animation>().Stop ();

				//set the conditions to determine the end-point for the upcoming state
				timeToCheck = pauseTime;

				//set different rotation to the wheels
				transform.eulerAngles = new Vector3(Random.Range(0f, 90f), 90f, 90f);
			}
			//if it's not spinning
			else {
				//restore original texture, make the wheels spin
				GetComponent<Renderer>().material.mainTexture = originalTexture;
				GetComponent<Animation>().Play ();

				//set the conditions to determine the end-point for the upcoming state
				timeToCheck = spinTime;
			}

			//reset the time passed, switch isSpinning to the opposite
			timePassed = 0f;
			// The flipping frame still adds its deltaTime below, so each new phase starts with one
			// frame already counted.
			isSpinning = !isSpinning;
		}

		//add to the time that has passed
		timePassed += Time.deltaTime;
	}
}
