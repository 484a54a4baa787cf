/*
 * Turns the object in discrete jumps around its local up axis, after tilting it 90 degrees about
 * X.
 */
using UnityEngine;

public class Spinner : MonoBehaviour {

	private float passedTime;
	private float stepsInDegrees;

	[SerializeField] private int steps = 8;
	[SerializeField] private float secondsPerStep = 0.05f;

	public void Update() {
		stepsInDegrees = 360f / steps;
		passedTime += Time.deltaTime;
		// Truncating holds each angle for secondsPerStep; with 8 steps the object jumps 45 degrees
		// at a time.
		int stepsPassed = (int) (passedTime / secondsPerStep);
		transform.rotation = Quaternion.AngleAxis(90f, Vector3.right) * Quaternion.AngleAxis(stepsPassed * stepsInDegrees, Vector3.up);

	}
}
