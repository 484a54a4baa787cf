using UnityEngine;

public class FollowHero : MonoBehaviour {

	private GameObject hero;
	
	// Use this for initialization
	void Start () {
		hero = GameObject.Find ("hero");
	}
	
	// Update is called once per frame
	void Update () {
		// While "hero" is missing, the lookup is retried every frame.
		if (hero == null) {
			hero = GameObject.Find("hero");
			return;
		}
		
		// Only the x position follows the hero; y and z keep the camera's own values.
		transform.position = new Vector3(hero.transform.position.x, transform.position.y, transform.position.z);
	}
}
