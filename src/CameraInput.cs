/*
 * Turns pointer input from InputController into game actions. Clicks are raycast into the scene to
 * select clickables or move the hero and play a sound. Look events let a hit clickable react to
 * the pointer position, and scroll deltas are converted to world units for the camera controller.
 * Start builds the layer mask used both for raycasts and for camera culling. FindHero must run
 * before Click, because Click uses the cached HeroController.
 */
using UnityEngine;


[RequireComponent(typeof(Camera))]
public class CameraInput : MonoBehaviour
{
    /// <summary>
    /// Reach of the look and click raycasts.
    /// </summary>
    private const float RayLength = 1000f;
     
	public AudioClip soundClick;
	public AudioClip soundInteract;

	GameObject hero;
	HeroController heroController;
	ButtonsController buttonController;

    CursorController cursorController;

    Vector3 lastMousePos = Vector3.zero;
	
	/// <summary>
	/// Mask used by the raycasts. setCollisionLayer replaces it for raycasts only and leaves the
	/// camera's culling mask unchanged.
	/// </summary>
	int layerMask;

    void OnDestroy()
    {
        soundClick = null;
        soundInteract = null;
        hero = null;
        heroController = null;
        buttonController = null;
        cursorController = null;
    }

    void Awake()
    {
        cursorController = FindObjectOfType<CursorController>();
        HelperFuncs.Assert(this, cursorController != null, "cursorController is null");
    }

	void Start()	
	{
        lastMousePos = Input.mousePosition;

		GameObject buttonsObj = GameObject.Find("buttons" );
		if( buttonsObj == null )
			Debug.LogError("buttons not found");
		
		buttonController = buttonsObj.GetComponent<ButtonsController>();
		if( buttonController == null )
			Debug.LogError("ButtonController not found");

		 // Bits 9 and 13 select the future layers; inverting makes raycasts and rendering include
		 // every layer except those, as the PAST warp does.
		 layerMask = (1 << 9) + (1 << 13);
		
		// invert layer for collision, light, it
		layerMask = ~layerMask;
		
		// cull scrolling background
		Camera.main.cullingMask = layerMask;
		
		InputController inputController = Camera.main.GetComponent<InputController>();
		// Subscribes the click, look and scroll handlers, which are the only entry points driven
		// from input.
		inputController.AddClickListener( new InputController.Click( Click ) );
		inputController.AddLookListener( new InputController.Look( LookAround ) );
		inputController.AddScrollListener( new InputController.Scroll( Scroll ) );
	}


    void Update()
    {
        // Outside console interaction the cursor tracks the mouse in world space. In console
        // interaction the mouse only updates lastMousePos.
        if (Game.CurrentUserInteraction != UserInteractionType.CONSOLE)
        {
            cursorController.Position2D = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }
        else if (lastMousePos != Input.mousePosition)
        {
            lastMousePos = Input.mousePosition;
        }
    }
	
	
	public void FindHero()
	{
		hero = GameObject.Find("hero");
		heroController = hero.GetComponent<HeroController>();
	}
	
	
	public void setCollisionLayer( int mask )
	{
		layerMask = mask;
	}
	
	
	public void LookAround( Vector2 position )
	{
		// The action message is cleared on every look event, whether or not the ray hits anything.
		GameObject.Find("camera/dialog").GetComponent<DialogController>().SetActionMessage(string.Empty);
		
		Ray ray = Camera.main.ScreenPointToRay( position );
        RaycastHit hitInfo;
        if (Physics.Raycast(ray, out hitInfo, RayLength, layerMask))
        {
            GameObject hitObject = hitInfo.collider.gameObject;

            //Handling the off-console focus on missed flight clickables
            if (hitObject.name == "coverCollider")
            {
                return;
            }

            if (hitObject != null)
            {
                ClickableObject clickable = hitObject.GetComponent(typeof(ClickableObject)) as ClickableObject;
                if (clickable != null)
                {
                    clickable.Scroll(position);
                }
            }
        }
	}

	
	public void Scroll(Vector2 delta)
	{
		// Converts a pixel delta into a world delta; subtracting the world point of the screen
		// origin cancels the camera's offset. Example: at 0.02 world units per pixel, a 50 px drag
		// is 1 unit, and the requested x is the camera x minus 1.
		Vector3 worldUnitsPerPixelFromOrigin = Camera.main.ScreenToWorldPoint( new Vector2( 0,0 ) );
		Vector3 worldUnitsPerPixelFromDelta = Camera.main.ScreenToWorldPoint( delta );

		gameObject.GetComponent<CameraController>().Scroll( Camera.main.transform.position.x - (worldUnitsPerPixelFromDelta-worldUnitsPerPixelFromOrigin).x );
	}

    /// <summary>
    /// A click whose ray hits no collider in layerMask does nothing.
    /// </summary>
    public void Click(Vector2 position, bool doubleClicked)
	{
        if (ConsoleController.Instance)
        {
            ConsoleController.Instance.RequireRemove = true;
        }

        if (Game.DEBUG_BUILD)
            Debug.Log("("+GetType()+") - Click("+position+", "+doubleClicked+")");

		ClickableObject clickable = null;
        
		Ray ray = Camera.main.ScreenPointToRay( position );
        RaycastHit hitInfo;
        if (Physics.Raycast(ray, out hitInfo, RayLength, layerMask))
        {
            GameObject hitObject = hitInfo.collider.gameObject;
            
            if (hitObject != null)
			{
                //Handling the off-console focus on missed flight clickables
                if (hitObject.name == "coverCollider")
                {
                    return;
                }

                // Clicks on a ClickableWall are ignored.
                if (hitObject.GetComponent<ClickableWall>() != null) {
                    return;
                }

				clickable = hitObject.GetComponent(typeof(ClickableObject)) as ClickableObject;
                
				// Video recording builds skip the cursor's click feedback.
				if( !Game.VIDEO_RECORDING_BUILD )
				{
				    cursorController.Click( clickable, doubleClicked );
				}

				if( clickable == null )
				{
					// A collider without a ClickableObject sends the hero to the x of the ray's
					// origin and drops any held inventory item.
					heroController.SetDestination( ray.GetPoint(0).x, null, doubleClicked );
					buttonController.Select(string.Empty);
				}
				else
				{
					// A double-click makes the hero run. Select's result decides whether a sound
					// plays: the click clip for inventory items and the interact clip for other
					// clickables.
					heroController.SetRunning( doubleClicked );
				    bool playSound = clickable.Select();
                    if (playSound)
                    {
                        if (clickable.GetClickableType() == ClickableObject.ClickableType.inventoryItem)
                        {
                            GetComponent<AudioSource>().PlayOneShot(soundClick);
                        }
                        else
                        {
                            GetComponent<AudioSource>().PlayOneShot(soundInteract);
                        }
                    }
				}
			}
            else if( !Game.VIDEO_RECORDING_BUILD )
			{
                cursorController.Click(clickable, doubleClicked);
			}
        }
    }
}
