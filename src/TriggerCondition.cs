using UnityEngine;


/// <summary>
/// Fires once every object named in enabledObjects is enabled. It checks at Start and on every
/// ClickableObject change notice.
/// </summary>
public class TriggerCondition : ClickableObject
{
    //----------------------------------------------
    // Public member variables

    //..............................................
    // Inspector settings
    [SerializeField]
    protected string[] enabledObjects;


    //----------------------------------------------
    // Setup functions

    protected override void Awake ()
    {
        base.Awake();

        type = ClickableType.trigger;
    }

    public override void OnDestroy ()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Listens only while this component is enabled. Changes missed in between are caught by the
    /// check in Start.
    /// </summary>
    protected void OnEnable()
    {
        ClickableObject.OnObjectChange += OnObjectChange;
    }

    protected void OnDisable()
    {
        ClickableObject.OnObjectChange -= OnObjectChange;
    }


    //----------------------------------------------
    // Game functions

    protected override void Start()
    {
        base.Start();

        //..............................................
        // Handle the situations in which this object is disabled 
        if(this.disabled)
        {
            return;
        }

        //..............................................
        // Check to see if we should immediately deactivate ourselves
        if(CheckCondition())
        {
            // Deactivate comes before Select so the trigger is switched off before its commands
            // run.
            Deactivate();
            Select();
        }
    }

    protected override void Update()
    {
        base.Update();
    }

    //..............................................

    public void OnObjectChange(string objName)
    {
        //..............................................
        // Handle the situations in which this object is disabled 
        if(this.disabled)
        {
            return;
        }

        //..............................................
        // If we're enabled, keep checking
        if(CheckCondition())
        {
            Deactivate();
            Select();
        }
    }

    protected bool CheckCondition()
    {
        // An empty enabledObjects list passes, so the trigger fires on its first check.
        foreach(string objName in enabledObjects)
        {
            // The saved state is only the fallback for names with no ClickableObject in the scene.
            bool isEnabled = (PersistentData.GetState(objName) == PersistentData.State.ENABLED);

            //We can't just look at persistent data, we have to make sure the game object is disabled
            //Consider the case of trigger_yellow_room_dim vs trigger_yellow_room_dim_noshadow
            //If after blueberry click, I return to yellow room and have sound coming from speaker, it happens before the blueberry condition is checked.
            //If 0.3 seconds of other trigger, and 0.9 seconds if blueberry trigger when checked, the speaker sound trigger goes away
            foreach(ClickableObject c in ClickableObject.allObjects)
            {
                // A matching live object overrides the saved state. If several objects share the
                // name, the last one in allObjects decides.
                if(c != null)
                {
                    GameObject go = c.gameObject;
                    if(go.name == objName)
                    {
                        ClickableObject clickObj = go.GetComponent<ClickableObject>();
                        if(clickObj != null)
                        {
                            isEnabled = !clickObj.disabled;
                        }
                    }
                }
            }

            if(!isEnabled)
            {
                return false;
            }
        }

        return true;
    }

    //..............................................

    public override bool Select()
    {
        DoComment();

        return false;
    }


    // This functions does the bulk of the logic.
    // When something is Selected, this function is called
    public override void DoAction()
    {
        // Commands are keyed by this object's name, with "none" as the default.
        string commands = comments.GetAction(this.name, "none");

        ClickableObject.ExecuteCommands(commands);
    }


    //----------------------------------------------
    // Debug Functions

    void OnDrawGizmos()
    {
    }
}//END class TriggerCondition
