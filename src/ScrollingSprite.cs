/*
 * Moves the object along x at scrollingSpeed units per second, and once it passes the camera's
 * half-width edge in its direction of travel, jumps it back by offset so the tiles wrap around.
 */
using UnityEngine;

public class ScrollingSprite : MonoBehaviour {
	float offset;
	public float scrollingSpeed = 5f;
	public int numTilesToJump = 4;

	// Use this for initialization
	void Start(){
		// With the default 4 tiles, offset is 4 × 51.1 = 204.4 units.
		offset = (float)numTilesToJump * 51.1f;
	}
	// Update is called once per frame
	void Update () {
		transform.Translate(Vector3.right*scrollingSpeed*Time.deltaTime);
		if (scrollingSpeed > 0){
			if (transform.position.x - this.GetComponent<Renderer>().bounds.extents.x > Camera.main.orthographicSize * Camera.main.aspect)
				transform.Translate(Vector3.right * -offset);
		}
		else{
			if (transform.position.x + this.GetComponent<Renderer>().bounds.extents.x < -(Camera.main.orthographicSize * Camera.main.aspect))
				transform.Translate(Vector3.right * (offset));
		}
	
	}
}
