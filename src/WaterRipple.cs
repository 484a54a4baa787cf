/*
 * Removes a ripple object once its ClickableAnimation stops playing. If the object has no such
 * animation, it logs a message and destroys itself at Start.
 */
using UnityEngine;

public class WaterRipple : MonoBehaviour
{
    //----------------------------------------------
    // Private member variables

    private ClickableAnimation anim;


    //----------------------------------------------
    // Game functions
    void Start()
    {
        anim = GetComponent<ClickableAnimation>();

        if(anim == null)
        {
            Debug.Log("No ClickableAnimation on WaterRipple");
            Destroy(this.gameObject);
            // Destroy takes effect at the end of the frame, so disabling the component stops
            // Update from using the null anim before then.
            enabled = false;
        }
    }

    //..............................................

    void Update()
    {
        if(!anim.IsPlaying())
        {
            Destroy(this.gameObject);
        }
    }

}//END class WaterRipple
