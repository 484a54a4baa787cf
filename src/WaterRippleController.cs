/*
 * Spawns a ripple prefab at this object's position each time it has moved more than THRESHOLD
 * along x since the last ripple.
 */
using UnityEngine;

public class WaterRippleController : MonoBehaviour
{
    private const float THRESHOLD = 1.5f;


    //.............................................
    // Prefabs
    [SerializeField]
    private GameObject waterRipplePrefab;

    private float xPos;


    //----------------------------------------------
    // Level start functions
    void Start()
    {
        xPos = this.transform.position.x;
    }


    //----------------------------------------------
    // Game functions
    void Update()
    {
        // Only horizontal movement counts. For example, with the last ripple at x = 0, a move to x
        // = 1.6 spawns one.
        if(Mathf.Abs(xPos - this.transform.position.x) > THRESHOLD)
        {
            GameObject ripple = Instantiate(waterRipplePrefab);
            ripple.transform.position = this.transform.position;

            // The reference resets only when a ripple spawns, so a jump of 5 units in one frame
            // produces a single ripple.
            xPos = this.transform.position.x;
        }
    }

}//END class WaterRippleController
