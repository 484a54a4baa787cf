/*
 * Each frame pins this object to the camera's left or right edge, with the side chosen by the sign
 * of its x scale.
 */
using UnityEngine;

public class EdgeFade : MonoBehaviour {
	public void Update() {
		transform.position = new Vector3(Camera.main.orthographicSize * Camera.main.aspect * Mathf.Sign(transform.localScale.x) - (GetComponent<Renderer>().bounds.extents.x * Mathf.Sign(transform.localScale.x)), transform.position.y, transform.position.z);
	}
}
