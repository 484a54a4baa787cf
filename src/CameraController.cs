/*
 * Moves the camera rig (this object's parent) to follow the hero, and on start reloads the saved
 * level and hero. Physics steps advance calculatedCamPosition toward a point weighted toward the
 * hero's destination. Update blends that position with an animated x, which screen transitions
 * drive through animatedPosition and positionBlendingTargetAnimated. SetPosition finds the
 * background, derives the horizontal bound and snaps the camera; tracking does not start until
 * SetPosition has found the background. The hero's position is saved on quit and on pause.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(LevelManager))]
public class CameraController : MonoBehaviour
{
	/// <summary>
	/// On the phone layout the rig is lowered by this amount and the view is shrunk. Children are
	/// raised by the same amount, so they keep their place in the world.
	/// </summary>
	private const float LEVEL_CAMERA_Y_OFFSET_PHONE = 4.8F;
	private const float LEVEL_CAMERA_SIZE_OFFSET_PHONE = -8F;

	public UnityEngine.Object startLevel;
	public string startLevelName;
	
	public float cameraMaxSpeed = 0.28F;
	
	private GameObject target;
	private HeroController heroController;
	
	/// <summary>
	/// Largest |x| the rig may take while the view stays over the background. SetPosition sets it.
	/// </summary>
	private float cameraBound;
	private Vector3 calculatedCamPosition = new Vector3(); //used so the screen transition keeps camera movements based on where the camera is going
	public float animatedPosition = 0;
	public float positionBlendingTargetAnimated = 0; //used so the screen transition code can control where the camera should move

	protected GameObject background;


	#region Unity Events Management
	void Awake()
	{
		// Set camera position low for iPhone
		if( Game.LAYOUT == LayoutType.PHONE )
		{
			transform.parent.position = new Vector3( transform.parent.position.x, transform.parent.position.y - LEVEL_CAMERA_Y_OFFSET_PHONE, transform.parent.position.z );
			Camera.main.orthographicSize += LEVEL_CAMERA_SIZE_OFFSET_PHONE;
			
			// Reposition scrolling BG
			foreach( Transform child in transform )
			{
				child.position = new Vector3( child.position.x, child.position.y + LEVEL_CAMERA_Y_OFFSET_PHONE, child.position.z );
			}
		}
	}
	
	public void OnDestroy()
	{
		startLevel = null;
		target = null;
		heroController = null;
	}

	void Start ()
	{
		string levelName = PersistentData.GetString( PersistentData.CURRENT_LEVEL );
		bool hasPlayerPos = PersistentData.HasKey( PersistentData.PLAYER_POS );
		float heroPos = PersistentData.GetFloat( PersistentData.PLAYER_POS );
		float heroHeight = PersistentData.GetFloat( PersistentData.PLAYER_HEIGHT );
		bool facingRight = (PersistentData.GetInt( PersistentData.PLAYER_IS_FACING_RIGHT ) == 1) ? true : false;
		// A saved level resumes with the saved hero position, height and facing when a position
		// exists. Otherwise the level loads with true, and startLevelName is used when no level is
		// saved.
		if( levelName != string.Empty )
		{
			if( hasPlayerPos )
			{
				GetComponent<LevelManager>().LoadNewLevel( levelName, heroPos, heroHeight, facingRight );
				GetComponent<LevelManager>().LoadNewLevelDelayed();
			}
			else
			{
				GetComponent<LevelManager>().LoadNewLevel( levelName, true ) ;
				GetComponent<LevelManager>().LoadNewLevelDelayed();
			}
		}
		else
		{
			GetComponent<LevelManager>().LoadNewLevel( startLevelName, true );
			GetComponent<LevelManager>().LoadNewLevelDelayed();
		}

		// Seeds tracking from the rig's current position so the first steps do not jump.
		calculatedCamPosition = transform.parent.position;
	}
	
	void FixedUpdate () 
	{
		if (target)
		{
            if (!background)
            {
                return;
            }

			// The aim point weights the hero's destination 3:1 over the hero's position, and 1/60
			// of the remaining gap is covered each step, capped at cameraMaxSpeed. Example: hero
			// at 0, destination 8, camera at 0 gives aim 6 and a shift of 0.1; a gap of 60 would
			// give 1.0, capped to 0.28.
			float diffPosition = (((target.transform.position.x + heroController.GetDestination().x * 3) / 4) - calculatedCamPosition.x) / 60.0F; //used to calculate the shift in the camera
			diffPosition = Mathf.Max(Mathf.Min(diffPosition, cameraMaxSpeed), -cameraMaxSpeed); //caps the shift in position

			Vector3 clampedPosition = new Vector3(Mathf.Clamp(calculatedCamPosition.x + diffPosition, -cameraBound, cameraBound), calculatedCamPosition.y, calculatedCamPosition.z); //calculated, "correct" camera position
			
			calculatedCamPosition = clampedPosition;
		}
		else
		{
			// Each step searches again until an object named hero with a HeroController is found.
			target = GameObject.Find("hero");
	
			if (target)
			{
				heroController = target.GetComponent<HeroController>();
				
				if (!heroController)
				{
					target = null;
				}
			}
		}
	}
	
	public void Update() //run in update so camera movements aren't so jumpy
	{
		Vector3 animatedCamPosition = new Vector3(animatedPosition, calculatedCamPosition.y, calculatedCamPosition.z);
		// Linear blend: 0 follows the hero and 1 uses animatedPosition. With blend 0.5, tracked x
		// 2 and animated x 6, the rig sits at x 4. Only x can differ, because y and z are taken
		// from the same source.
		transform.parent.position = calculatedCamPosition * (1-positionBlendingTargetAnimated) + animatedCamPosition * positionBlendingTargetAnimated;
	}
	#endregion
	


	public void ChangeMaxSpeedForCurrentChapter(float speed)
	{
		cameraMaxSpeed = speed;
	}


	public void Scroll(float x)
	{
	}
	
	
	public void SetFollowHeroState()
	{
	}
	
	public void SetPosition(float x)
	{
		background = GameObject.FindWithTag("BACKGROUND");
		if (background && background.GetComponent<Renderer>() != null) //HACK: for backgrounds that don't completely mask a camera
		{
			// Half the background width minus half the view width. With extents 20, size 5 and
			// aspect 1.6 the bound is 12. It is floored at 0 for narrow backgrounds, which pins
			// the camera at x 0.
			cameraBound = background.GetComponent<Renderer>().bounds.extents.x - (Camera.main.orthographicSize * Camera.main.aspect);
			if (cameraBound < 0)
			{
				cameraBound = 0;
			}
		}
		
		float newPosition = Mathf.Clamp(x, -cameraBound, cameraBound);
		// Sets both the rig and the tracked position, so FixedUpdate continues from here rather
		// than gliding back.
		transform.parent.position = calculatedCamPosition = new Vector3(newPosition, transform.parent.position.y, transform.parent.position.z);
	}

	
	public void Flash()
	{
		if( Game.LAYOUT == LayoutType.PHONE )
		{
			GetComponent<Animation>().Play("CameraWarp_phone");
		}
		else
		{
			GetComponent<Animation>().Play("CameraWarp");
		}
	}


	public void SaveHero()
	{
		if( target )
		{
			PersistentData.SetFloat( PersistentData.PLAYER_POS, target.transform.position.x );
			PersistentData.SetFloat( PersistentData.PLAYER_HEIGHT, target.transform.position.y );
			// Facing is taken from the sign of the hero's x scale.
			PersistentData.SetInt( PersistentData.PLAYER_IS_FACING_RIGHT, target.transform.localScale.x > 0 ? 1 : 0 );
		}
	}


	public void OnApplicationQuit()
	{
		SaveHero();
	}


	public void OnApplicationPause()
	{
		SaveHero();
	}
}
