/*
 * Keeps the object a set horizontal distance from an edge of the main orthographic camera's view
 * and follows the camera every frame. AnimateDistance changes that distance either at once or over
 * later Update calls.
 */
using UnityEngine;

public class AlignToEdge : MonoBehaviour {

	public enum Edge {
		/// <summary>
		/// Each value is a sign multiplied into Update's x: with orthographicSize 5, aspect 1.5 and
		/// distFromEdge 1, a value of 1 gives 7.5 - 1 = 6.5 right of the camera, and -1 gives -6.5.
		/// </summary>
		Left = 1,
		Right = -1
	};

	public Edge edge = Edge.Left;
	public float distFromEdge;

	private bool isAnimating;
	private float animationVal;
	private float targetDistFromEdge;

	private float speed = 8;

	public void Update()
	{
		if( Camera.main == null )
		{
			return;
		}

		//Interpolate the distance from the edge if animating
		if (isAnimating)
		{
			// Steps toward the target at a fixed speed in whichever direction it lies, stops once
			// within 0.1, and then snaps to the exact target.
			animationVal += Mathf.Sign(targetDistFromEdge - animationVal) * speed * Time.deltaTime;;
			distFromEdge = animationVal;
			if (Mathf.Abs(targetDistFromEdge - distFromEdge) < .1f)
			{
				isAnimating = false;
				distFromEdge = targetDistFromEdge;
			}
		}

		//Calculate the new position with constant y and z
		transform.position = new Vector3(Camera.main.orthographicSize * Camera.main.aspect * (int) edge - distFromEdge * (int) edge + Camera.main.transform.position.x, transform.position.y, transform.position.z);
	}

	public void AnimateDistance(float newDist, bool moveImmediately)
	{
		if (distFromEdge != newDist)
		{
			if (moveImmediately)
			{
				distFromEdge = newDist;
			}else
			{
				animationVal = distFromEdge;
				targetDistFromEdge = newDist;
				isAnimating = true;
			}
		}
	}
}
