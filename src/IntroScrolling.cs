/*
 * Moves a set of objects sideways each physics step by per-object speeds, and wraps any object
 * whose left edge passes x = 53 back to its starting x minus 150 and half its width.
 */
using UnityEngine;

public class IntroScrolling : MonoBehaviour {

    public GameObject[] scrollingObjects;
    /// <summary>
    /// Indexed in step with scrollingObjects, so it needs at least as many entries.
    /// </summary>
    public float[] scrollingSpeed;
    private float[] initialPosX;
    private float leftMargin = 53;
    private float offset = 150.0f;
    
    
    public void OnDestroy() {        
        scrollingObjects = null;     
    }        
        
    void Start () {
	    initialPosX = new float[scrollingObjects.Length];
        int i = 0;
        foreach (GameObject go in scrollingObjects) {
            initialPosX[i] = go.transform.position.x;
            i++;
        }
	}
    
    void FixedUpdate () {
        int i = 0;
        foreach (GameObject go in scrollingObjects) {
            go.transform.position = new Vector3(go.transform.position.x + scrollingSpeed[i], go.transform.position.y, go.transform.position.z);
            if ((go.transform.position.x - go.GetComponent<Renderer>().bounds.size.x / 2.0f) > leftMargin) {
                Debug.Log("Moving object left...");
                // Example: an object that started at x 0 with width 20 wraps to x -160.
                go.transform.position = new Vector3((initialPosX[i] - (offset + go.GetComponent<Renderer>().bounds.size.x / 2.0f)), go.transform.position.y, go.transform.position.z);
            }
            i++;
        }
        
	}
}
