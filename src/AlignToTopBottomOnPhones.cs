/*
 * Keeps the object a set distance inside the top or bottom edge of the main orthographic camera
 * view on phone layouts, with AnimateDistance starting a glide that Update advances each frame.
 */
using UnityEngine;

public class AlignToTopBottomOnPhones : MonoBehaviour
{
	public enum Edge
	{
		Top = 1,
		Bottom = -1
	}
	
	public float distFromEdge = 0;
	
	public Edge edge = Edge.Top;
	
	private bool isAnimating;
	private float animationVal; // Additional variable so can update distFromEdge every frame while still interpolating similiar to Vector3.SmoohtDamp(*)
	private float speed = 8;
	private float targetDistFromEdge; // Pass to AnimateDistance(*)
	
	// Update is called once per frame
	public void Update () 
	{
		if (Camera.main == null)
		{
			return;
		}
		
		if (isAnimating)
		{
			// Steps at a fixed speed toward the target, and only the direction of the step depends
			// on the remaining gap.
			animationVal += Mathf.Sign(targetDistFromEdge - animationVal) * speed * Time.deltaTime;
			distFromEdge = animationVal;
			
			if (Mathf.Abs(targetDistFromEdge - distFromEdge) < 0.1f)
			{
				isAnimating = false;
				distFromEdge = targetDistFromEdge;
			}
		}
		
        // Edge is +1 or -1, so y = ±(orthographicSize − distFromEdge) + camera y. For example,
        // size 5 and distance 1 put the object 4 above the camera for Top.
        if(Game.LAYOUT == LayoutType.PHONE)
		    this.transform.position = new Vector3(this.transform.position.x, ((Camera.main.orthographicSize * (int)edge) - distFromEdge * (int)edge) + Camera.main.transform.position.y, this.transform.position.z);
	}
	
	public void AnimateDistance(float newDist)
	{
		if (distFromEdge != newDist)
		{
			animationVal = distFromEdge;
			targetDistFromEdge = newDist;
			isAnimating = true;
		}
	}
}
