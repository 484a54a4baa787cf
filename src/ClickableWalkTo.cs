/*
 * A scene object that the hero walks to before interacting with it. Select finds the hero on first
 * use, may show an action message, and sends the hero to this object's x plus walkToPoint with
 * Reached as the arrival callback. Reached has the hero play the configured interaction, with
 * DoComment as the finish callback. When lookAnimWithNoItem is set and no item is held, the
 * matching look animation is played instead. Editor gizmos show the walk-to point and where the
 * interaction line falls.
 */
using UnityEngine;

/// <summary>
/// Clickable object that the hero walks to before interacting with it
/// </summary>

public class ClickableWalkTo : ClickableObject
{
	/// <summary>
	/// The values are explicit integers and Unity stores enum fields by number, so renumbering one
	/// changes the meaning of interactionType on existing objects.
	/// </summary>
	public enum InteractionType
	{
		GRAB_LOW = 0,
		GRAB_HAND_LEVEL = 1,
		GRAB_HIGH = 2,
		LOOK_LOW = 3,
		LOOK_HAND_LEVEL = 4,
		LOOK_HIGH = 5,
		TALK = 6,
		NONE = 7,
		GRAB_DRAWER = 8,
		GRAB_CARD = 9,
		GRAB_DOOR_FRONT = 10,
		INTERACT_LOW = 11,
		INTERACT_HAND_LEVEL = 12,
		INTERACT_HIGH = 13,
		INTERACT_DRAWER = 14,
		INTERACT_CARD = 15,
		INTERACT_DOOR_FRONT = 16,
		EXIT_LOW = 17,
		INTERACT_KATANA = 18,
		INTERACT_CHAINSAW = 19
	}

	public HeroController.Direction direction;
	public InteractionType interactionType = InteractionType.GRAB_HAND_LEVEL;
	/// <summary>
	/// An x offset from this object's position, not an absolute coordinate. For example, an object
	/// at x 10 with walkToPoint -2 sends the hero to x 8.
	/// </summary>
	public float walkToPoint;
	public bool lookAnimWithNoItem; //if no item is selected, and the player clicks the object, should we automatically play the 'look' animation?
	
	//Protected/private variables
	protected GameObject hero;
	protected HeroController heroController;
	/// <summary>
	/// Lets the name lookup of the hero run only once per object.
	/// </summary>
	private bool initialized = false;
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		hero = null;
        heroController = null;
	}
	
	
	protected override void Start()
	{
		base.Start();
	}

    public InteractionType GetInteractionType()
    {
        return interactionType;
    }
    
    public float GetWalkToPoint()
    {
        return walkToPoint;
    }
	
	private void Initialize()
	{
		// initialized is set even when no object named hero is found, so the lookup is not retried
		// and heroController stays null.
		hero = GameObject.Find("hero");
		
		if(hero != null)
		{
			heroController = hero.GetComponent<HeroController>();
		}else{
			if(Game.DEBUG_BUILD) Debug.Log("Hero missing from scene");
		}
		initialized = true;
	}
	
	public override void DoAction()
	{
		// heroController is assigned only by Initialize, which Select runs, so this expects Select
		// to have happened first.
		heroController.StopTalking();
		
		base.DoAction();
		GameObject.Find("newcam/camera/buttons").GetComponent<ButtonsController>().Select("");
	}
	
	/// <summary>
	/// 
	/// When the hero arrives at the object
	/// 
	/// </summary>
	public virtual void Reached()
	{
		if(Game.DEBUG_BUILD)
		{
			Debug.Log(this.name + ".Reached()");
		}
		
		//check to see whether the interact should be changed to look anim
		if(lookAnimWithNoItem
		   &&
		   GameObject.Find("newcam/camera/buttons").GetComponent<ButtonsController>().GetSelectedItem() == null)
		{
			
			// Grab and interact types map to the look animation at the same height. For example,
			// GRAB_DRAWER becomes LOOK_LOW and INTERACT_HIGH becomes LOOK_HIGH.
			InteractionType interactionToUse = InteractionType.NONE;
			
			switch(interactionType)
			{
			case(InteractionType.GRAB_LOW):
			case(InteractionType.GRAB_DRAWER):
			case(InteractionType.GRAB_CARD):
			case(InteractionType.INTERACT_LOW):
			case(InteractionType.INTERACT_DRAWER):
			case(InteractionType.INTERACT_CARD):
				interactionToUse = InteractionType.LOOK_LOW;
				break;
			case(InteractionType.GRAB_HAND_LEVEL):
			case(InteractionType.GRAB_DOOR_FRONT):
			case(InteractionType.INTERACT_HAND_LEVEL):
			case(InteractionType.INTERACT_DOOR_FRONT):
				interactionToUse = InteractionType.LOOK_HAND_LEVEL;
				break;
			case(InteractionType.GRAB_HIGH):
			case(InteractionType.INTERACT_HIGH):
				interactionToUse = InteractionType.LOOK_HIGH;
				break;
			// Types without a look counterpart pass through unchanged: the look types, TALK, NONE,
			// EXIT_LOW, INTERACT_KATANA and INTERACT_CHAINSAW.
			default:
				if(Game.DEBUG_BUILD) Debug.Log("InteractionType not mapped to corresponding look animation..");
				interactionToUse = interactionType;
				break;
			}
			
			// Both branches pass DoComment, so the same follow-up runs when the hero finishes.
			heroController.Interact(interactionToUse, direction, new HeroController.HeroDone(DoComment));
		}else{
			heroController.Interact(interactionType, direction, new HeroController.HeroDone(DoComment));
		}
	}
	
	/// <summary>
	/// Handle a click on the object
	/// </summary>
	
	
	public override bool Select()
	{
		
		
		if(Game.DEBUG_BUILD)
		{
			Debug.Log(this.name + ".ClickableWalkTo.Select()");
		}
		

		
		if(!initialized)
		{
			Initialize();
		}
		
		// Action messages appear only when neither mouse nor console is in use. With an item held,
		// the message reads use, item, with, object, built from localized static text.
		if(Game.IsUsingMouseOrConsole == false)
		{
			InventoryItem currentItem = GameObject.Find("newcam/camera/buttons").GetComponent<ButtonsController>().GetSelectedItem();

            if (currentItem != null) {
                string message = CommentsParser.GetStaticText("use") + " " + currentItem.GetDisplayName() + " " + CommentsParser.GetStaticText("with") + " " + this.displayName;
                GameObject.Find("newcam/camera/dialog").GetComponent<DialogController>().SetActionMessage(message);
            } else if (showWalkToMessage && !Game.IsUsingMouseOrConsole) {
                // Shown only when the hero is more than one unit away on x. With the object at 10,
                // walkToPoint -2 and the hero at 6.5, the gap is 1.5, so the message shows. With
                // the hero at 7.5, the gap is 0.5 and it does not.
                if (Mathf.Abs(this.transform.position.x + walkToPoint - heroController.transform.position.x) > 1) {
                    string walkToMessage = CommentsParser.GetStaticText("walk") + " " + CommentsParser.GetStaticText("to") + " " + displayName;
                    GameObject.Find("newcam/camera/dialog").GetComponent<DialogController>().SetActionMessage(walkToMessage);
                }
            }
		}
		
		// The hero starts moving on every click, whether or not a message was shown.
		heroController.SetDestination(transform.position.x + walkToPoint, new HeroController.HeroDone(Reached));
		PersistentData.SetString(PersistentData.CLICKED_OBJECT, this.name);
		return true;
	}
	
	
	//These methods are to edit the editor viewport so that it will show you where the hero will walk to when this object is clicked, dependant on where the 'walkToPoint' is.
	
	private void OnDrawGizmos()
	{
		BoxCollider boxCollider = GetComponent<BoxCollider>();
        SphereCollider sphereCollider = GetComponent<SphereCollider>();
		
		// Nothing is drawn unless this component and at least one box or sphere collider are
		// enabled.
		if(this.enabled &&
            (
            (boxCollider != null && boxCollider.enabled) ||
            (sphereCollider != null && sphereCollider.enabled)
            )
            )
		{
			//draw a line from the transform to the walkToPosition
			Vector3 walkToPos = this.transform.position + new Vector3(walkToPoint, 0, -1);
			
			Gizmos.color = Color.green;
			Gizmos.DrawLine(this.transform.position, walkToPos);
			Gizmos.DrawIcon(walkToPos, "gizmo_walkto.psd");
		}
	}

	
	protected override void OnDrawGizmosSelected()
	{
		base.OnDrawGizmosSelected();
		
		BoxCollider boxCollider = GetComponent<BoxCollider>();
        SphereCollider sphereCollider = GetComponent<SphereCollider>();
		
		if(this.enabled &&
            (
                (boxCollider != null && boxCollider.enabled)
                ||
                (sphereCollider != null && sphereCollider.enabled)
            )
		)
		{
			//draw a line from the transform to the walkToPosition
			Vector3 walkToPos = this.transform.position + new Vector3(walkToPoint, 0, -1);
			
			//produce a line that represents the animation the hero will play once arrived (facing towards this.transform.position)
			
			Vector3 lineDirection = new Vector3(0, 3, 0);
			
			// Stays zero for types the switch leaves out, so their line passes through the walk-to
			// point itself.
			Vector3 lineOffset = new Vector3();
			
			
			//work out where to place the animation line
			switch(interactionType)
			{
			// Each case sets the x distance of the animation line from the walk-to point. For
			// example, GRAB_DRAWER gives 4.5 when direction is not Right.
			case(InteractionType.GRAB_LOW):
			case(InteractionType.INTERACT_LOW):
				lineOffset = new Vector3(5, 0, 0);
				break;
				
			case(InteractionType.EXIT_LOW):
				lineOffset = new Vector3(5, 0, 0);
				break;
				
			case(InteractionType.GRAB_DRAWER):
			case(InteractionType.INTERACT_DRAWER):
				lineOffset = new Vector3(4.5f, 0, 0);
				break;
				
			case(InteractionType.GRAB_CARD):
			case(InteractionType.INTERACT_CARD):
				lineOffset = new Vector3(4, 0, 0);
				break;
				
			case(InteractionType.GRAB_DOOR_FRONT):
			case(InteractionType.INTERACT_DOOR_FRONT):
				lineOffset = new Vector3(5.25f, 0, 0);
				break;
				
			case(InteractionType.GRAB_HAND_LEVEL):
			case(InteractionType.INTERACT_HAND_LEVEL):
				lineOffset = new Vector3(5.25f, 0, 0);
				break;
				
			case(InteractionType.GRAB_HIGH):
			case(InteractionType.INTERACT_HIGH):
				lineOffset = new Vector3(5, 0, 0);
				break;
			}
			
			// Facing Right mirrors the offset, so 4.5 becomes -4.5.
			if(direction == HeroController.Direction.Right)
			{
				lineOffset = -lineOffset;
			}
			
			
			Gizmos.color = Color.green;
			// Draws a vertical line six units tall, running from 3 above to 3 below the offset
			// point.
			Gizmos.DrawLine(walkToPos + lineOffset + lineDirection, walkToPos + lineOffset - lineDirection);
			
		}
	}

	
}
