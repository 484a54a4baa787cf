/*
 * A clickable countdown that fires its comment and commands when it runs out. Time counts down
 * from duration, or from a remaining time saved earlier, but only while the timer is enabled and
 * in a valid game time. At zero it deactivates and calls Select. Select sends "Trigger" to sibling
 * components and calls DoComment. DoAction marks the timer DISABLED in PersistentData and runs its
 * commands. If the timer is still running when it is stopped or destroyed, it saves the time left
 * plus a buffer, and Awake reads that value back next time.
 */
using UnityEngine;


public class TriggerTimer : ClickableObject
{
    //----------------------------------------------
    // Private member variables

    private float timeLeft = 0;


    //----------------------------------------------
    // Private constants

    private const float GAUGE_WIDTH = 10.0f;
    private const float GAUGE_HEIGHT = 2.0f;
    /// <summary>
    /// Added to the time left when saving, so 2.3 s left is stored as 2.8 s.
    /// </summary>
    private const float SAVE_BUFFER = 0.5f;


    //----------------------------------------------
    // Public member variables

    //..............................................
    // Inspector settings

    public float duration = 5;


    //----------------------------------------------
    // Setup functions

    protected override void Awake()
    {
        base.Awake();


        //..............................................
        // Get the duration from the previous save file
        float newDuration = PersistentData.GetFloat(this.name + "_duration_left");
        // A stored value of 0 or less keeps the inspector duration.
        if(newDuration > 0)
        {
            duration = newDuration;
        }

        //.............................................
        type = ClickableType.timer;
    }


    //----------------------------------------------
    // Level start functions

    protected override void Start()
    {
        base.Start();

        //..............................................
        // Start the timer
        timeLeft = duration;

        //..............................................
        // Deactivate the game object automatically if it's disabled
        if(!this.disabled && duration <= 0)
        {
            // An enabled timer whose duration is 0 or less is deactivated at once, without calling
            // Select.
            Deactivate();
        }
    }


    //----------------------------------------------
    // Deactivate functions

    public override void Activate(bool isLoading = false)
    {
        base.Activate(isLoading);

        // Reactivating restarts the full duration, which may be a value loaded in Awake.
        timeLeft = duration;
    }

    public override void Deactivate(bool isLoading = false)
    {
        base.Deactivate(isLoading);
    }

    //..............................................
    // When changing scenes, save the current timer

    public void SaveAndStop()
    {
        if(!this.disabled)
        {
            Deactivate();
            // For example, with 1.2 s left this stores 1.7 under the timer's name plus
            // "_duration_left".
            PersistentData.SetFloat(this.name + "_duration_left", timeLeft + SAVE_BUFFER);
        }

    }

    //Callback from Level/SpriteController
    public override void OnDestroy()
    {
        if(!disabled)
        {
            SaveAndStop();
        }
    }


    //----------------------------------------------
    // Game functions

    protected override void Update()
    {
        base.Update();

        //..............................................
        // Handle timer logic
        if(!this.disabled)
        {
            //..............................................
            // Warp timers only subtract when in the correct time dimension, or if they're both time dimensions
            if(warp == null || inBothGameTimes ||
                (warp.GetNextGameTime() == WarpController.GameTime.FUTURE && inPast) ||
                (warp.GetNextGameTime() == WarpController.GameTime.PAST && inFuture))
            {
                // Counting happens when there is no warp controller, or the timer is in both
                // times, or it belongs to the current time. For example, while in PAST,
                // GetNextGameTime returns FUTURE, so a timer flagged inPast counts down.
                timeLeft -= Time.deltaTime;
                if(timeLeft <= 0)
                {
                    Deactivate();
                    // This clamps the last frame's overshoot, so a timer that reached -0.02 is set
                    // to exactly 0.
                    timeLeft = 0;
                    Select();
                }
            }
        }
    }

    //..............................................

    public override bool Select()
    {
        // This reaches every component on this object that has a Trigger method, such as
        // TriggerMusic. With the default options, Unity reports an error if no component receives
        // it.
        this.SendMessage("Trigger");

        DoComment();

        return false;
    }


    // This functions does the bulk of the logic.
    // When something is Selected, this function is called
    public override void DoAction()
    {
        string commands = comments.GetAction(this.name, "none");
        // The DISABLED state is written before the commands run.
        PersistentData.SetState(this.name, PersistentData.State.DISABLED);

        ClickableObject.ExecuteCommands(commands);
    }


    //----------------------------------------------
    // Debug functions

    void OnDrawGizmos()
    {
        //..............................................
        if(this.disabled)
        {
            Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 0.05f);
        }
        else
        {
            Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 0.2f);
        }

        // Draws the full-width background bar: red and faint when disabled, white when running.
        Gizmos.DrawCube(new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z), new Vector3(GAUGE_WIDTH, GAUGE_HEIGHT, 0));

        //..............................................
        if(!this.disabled)
        {
            Gizmos.color = new Color(0.0f, 1.0f, 0.0f, 0.5f);
            // The green bar shrinks with the time left. For example, with duration 5 and 2 seconds
            // left, its width is 2/5 × 10 = 4.
            Gizmos.DrawCube(new Vector3(this.transform.position.x, 
                                        this.transform.position.y,
                                        this.transform.position.z + 0.1f), 
                            new Vector3(timeLeft/duration * GAUGE_WIDTH, GAUGE_HEIGHT, 0));
        }
    }
}//END class TriggerTimer
