/*
 * Switches the game between PAST and FUTURE. On the first Update it reads the saved game time and,
 * if FUTURE was stored, warps there instantly. Each Warp stops voice, resets dialogs, flips
 * gameTime and passes the new time to the MusicController on this object. A non-instant warp also
 * saves the new time, warps the hero and broadcasts Flash to child objects. Every warp then hides
 * the other era's layers from the main camera and from its CameraInput.
 */
using UnityEngine;


public class WarpController : MonoBehaviour
{
    //----------------------------------------------
    // Enums

    public enum GameTime
    {
        PAST,
        FUTURE,
    }


    //----------------------------------------------
    // Private member variables

    private GameTime gameTime;
    private int layerMask;
    private bool isInitialized = false;


    //----------------------------------------------
    // Game functions

    private void Start()
    {
    }

    private void Update()
    {
        if(!isInitialized)
        {
            // The flag is set first, so the saved-time check runs only once.
            isInitialized = true;

            if(PersistentData.GetInt(PersistentData.GAME_TIME) == (int)GameTime.FUTURE)
            {
                // gameTime starts at its default, PAST, so one flip reaches FUTURE. The instant
                // path skips saving because FUTURE is already stored.
                Warp(true);
            }
        }
    }

    //..............................................
    // Using a temporary flash effect

    public void Warp(bool instantaneous = false)
    {
        VoiceController.Stop();
        DialogController.Reset();
        // 1 minus the value swaps 0 and 1: PAST (0) becomes FUTURE (1), and the reverse.
        gameTime = (GameTime)(1 - (int)gameTime);
        GetComponent<MusicController>().Warp(gameTime);

        //If we're instantaneous, heros and colliders may not be able to update in time to displace on load
        if(!instantaneous)
        {
            PersistentData.SetInt(PersistentData.GAME_TIME, (int)gameTime);

            //..............................................
            // Reset the hero colliders
            GameObject hero = GameObject.Find("hero");
            // A non-instant warp requires an object named "hero" with a HeroController.
            hero.GetComponent<HeroController>().Warp();

            //..............................................
            // Reset the stage colliders
            this.BroadcastMessage("Flash");
        }

        //..............................................
        if(gameTime == GameTime.FUTURE)
        {
            // 256 and 4096 are the bits for layers 8 and 12; in the PAST branch, 512 and 8192 are
            // layers 9 and 13.
            layerMask = 256;
            layerMask += 4096;
        }
        else
        {
            layerMask = 512;
            layerMask += 8192;
        }

        // Inverting the mask shows every layer except the chosen two. In FUTURE this hides layers
        // 8 and 12; in PAST it hides 9 and 13.
        layerMask = ~layerMask;
        if(Camera.main != null)
        {
            Camera.main.cullingMask = layerMask;

            CameraInput cameraInput = Camera.main.GetComponent<CameraInput>();
            if(cameraInput != null)
            {
                cameraInput.setCollisionLayer(layerMask);
            }
        }
    }

    //----------------------------------------------
    // Helper functions

    public GameTime GetNextGameTime()
    {
        // Returns the other time, which is the one the next Warp call will switch to.
        if(gameTime == GameTime.PAST)
        {
            return GameTime.FUTURE;
        }
        else
        {
            return GameTime.PAST;
        }
    }

    //..............................................

    public GameTime GetGameTime()
    {
        return gameTime;
    }

}//END class WarpController
