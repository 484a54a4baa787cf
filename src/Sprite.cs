using UnityEngine;

/// <summary>
/// This class has no behaviour: Start, Update and OnDrawGizmos are all empty.
/// </summary>
public class Sprite : MonoBehaviour {

	// Use this for initialization
	private void Start () {
	
	}
	
	// Update is called once per frame
	private void Update () {
	
	}
	
	private void OnDrawGizmos() {
    }
}
