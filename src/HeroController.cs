/*
 * Moves the hero horizontally toward a target x in FixedUpdate and switches the HeroAnimation
 * component between walk, run and idle states. The step speed is walking, running or a slower
 * speed set by the sickness level. The destination, the run flag, the sickness level and any
 * sickness transition in progress are written to PersistentData and read back in Start, so after a
 * reload the hero resumes heading where it was going. Update eases the sickness level over time,
 * which lowers walking speed and blocks running. When the hero arrives, or an interaction
 * animation ends, the single stored HeroDone callback is invoked and the main camera's
 * CameraController saves the hero.
 */
using UnityEngine;

[RequireComponent(typeof(HeroAnimation))]
public class HeroController : MonoBehaviour
{
	/// <summary>
	/// The step is added once per FixedUpdate, so these are distances per physics step. walkSpeed
	/// is also the arrival threshold for every gait.
	/// </summary>
	public float walkSpeed;
	public float runSpeed;
	public float sickWalkSpeed;

	/// <summary>
	/// Only one callback is held; each destination or Interact call that reaches it replaces the
	/// previous one.
	/// </summary>
	private HeroDone heroDoneCallback;
	/// <summary>
	/// Once set by Quit, arriving at a destination no longer invokes the callback.
	/// </summary>
	private bool isQuitting = false;
	/// <summary>
	/// A chapter hero skips the persisted-state restore in Start and ignores SetDestination;
	/// SetChapterSelectDestination drives it instead.
	/// </summary>
	private bool isChapterHero = false;
	/// <summary>
	/// Destination calls change only x and copy y and z from the current position, so walking stays
	/// horizontal.
	/// </summary>
	private Vector3 target;
	private HeroAnimation anim;
	private GameObject shadow;
	private HeroAnimation shadowAnim;
	private bool isRunning = false;
	private bool isHeroSick = false;
	/// <summary>
	/// Walking speed blended from sickWalkSpeed to walkSpeed by sickStatus; it replaces both walk
	/// and run speed while the hero is sick.
	/// </summary>
	private float curSickWalkSpeed;

	// Sickness transition
	private bool isSickTransitioning = false;
	/// <summary>
	/// Sickness level from 0 (healthy) to 1. It is clamped to 0..1 because every target is clamped.
	/// </summary>
	private float sickStatus = 0;
	private float sickTransitionProgress = 0;
	private float sickTransitionDuration = 0f;
	private float sickTargetValue = 0f;
	private float sickStartValue = 0f;
	/// <summary>
	/// Signed difference between target and start; its sign gives the direction of the transition.
	/// </summary>
	private float sickTransitionAmount = 0f;
	private float sickStartTime = 0f;

	public bool IsChapterHero
	{
		get { return isChapterHero; }
		set { isChapterHero = value; }
	}

	/// <summary>
	/// After the snapshot the in-memory transition stops, so sickStatus stays at the saved value
	/// until SetHeroSickness runs again.
	/// </summary>
	public void Save ()
	{
		SaveRunState();
		SaveSickState();

		isSickTransitioning = false;
	}

	public void SaveRunState ()
	{
		PersistentData.SetState(PersistentData.HERO_IS_RUNNING, (isRunning ? PersistentData.State.ENABLED : PersistentData.State.DISABLED));
	}

	void SaveSickState ()
	{
		PersistentData.SetFloat(PersistentData.HERO_SICK_STATUS, sickStatus);

		if(isSickTransitioning)
		{
			PersistentData.SetInt(PersistentData.HERO_SICK_IS_TRANSITIONING, 1);
			PersistentData.SetFloat(PersistentData.HERO_SICK_TARGET, sickTargetValue);
			// Stores the remaining time rather than the full duration. For example, a 10 s
			// transition started 4 s ago saves 6. A negative remainder makes SetHeroSickness apply
			// the target at once.
			PersistentData.SetFloat(PersistentData.HERO_SICK_TRANSITIONING_DURATION, sickTransitionDuration - (Time.time - sickStartTime));
		}
		else
		{
			PersistentData.SetInt(PersistentData.HERO_SICK_IS_TRANSITIONING, 0);
			// The target is written here too, but Start reads it only when the transitioning flag
			// is 1.
			PersistentData.SetFloat(PersistentData.HERO_SICK_TARGET, sickTargetValue);
			PersistentData.SetFloat(PersistentData.HERO_SICK_TRANSITIONING_DURATION, 0);
		}

		anim.Save();
	}
	
	/// <summary>
	/// Later code uses both the shadow and anim without null checks, so a missing one disables the
	/// whole GameObject.
	/// </summary>
	void Awake()
	{
		// Associate hero with shadow
		shadow = GameObject.Find("shadow");
		if (shadow == null)
		{
			if(Game.DEBUG_BUILD) Debug.LogError(GetType() + " - Error: Unable to find the shadow gameobject!");
			gameObject.SetActive(false);
		}
		
		anim = GetComponent<HeroAnimation>();
		if(anim == null)
		{
			if(Game.DEBUG_BUILD) Debug.LogError(GetType() + " - Error: Unable to get HeroAnimation component from " + name);
			gameObject.SetActive(false);
		}
	}

	public void OnDestroy()
	{
		if(Game.DEBUG_BUILD) Debug.Log(name + ".OnDestroy()");

		anim = null;
		shadow = null;
		shadowAnim = null;
		heroDoneCallback = null;
	}

	// Use this for initialization
	void Start()
	{
		Game.Hero = this;

		if(ConsoleController.Instance)
		{
            ConsoleController.Instance.HeroYPos = transform.position.y;
		}

		// A target equal to the current position gives zero distance, so FixedUpdate does not move
		// the hero until a destination is set.
		target = transform.position;

		// Stop here if it's a chapter hero
		if(isChapterHero) return;

		// Get persisted values
		sickStatus = PersistentData.GetFloat(PersistentData.HERO_SICK_STATUS);
		// This local hides the field. Without a saved transition it equals sickStatus, and a
		// duration of 0 makes SetHeroSickness apply it instantly.
		float sickTargetValue = sickStatus;
		float sickDuration = 0f;
		bool hasTransitioned = PersistentData.GetInt(PersistentData.HERO_SICK_IS_TRANSITIONING) == 1;

		if(hasTransitioned)
		{
			sickTargetValue = PersistentData.GetFloat(PersistentData.HERO_SICK_TARGET);
			sickDuration = PersistentData.GetFloat(PersistentData.HERO_SICK_TRANSITIONING_DURATION);
		}
		
		// Config animations
		SetHeroSickness(sickTargetValue, sickDuration);

        // The key is prefixed with the object's name, so each hero keeps its own texture;
        // SetTextureMap writes the same key.
        if(PersistentData.HasKey(name + PersistentData.TEXTURE_MAP))
		{
			string pathToTexture = PersistentData.GetString(name + PersistentData.TEXTURE_MAP);
			Texture textureToSet = (Texture) Resources.Load(pathToTexture, typeof(Texture));
			SetTextureMap(textureToSet);
        }

		// Cache persistent data
		string persistentClickedObject = PersistentData.GetString(PersistentData.CLICKED_OBJECT);

		// Save destination
		PersistentData.State persistentDestination = PersistentData.GetState(PersistentData.HERO_HAS_SAVED_DESTINATION);
        
		// Hero is interacting something?
		if(persistentClickedObject != string.Empty)
		{
			// Replays the saved click so the interrupted interaction starts again, and then
			// restores the saved run flag.
			ClickableObject.ExecuteCommands("click = " + persistentClickedObject);
			isRunning = PersistentData.GetState(PersistentData.HERO_IS_RUNNING) == PersistentData.State.ENABLED;
		}
		
		// Hero has saved destination?
		else if(persistentDestination == PersistentData.State.ENABLED)
		{
			float persistentPos = PersistentData.GetFloat(PersistentData.HERO_LAST_DESTINATION);
			
			// here we are
			SetDestination(persistentPos);
			isRunning = PersistentData.GetState(PersistentData.HERO_IS_RUNNING) == PersistentData.State.ENABLED;
		}
	}

	public bool IsSick()
	{
		return isHeroSick;
	}

	/// <summary>
	/// A duration of 0 or less sets the status to the target at once. Otherwise a transition starts
	/// only if the status differs from the target; when they are equal, isSickTransitioning keeps
	/// its earlier value. The current status is then pushed to the animation and speed, the start
	/// time is reset, running stops and the state is saved. Example: status 0.2, target 0.8,
	/// duration 3 gives an amount of 0.6 that finishes 3 s later.
	/// </summary>
	public void SetHeroSickness(float sickPercent, float duration)
	{
		sickTransitionDuration = duration;
		sickTargetValue = Mathf.Clamp01(sickPercent);
		sickStartValue = sickStatus;

		if(duration <= 0)
		{
			sickStatus = sickTargetValue;
			isSickTransitioning = false;
		}
		else if(sickStatus != sickTargetValue)
		{
			isSickTransitioning = true;
		}

		anim.SetHeroSickness(sickStatus);

		// Calculate the hero's walk speed difference from sick to healthy
		curSickWalkSpeed = Mathf.Lerp(sickWalkSpeed, walkSpeed, 1.0f - sickStatus);

		sickTransitionAmount = sickTargetValue - sickStartValue;
		sickStartTime = Time.time;

		isHeroSick = sickStatus > 0;
		// Any sickness change stops running, even a change down to 0.
		isRunning = false;

		SaveSickState();
	}

	/// <summary>
	/// Progress is elapsed time divided by duration. The clamp bounds are swapped by direction, so
	/// the status stays between start and target even after progress passes 1. Example: start 0.2,
	/// amount 0.6, duration 3, 1.5 s elapsed gives progress 0.5 and status 0.5.
	/// </summary>
	void CalculateSicknessTransition()
	{
		if(!isSickTransitioning)
			return;

		sickTransitionProgress = (sickTransitionDuration == 0) ? 1.0f : ((Time.time - sickStartTime) / sickTransitionDuration);

		isSickTransitioning = (sickTransitionProgress < 1);

		sickStatus = Mathf.Clamp(sickStartValue + (sickTransitionProgress * sickTransitionAmount),
								 (sickTransitionAmount > 0) ? sickStartValue : sickTargetValue,
								 (sickTransitionAmount > 0) ? sickTargetValue : sickStartValue);

		// Calculate the hero's walk speed difference from sick to healthy
		curSickWalkSpeed = Mathf.Lerp(sickWalkSpeed, walkSpeed, 1.0f - sickStatus);

		anim.SetHeroSickness(sickStatus);

		isHeroSick = sickStatus > 0;

		// Saves once, on the frame the transition finishes, rather than every frame.
		if(!isSickTransitioning)
			SaveSickState();
	}

	/// <summary>
	/// Each step is a full speed-length vector, so the hero moves only while the distance exceeds
	/// walkSpeed. A shorter distance counts as arrival. Sickness speed takes priority over running,
	/// and running over walking.
	/// </summary>
	void FixedUpdate()
	{
		Vector3 steering = target - transform.position;

		if (steering.magnitude > walkSpeed)
		{
			steering.Normalize();
			if (isHeroSick)
			{
				steering *= curSickWalkSpeed;
			}
			else if (isRunning)
			{
				steering *= runSpeed;
			}
			else
			{
					steering *= walkSpeed;
			}

			// Hero moving
			if(anim.GetAnimation() == HeroAnimation.AnimationType.IDLE ||
			   (isRunning && (anim.GetAnimation() == HeroAnimation.AnimationType.WALK ||
			                  anim.GetAnimation() == HeroAnimation.AnimationType.WALK_START)) ||
			   (!isRunning && (anim.GetAnimation() == HeroAnimation.AnimationType.RUN ||
			                   anim.GetAnimation() == HeroAnimation.AnimationType.RUN_START)))
			{
				if(isRunning) anim.SetAnimation(HeroAnimation.AnimationType.RUN);
				else anim.SetAnimation(HeroAnimation.AnimationType.WALK);
			}

			// Move hero
			if(anim.GetAnimation() == HeroAnimation.AnimationType.WALK || anim.GetAnimation() == HeroAnimation.AnimationType.WALK_START ||
			   anim.GetAnimation() == HeroAnimation.AnimationType.RUN || anim.GetAnimation() == HeroAnimation.AnimationType.RUN_START)
			{
				// Hero looking other direction?
				if ((target.x > transform.position.x && transform.localScale.x > 0) || (target.x < transform.position.x && transform.localScale.x < 0))
				{
					transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
				}

				// Do the actual moving
				transform.position += steering;
			}
		}
		else
		{
			// if we're walking and we have arrived to the destination, play the idle anim
			if(anim.GetAnimation() == HeroAnimation.AnimationType.WALK ||
			   anim.GetAnimation() == HeroAnimation.AnimationType.RUN ||
			   anim.GetAnimation() == HeroAnimation.AnimationType.WALK_START ||
			   anim.GetAnimation() == HeroAnimation.AnimationType.RUN_START)
			{
				anim.SetAnimation(HeroAnimation.AnimationType.IDLE);

				CameraController camCtrl = Camera.main.GetComponent<CameraController>();
				if(camCtrl) camCtrl.SetFollowHeroState();

				if(Game.DEBUG_BUILD) Debug.Log("(" + GetType () + ") - Hero dest reached, calling anything? " + (heroDoneCallback != null));
				if(ConsoleController.Instance) ConsoleController.Instance.HasClickedSelectedObject = false;
				
				// callback every time that we arrive, in case I want to process it for instance for pickups
				if(heroDoneCallback != null && !isQuitting)
				{
					if(Game.DEBUG_BUILD) Debug.Log("We have a callback. Calling it");
					heroDoneCallback();

					if(camCtrl) camCtrl.SaveHero();
				}
			}
		}
	}

	public void Quit()
	{
		isQuitting = true;
	}

	// Update is called once per frame
	void Update()
	{
		CalculateSicknessTransition();
	}

	/// <summary>
	/// Ignored while sick; SetHeroSickness has already set isRunning to false.
	/// </summary>
	public void SetRunning(bool run)
	{
		if (!isHeroSick)
		{		
			isRunning = run;
		}
	}

	/// <summary>
	/// Follows the same three cases as SetDestination, but writes nothing to PersistentData and
	/// always walks.
	/// </summary>
	public void SetChapterSelectDestination(float x, HeroDone callback = null)
	{
		if(Game.DEBUG_BUILD) Debug.Log("(" + GetType () + ") - SetChapterDestination()");
		isRunning = false;

		// If we need to do something when he arrives and he's close to the destination, do it
		if (callback != null &&
		    Mathf.Abs(x - transform.position.x) < walkSpeed &&
		    anim.GetAnimation() == HeroAnimation.AnimationType.IDLE)
		{
			heroDoneCallback = callback;
			heroDoneCallback();
		}

		// if hero is IDLE, just change destination
		else if(anim.GetAnimation() == HeroAnimation.AnimationType.IDLE ||
		        anim.GetAnimation() == HeroAnimation.AnimationType.WALK ||
		        anim.GetAnimation() == HeroAnimation.AnimationType.RUN)
		{
			heroDoneCallback = callback;
			target = new Vector3 (x, transform.position.y, transform.position.z);
		}

		// hmmm we're interacting something... better to not mess the animation. this happens if the player is really fast moving the hero!
		else
		{
			if(Game.DEBUG_BUILD) Debug.Log("This is where stuff gets lost");
		}
	}

    public Vector3 GetDestination()
    {
        return target;
    }
    
    /// <summary>
    /// Sets the run flag unless the hero is sick, then uses the two-argument overload.
    /// </summary>
    public void SetDestination(float x, HeroDone callback, bool run)
	{
		if(isChapterHero)
			return;

		// check if hero is sick, in that case everything is okay BUT he can't run!
		if (!isHeroSick)
		{
			isRunning = run;
		}

		SetDestination(x, callback);
	}

	/// <summary>
	/// Clearing the saved clicked object first means a reload will not replay an old click. If the
	/// hero is near and idle, the callback runs at once. If idle, walking or running, the target is
	/// replaced and saved. In any other animation the call has no further effect.
	/// </summary>
	public void SetDestination(float x, HeroDone callback = null)
	{
		if(isChapterHero)
			return;

		// Reset clicked object
		PersistentData.SetString(PersistentData.CLICKED_OBJECT, string.Empty);

		// If we need to do something when he arrives and he's close to the destination, do it
		if (callback != null &&
		    Mathf.Abs(x - transform.position.x) < walkSpeed &&
		    anim.GetAnimation() == HeroAnimation.AnimationType.IDLE)
		{
			heroDoneCallback = callback;
			heroDoneCallback();
			// The destination has been reached already, so nothing is left for Start to resume.
			PersistentData.SetState(PersistentData.HERO_HAS_SAVED_DESTINATION, PersistentData.State.DISABLED);
			Camera.main.GetComponent<CameraController>().SaveHero();
		}
		
		// if hero is IDLE, just change destination
		else if(anim.GetAnimation() == HeroAnimation.AnimationType.IDLE ||
		        anim.GetAnimation() == HeroAnimation.AnimationType.WALK ||
		        anim.GetAnimation() == HeroAnimation.AnimationType.RUN)
		{
			heroDoneCallback = callback;
			target = new Vector3 (x, transform.position.y, transform.position.z);

			// Saved so Start can walk the hero on to x after a reload.
			PersistentData.SetState(PersistentData.HERO_HAS_SAVED_DESTINATION, PersistentData.State.ENABLED);
			PersistentData.SetFloat(PersistentData.HERO_LAST_DESTINATION, x);
		}
		
		// hmmm we're interacting something... better to not mess the animation. this happens if the player is really fast moving the hero!
		else
		{
		}
	}

	public enum Direction
	{
		Indifferent = 0,
		Left = -1,
		Right = 1,
	}
	
	// Interact (game controlled)
	public void SetPosition(float newPos, float newHeight, Direction dir)
	{
		// Flips only when the facing disagrees with dir, so Indifferent never flips.
		if ((transform.localScale.x > 0 && dir == Direction.Left) || (transform.localScale.x < 0 && dir == Direction.Right))
		{
			transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
		}
		SetPosition(newPos, newHeight);
	}
	
	public void SetPosition(float newPos, float newHeight)
	{		
		// where's the hero?
		transform.position = new Vector3 (newPos, newHeight, transform.position.z);
		// The target is moved too, so FixedUpdate does not walk the hero back to the old target.
		target = new Vector3 (newPos, newHeight, transform.position.z);

		// we're somewhere else, let's save it
		PersistentData.SetFloat(PersistentData.PLAYER_HEIGHT, newHeight);

		ReadLevelParameters();
	}

	/// <summary>
	/// With the current x and no callback, SetDestination clears the callback and saves this x as
	/// the destination, as long as the hero is idle, walking or running.
	/// </summary>
	public void Warp()
	{
		// reset destination to where we are right now
		SetDestination(transform.position.x);
		
		// re-read the values
		ReadLevelParameters();
	}

	public delegate void HeroDone();

	// Interact
	public void Interact(ClickableWalkTo.InteractionType interactionType, Direction dir, HeroDone callback = null)
	{
		if(Game.DEBUG_BUILD) Debug.Log("(" + GetType () + ") - Interact()");

		heroDoneCallback = callback;
		if (dir != Direction.Indifferent)
		{
			// Besides turning the hero, SetPosition with the current coordinates resets the target
			// to here and reapplies the level parameters.
			SetPosition(transform.position.x, transform.position.y, dir);
		}
		
		// Play the correct animation
		switch (interactionType)
		{
		case ClickableWalkTo.InteractionType.GRAB_LOW:
			anim.SetAnimation(HeroAnimation.AnimationType.PICKUP_LOW, AnimationDone);
			break;
		case ClickableWalkTo.InteractionType.EXIT_LOW:
			anim.SetAnimation(HeroAnimation.AnimationType.EXIT_LOW, AnimationDone);
			break;
		case ClickableWalkTo.InteractionType.GRAB_DRAWER:
			anim.SetAnimation(HeroAnimation.AnimationType.PICKUP_DRAWER, AnimationDone);
			break;
		case ClickableWalkTo.InteractionType.GRAB_CARD:
			anim.SetAnimation(HeroAnimation.AnimationType.PICKUP_CARD, AnimationDone);
			break;
		case ClickableWalkTo.InteractionType.GRAB_DOOR_FRONT:
			anim.SetAnimation(HeroAnimation.AnimationType.PICKUP_MEDIUM_LOW, AnimationDone);
			break;
		case ClickableWalkTo.InteractionType.GRAB_HAND_LEVEL:
			anim.SetAnimation(HeroAnimation.AnimationType.PICKUP_MEDIUM, AnimationDone);
			break;
		case ClickableWalkTo.InteractionType.GRAB_HIGH:
			anim.SetAnimation(HeroAnimation.AnimationType.PICKUP_HIGH, AnimationDone);
			break;
		case ClickableWalkTo.InteractionType.LOOK_LOW:
			anim.SetAnimation(HeroAnimation.AnimationType.LOOK_LOW, AnimationDone);
			break;
		case ClickableWalkTo.InteractionType.LOOK_HAND_LEVEL:
			anim.SetAnimation(HeroAnimation.AnimationType.LOOK_MEDIUM, AnimationDone);
			break;
		case ClickableWalkTo.InteractionType.LOOK_HIGH:
			anim.SetAnimation(HeroAnimation.AnimationType.LOOK_HIGH, AnimationDone);
			break;
		case ClickableWalkTo.InteractionType.TALK:
			anim.SetAnimation(HeroAnimation.AnimationType.TALK);
			AnimationDone();
			break;
		case ClickableWalkTo.InteractionType.NONE:
			AnimationDone();
			break;
		case ClickableWalkTo.InteractionType.INTERACT_LOW:
			anim.SetAnimation(HeroAnimation.AnimationType.INTERACT_LOW, AnimationDone);
			break;
		case ClickableWalkTo.InteractionType.INTERACT_DRAWER:
			anim.SetAnimation(HeroAnimation.AnimationType.INTERACT_DRAWER, AnimationDone);
			break;
		case ClickableWalkTo.InteractionType.INTERACT_CARD:
			anim.SetAnimation(HeroAnimation.AnimationType.INTERACT_CARD, AnimationDone);
			break;
		case ClickableWalkTo.InteractionType.INTERACT_DOOR_FRONT:
			anim.SetAnimation(HeroAnimation.AnimationType.INTERACT_MEDIUM_LOW, AnimationDone);
			break;
		case ClickableWalkTo.InteractionType.INTERACT_HAND_LEVEL:
			anim.SetAnimation(HeroAnimation.AnimationType.INTERACT_MEDIUM, AnimationDone);
			break;
		case ClickableWalkTo.InteractionType.INTERACT_HIGH:
			anim.SetAnimation(HeroAnimation.AnimationType.INTERACT_HIGH, AnimationDone);
			break;
		case ClickableWalkTo.InteractionType.INTERACT_KATANA:
			anim.SetAnimation(HeroAnimation.AnimationType.INTERACT_KATANA, AnimationDone);
			break;
		case ClickableWalkTo.InteractionType.INTERACT_CHAINSAW:
			anim.SetAnimation(HeroAnimation.AnimationType.INTERACT_CHAINSAW, AnimationDone);
			break;
		default:
			if(Game.DEBUG_BUILD) Debug.LogError("Error: this type of pickup animation is not set for hero!");
			break;
		}
	}

	public void StopTalking()
	{
		if (anim.GetAnimation() == HeroAnimation.AnimationType.TALK)
		{
			anim.SetAnimation(HeroAnimation.AnimationType.IDLE);
		}
	}

	/// <summary>
	/// The target is reset whatever animation is playing, so the hero stops moving. Idle is not
	/// forced while the named lying or crouching clips play.
	/// </summary>
	public void Stop()
	{
		// EASTER EGG: if the hero sleeps, respect his sleep
		if(!GetComponent<Animation>().IsPlaying("joeLayDown") &&
		   !GetComponent<Animation>().IsPlaying("joeLayDownStandUp") &&
		   !GetComponent<Animation>().IsPlaying("joeCrouching") &&
		   !GetComponent<Animation>().IsPlaying("joeCrouchingReturn"))
		{
			anim.SetAnimation(HeroAnimation.AnimationType.IDLE);
		}

		target = transform.position;
	}

	/// <summary>
	/// The saved destination is cleared before the callback runs, and the camera saves the hero
	/// after it. The callback itself stays stored.
	/// </summary>
	public void AnimationDone()
	{
		if(Game.DEBUG_BUILD) Debug.Log("(" + GetType() + ") - AnimationDone() with callback " + heroDoneCallback);
		if(ConsoleController.Instance) ConsoleController.Instance.HasClickedSelectedObject = false;

        if (heroDoneCallback != null)
        {
			PersistentData.SetState(PersistentData.HERO_HAS_SAVED_DESTINATION, PersistentData.State.DISABLED);
			heroDoneCallback();
			Camera.main.GetComponent<CameraController>().SaveHero();
        }
	}

	/// <summary>
	/// Only the texture's name is stored, and Start passes it to Resources.Load, so the texture
	/// must load from Resources by that name. Changing the loaded material asset's mainTexture
	/// affects every renderer that uses it.
	/// </summary>
	public void SetTextureMap(Texture textureToSet)
	{
		// saves the chosen texture
		PersistentData.SetString(name + PersistentData.TEXTURE_MAP, textureToSet.name);

		// sets the texture to the material
		Material heroMaterial = (Material) Resources.Load("joeTextureMap", typeof(Material));

		// Check if we have a material
		if (heroMaterial != null)
		{
			heroMaterial.mainTexture = textureToSet;
		}
		else
		{
			if(Game.DEBUG_BUILD) Debug.LogError("no material to set");
		}
	}

	// Common function to interact or warp (two similar tasks)
	private void ReadLevelParameters()
	{
		// if there's a specific hero color per level, override it
		if (PersistentData.HasColor("hero"))
		{
			Color heroLevelColor = PersistentData.GetColor("hero");
			if(GetComponent<Renderer>())
			{
				// Writing sharedMaterial changes the material asset itself, so every renderer
				// sharing it is recoloured.
				GetComponent<Renderer>().sharedMaterial.color = heroLevelColor;
			}

			Component[] childRenderers = GetComponentsInChildren(typeof(Renderer));
			foreach (Renderer r in childRenderers)
			{
				// Avoid shadow block
				if(r.name != "shadow")
				{
					r.sharedMaterial.color = heroLevelColor;
				}
			}
		}

		// let's do that with the "level" GameObject
		GameObject rootLevel = GameObject.Find("level");
		if (rootLevel != null)
		{
			LevelParameters lp = rootLevel.GetComponent<LevelParameters>();
			if (lp != null)
			{
				// The game time is truncated to int. Exactly 0 selects the past settings; any
				// other value selects the future settings.
				int time = (int) Camera.main.GetComponent<WarpController>().GetGameTime();
				
				// time is past
				if (time == 0)
				{
					// Change the footstep sound
					if (lp.footstepPast != null)
					{
						anim.SetFootstepClip(lp.footstepPast);
					}
					
					// Set shadow alpha (the only way to change the shadow is changing the alpha in "second material"
					shadow.GetComponent<Renderer>().material.color = new Color(lp.heroShadowPastColor.r, lp.heroShadowPastColor.g, lp.heroShadowPastColor.b, lp.heroShadowPast);
				}
				// time is the future
				else
				{
					if (lp.footstepFuture != null)
					{
						anim.SetFootstepClip(lp.footstepFuture);
					}
					
					// Set shadow alpha (the only way to change the shadow is changing the alpha in "second material"
					shadow.GetComponent<Renderer>().material.color = new Color(lp.heroShadowFutureColor.r, lp.heroShadowFutureColor.g, lp.heroShadowFutureColor.b, lp.heroShadowFuture);
				}
			}
			else
			{
				if(Game.DEBUG_BUILD) Debug.Log("LevelParameters not found on root object 'level'. You should add it.");
			}
		}
	}
}
