using UnityEngine;


/// <summary>
/// Fires when the hero's x is within zoneWidth/2 of this object's x, during a game time this object
/// lives in.
/// </summary>
public class TriggerZone : ClickableObject
{
    //----------------------------------------------
    // Private member variables

    private HeroController hero = null;
    private bool zoneActive = false;


    //----------------------------------------------
    // Public member variables

    //..............................................
    // Inspector settings

    public float zoneWidth = 10.0f;


    //----------------------------------------------
    // Setup functions

    protected override void Awake()
    {
        base.Awake();

        type = ClickableType.trigger;
    }


    //----------------------------------------------
    // Level start functions

    public override void Activate(bool isLoading = false)
    {
        base.Activate(isLoading);
    }

    public override void Deactivate(bool isLoading = false)
    {
        base.Deactivate(isLoading);

        // During loading, zoneActive is left as it was.
        if(!isLoading)
        {
            zoneActive = false;
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        hero = null;
        warp = null;
    }


    //----------------------------------------------
    // Game functions

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();


        //..............................................
        if(hero == null)
        {
            // The hero is looked up by name every frame until found. Nothing else runs before
            // then.
            GameObject heroObj = GameObject.Find("hero");
            if(heroObj != null)
            {
                hero = heroObj.GetComponent<HeroController>();
            }
            else
            {
                return;
            }
        }

        //..............................................
        // Handle the situations in which this object is disabled 
        if(this.disabled)
        {
            return;
        }

        //..............................................
        // If we're enabled, keep checking
        float heroX = hero.transform.position.x;
        float zoneX = this.transform.position.x;

        // Bounds are inclusive. zoneWidth 10 at x 20 covers 15 to 25. warp is dereferenced unless
        // inBothGameTimes. A next time of FUTURE means the current time is PAST.
        if(heroX <= zoneX + zoneWidth/2 && heroX >= zoneX - zoneWidth/2)
        {
            //Check time dimension
            if(inBothGameTimes ||
               (warp.GetNextGameTime() == WarpController.GameTime.FUTURE && inPast) ||
               (warp.GetNextGameTime() == WarpController.GameTime.PAST && inFuture))
            {
                if(!zoneActive)
                {
                    // Set before Select so the zone fires once per entry. Leaving the zone or a
                    // time switch rearms it.
                    zoneActive = true;
					Select();
                }
            }
            else
            {
                if(zoneActive)
                {
                    zoneActive = false;
                }
            }
        }
        else
        {
            if(zoneActive)
            {
                zoneActive = false;
            }
        }
    }

    //..............................................

    public override bool Select()
    {
        this.SendMessage("Trigger");
        DoComment();

        return false;
    }


    // This functions does the bulk of the logic.
    // When something is Selected, this function is called
    public override void DoAction()
    {
        string commands = comments.GetAction(this.name, "none");

        ClickableObject.ExecuteCommands(commands);
    }


    //----------------------------------------------
    // Debug Functions

    void OnDrawGizmos()
    {
        //..............................................
        // Draw the zone bars
        Vector3 leftStart = new Vector3(this.transform.position.x - (zoneWidth/2), -25.6f, this.transform.position.z);
        Vector3 rightStart = new Vector3(this.transform.position.x + (zoneWidth/2), -25.6f, this.transform.position.z);
        Vector3 height = new Vector3(0, 51.2f, 0);


        //..............................................
        // Set the color to either blue or invisible
        Gizmos.color = new Color(0.4f, 0f, 1.0f, 0.12f);
        if(this.disabled)
        {
            Gizmos.color = new Color(0.4f, 0f, 1.0f, 0.06f);
        }

        //..............................................
        // Make the inner square.  Y-position is originally at 0,
        // But the high resolution screens cause this to be off...
        Gizmos.DrawCube(new Vector3(this.transform.position.x, 0, this.transform.position.z),
                        new Vector3(zoneWidth, 51.2f, 0));



        //..............................................
        // Draw the top and bottom bounding lines
        Gizmos.color = new Color(0.4f, 0f, 1.0f, 1.0f);
        if(this.disabled)
        {
            Gizmos.color = new Color(0.4f, 0f, 1.0f, 0.3f);
        }

        Gizmos.DrawLine(leftStart, leftStart + height);
        Gizmos.DrawLine(rightStart, rightStart + height);
    }
}//END class TriggerZone
