/*
 * Holds the object at a fixed horizontal offset from the main camera, taking its starting x as the
 * offset. Its y and z are left unchanged.
 */
using UnityEngine;

public class KeepFixed : MonoBehaviour {
	private float offset;

	public void Start()
	{
		offset = transform.position.x;
	}

	public void Update()
	{
		//Calculate the new position with constant y and z
		if (Camera.main != null ) {
			float cameraX = Camera.main.transform.position.x;
			transform.position = new Vector3( cameraX + offset, transform.position.y, transform.position.z);
		}
	}
}
