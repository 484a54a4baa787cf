/*
 * Component that, on start, compares the game layout against the low-resolution layout type.
 */
using UnityEngine;

public class PhoneScale : MonoBehaviour {
	
	const float scale = 0.75f;
	
	public void Start () {
		if(Game.LAYOUT == LayoutType.RESOLUTION_LOW){
		}
	}
}
