/*
 * Drives the hero's Unity Animation component as a small state machine. Callers request an
 * AnimationType, or a clip name that maps to one, and Play enables that clip while rewinding and
 * disabling the others. Play hands a callback to a coroutine from the Animation extension; those
 * callbacks end in AnimationDone, which turns start clips into loops and action clips into their
 * return clips, then into idle. A sickness factor splits weight between normal and sick idle/walk
 * clips and slows playback. Update fades action clips in and return clips out by clip time, and
 * fades run weight in real time during walk/run switches. The last clip name is saved for Awake to
 * restore.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class HeroAnimation : MonoBehaviour
{
	private const float ANIMATION_SPEED_NORMAL = 0.75f;
	private const float ANIMATION_SPEED_SICK = 0.7f;
	private const float ANIMATION_SPEED_CROUCHING = 1f;
	private const float ANIMATION_SPEED_CHAINSAW = 1.1f;
	private const float RUN_SPEED_MULTIPLIER = 1f;
	/// <summary>
	/// Seconds of clip time over which action clips fade in at their start and return clips fade
	/// out at their end.
	/// </summary>
	private const float BLENDING_TIME = 0.3f;
	/// <summary>
	/// Real-time seconds over which CalculateWeightLerping fades the run clip in or out when
	/// switching between walk and run.
	/// </summary>
	private const float WALK_RUN_LERP_DURATION = 0.1f;
	/// <summary>
	/// When set, Update applies the in/out fade to currentAnimation. Every Play clears it before
	/// deciding whether the new clip needs a fade.
	/// </summary>
	private bool isLerpingAnimations;
	/// <summary>
	/// Weight given to the sick idle/walk clips; the matching normal clips get 1 minus it. It is
	/// not clamped here.
	/// </summary>
	private float sickBlend;
	/// <summary>
	/// Clip time at which a return clip starts fading out, equal to its length minus BLENDING_TIME.
	/// </summary>
	private float lerpOutStartTime;
	private float lerpInEndTime;
	/// <summary>
	/// Scratch 0..1 progress value that CalculateAnimationLerping writes each frame.
	/// </summary>
	private float lerpCalculations;
	private LerpType lerpState;
	/// <summary>
	/// Last requested AnimationType. The walk/run branches, RETURN_TO_IDLE and AnimationDone all
	/// branch on it, so the point at which it is assigned matters.
	/// </summary>
	private AnimationType state;
	private HeroController heroController;
	private Animation anim;
	/// <summary>
	/// The fields from here down to animationToWeightLerp hold one real-time weight fade of a
	/// single clip, which Play sets up and CalculateWeightLerping advances.
	/// </summary>
	private bool isWeightLerping;
	private float lerpProgress;
	private float lerpStartWeight;
	private float lerpTargetWeight;
	private float lerpStartTime;
	private float lerpDuration;
	private AnimationState animationToWeightLerp;
	/// <summary>
	/// Name of the clip last enabled by a successful Play. Play reads its time to keep the walk/run
	/// phase, the fades read its weight, and Save persists it.
	/// </summary>
	private string currentAnimation = "idleNormal";
	/// <summary>
	/// Caller hook stored by SetAnimation(type) and run at the start of AnimationDone. Follow-ups
	/// that call SetAnimation with null overwrite it.
	/// </summary>
	private HeroAnimationDone heroAnimationDoneCallback;

	protected void Awake()
	{
		this.heroController = GetComponent<HeroController>();
		if (this.heroController == null && Game.DEBUG_BUILD)
		{
			Debug.LogError(GetType() + " - Unable to get the HeroController component.");
		}
		this.anim = GetComponent<Animation>();
		// Every clip starts disabled on layer 10 at full weight and normal speed. Clips whose
		// names start with "run" (including runStart) go on layer 15, so they override the walk
		// clips that are kept enabled beneath them.
		foreach (AnimationState animationState in this.anim)
		{
			animationState.layer = 10;
			animationState.enabled = false;
			animationState.weight = 1f;
			animationState.speed = ANIMATION_SPEED_NORMAL;
			if (animationState.clip.name.StartsWith("run"))
			{
				animationState.speed = ANIMATION_SPEED_NORMAL;
				animationState.layer = 15;
			}
			if (animationState.clip.name == "interactChainsaw" || animationState.clip.name == "interactChainsawReturn")
			{
				animationState.speed = ANIMATION_SPEED_CHAINSAW;
			}
		}
		this.anim["joeCrouchingReturn"].speed = ANIMATION_SPEED_CROUCHING;
		// The idle pair sits on the lowest layer and stays enabled. Play never disables
		// idleNormal, sickIdle or sickCough, so idle shows through whenever no higher-layer clip
		// has weight.
		this.anim["idleNormal"].layer = 0;
		this.anim["idleNormal"].enabled = true;
		this.anim["sickIdle"].layer = 0;
		this.anim["sickIdle"].enabled = true;
		this.anim["sickIdle"].blendMode = AnimationBlendMode.Blend;
		this.anim["sickWalk"].blendMode = AnimationBlendMode.Blend;
		this.anim["sickWalkStart"].blendMode = AnimationBlendMode.Blend;
		// The cough plays on the top layer, limited to the lower-chest bone and its children. It
		// can therefore overlay the upper body while the legs keep their current clip.
		this.anim["sickCough"].wrapMode = WrapMode.Default;
		this.anim["sickCough"].layer = 20;
		// The bone lookups assume this hierarchy exists; a missing bone leaves a null Transform
		// and the next call throws.
		Transform scaleBone = transform.Find("ctrlJoeScale");
		Transform hipBone = scaleBone.FindChild("ctrlJoeHip");
		Transform mix = hipBone.FindChild("ctrlJoeChestLower");
		this.anim["sickCough"].AddMixingTransform(mix);
		// A stored clip name is replayed through the string dispatcher; otherwise the hero starts
		// idle. State is IDLE at this point because it is the enum's first value.
		string lastAnimation = PersistentData.GetString(PersistentData.HERO_LAST_ANIMATION);
		if (lastAnimation != string.Empty)
		{
			this.SetAnimation(lastAnimation, 0f);
		}
		else
		{
			this.SetAnimation(AnimationType.IDLE, null);
		}
	}

	public void Save()
	{
		// Walk/run, start, return, hair/mustache, crouch, lay-down, katana and cocktail clips are
		// stored as idleNormal, so a reload starts idle instead of resuming them. Other names are
		// stored unchanged, e.g. "talk" or "joeCryoIdle".
		if (this.currentAnimation.EndsWith("Return") || this.currentAnimation == "idleCombHair" || this.currentAnimation == "idleCombMustache" || this.currentAnimation == "sickWalk" || this.currentAnimation == "walkStart" || this.currentAnimation == "walk" || this.currentAnimation == "runStart" || this.currentAnimation == "run" || this.currentAnimation == "joeCrouching" || this.currentAnimation == "joeCrouchingReturn" || this.currentAnimation == "joeLayDownStandUp" || this.currentAnimation == "joeLayDown" || this.currentAnimation == "joeKatana" || this.currentAnimation == "joeDrinkingCocktail")
		{
			PersistentData.SetString(PersistentData.HERO_LAST_ANIMATION, "idleNormal");
		}
		else
		{
			PersistentData.SetString(PersistentData.HERO_LAST_ANIMATION, this.currentAnimation);
		}
	}

	public AnimationType GetAnimation()
	{
		return this.state;
	}

	public void OnDestroy()
	{
		this.heroAnimationDoneCallback = null;
	}

	public void SetFootstepClip(AudioClip clip)
	{
		GetComponent<AudioSource>().clip = clip;
	}

	/// <summary>
	/// Maps a clip name, such as a restored one, to a typed request. Names with no case are played
	/// directly with WrapMode.Default and AnimationDone as the callback, and state is left
	/// unchanged.
	/// </summary>
	public void SetAnimation(string animation, float blendPercent = 0)
	{
		switch (animation)
		{
		case "sickCough":
			this.SetAnimation(AnimationType.SICK_COUGH, null);
			break;
		case "sickWalk":
			// "sickWalk" plays nothing; it only sets the sickness blend to blendPercent. Awake
			// passes 0, but Save never stores this name.
			this.SetHeroSickness(blendPercent);
			break;
		case "pickupMiddle":
			this.SetAnimation(AnimationType.PICKUP_MEDIUM, null);
			break;
		case "talk":
			this.SetAnimation(AnimationType.TALK, null);
			break;
		case "idle":
		case "idleNormal":
			this.SetAnimation(AnimationType.IDLE, null);
			break;
		case "revolverStart":
			this.SetAnimation(AnimationType.REVOLVER_SHOOT_START, null);
			break;
		case "revolverShoot":
			this.SetAnimation(AnimationType.REVOLVER_SHOOT, null);
			break;
		case "joeLayDown":
			this.SetAnimation(AnimationType.LAY_DOWN, null);
			break;
		case "joeLayDownStandUp":
			this.SetAnimation(AnimationType.LAY_DOWN_STAND_UP, null);
			break;
		case "joeDrinkingCocktail":
			this.SetAnimation(AnimationType.DRINK_COCKTAIL, null);
			break;
		case "joeCryoCrawl":
			this.SetAnimation(AnimationType.CRYO_CRAWL, null);
			break;
		case "joeCryoWater":
			this.SetAnimation(AnimationType.CRYO_WATER, null);
			break;
		case "interactMiddle":
			this.SetAnimation(AnimationType.INTERACT_MEDIUM, null);
			break;
		case "interactMiddleLow":
			this.SetAnimation(AnimationType.INTERACT_MEDIUM_LOW, null);
			break;
		case "joeCrouching":
			this.SetAnimation(AnimationType.CROUCHING, null);
			break;
		case "joeCrouchingReturn":
			this.SetAnimation(AnimationType.CROUCHING_RETURN, null);
			break;
		case "joePickupTimeMachine":
			// These two cases call Play directly and leave state untouched. AnimationDone then
			// acts on whatever state was current; from IDLE it only runs the stored callback.
			this.Play("joePickupTimeMachine", WrapMode.ClampForever, this.AnimationDone);
			break;
		case "joeRaisesArm":
			this.Play("interactMiddle", WrapMode.ClampForever, this.AnimationDone);
			break;
		default:
			if (Game.DEBUG_BUILD)
			{
				Debug.Log("Playing default anim: " + animation);
			}
			this.Play(animation, WrapMode.Default, this.AnimationDone);
			break;
		}
	}

	/// <summary>
	/// Plays the clip chosen for the request, then records type and callback at the end. Play
	/// therefore still sees the previous state, which the walk/run cases use to decide time
	/// carry-over and weight fades.
	/// </summary>
	public void SetAnimation(AnimationType type, HeroAnimationDone callback = null)
	{
		switch (type)
		{
		case AnimationType.IDLE:
			this.Play("idleNormal", WrapMode.Loop, null);
			break;
		case AnimationType.WALK:
			// From idle, walking goes through walkStart. The state becomes WALK_START so that
			// AnimationStartDone and then AnimationDone switch to the walk loop.
			if (this.state == AnimationType.IDLE)
			{
				this.heroAnimationDoneCallback = callback;
				this.state = AnimationType.WALK_START;
				this.Play("walkStart", WrapMode.ClampForever, this.AnimationStartDone);
				return;
			}
			// From RUN it switches straight to the walk loop. From any other state no clip
			// changes, yet state still becomes WALK below.
			if (this.state == AnimationType.RUN)
			{
				this.Play("walk", WrapMode.Loop, null);
			}
			break;
		case AnimationType.RUN:
			if (this.state == AnimationType.IDLE)
			{
				this.Play("runStart", WrapMode.ClampForever, this.AnimationStartDone);
				this.state = AnimationType.RUN_START;
				this.heroAnimationDoneCallback = callback;
				return;
			}
			// From walking, run is faded in over the walk clips that Play keeps running
			// underneath.
			if (this.state == AnimationType.WALK || this.state == AnimationType.WALK_START)
			{
				this.Play("run", WrapMode.Loop, null);
			}
			break;
		case AnimationType.PICKUP_LOW:
			this.Play("pickupLow", WrapMode.ClampForever, this.AnimationDone);
			break;
		case AnimationType.EXIT_LOW:
			this.Play("exitLow", WrapMode.ClampForever, this.AnimationDone);
			break;
		case AnimationType.PICKUP_DRAWER:
			this.Play("pickupDrawer", WrapMode.ClampForever, this.AnimationDone);
			break;
		case AnimationType.PICKUP_CARD:
			this.Play("pickupCard", WrapMode.ClampForever, this.AnimationDone);
			break;
		case AnimationType.PICKUP_MEDIUM_LOW:
			this.Play("pickupMiddleLow", WrapMode.ClampForever, this.AnimationDone);
			break;
		case AnimationType.PICKUP_MEDIUM:
			this.Play("pickupMiddle", WrapMode.ClampForever, this.AnimationDone);
			break;
		case AnimationType.PICKUP_HIGH:
			this.Play("pickupHigh", WrapMode.ClampForever, this.AnimationDone);
			break;
		case AnimationType.INTERACT_LOW:
			this.Play("interactLow", WrapMode.ClampForever, this.AnimationDone);
			break;
		case AnimationType.INTERACT_DRAWER:
			this.Play("interactDrawer", WrapMode.ClampForever, this.AnimationDone);
			break;
		case AnimationType.INTERACT_CARD:
			this.Play("interactCard", WrapMode.ClampForever, this.AnimationDone);
			break;
		case AnimationType.INTERACT_MEDIUM_LOW:
			this.Play("interactMiddleLow", WrapMode.ClampForever, this.AnimationDone);
			break;
		case AnimationType.INTERACT_MEDIUM:
			this.Play("interactMiddle", WrapMode.ClampForever, this.AnimationDone);
			break;
		case AnimationType.INTERACT_HIGH:
			this.Play("interactHigh", WrapMode.ClampForever, this.AnimationDone);
			break;
		case AnimationType.LOOK_LOW:
			this.Play("lookLow", WrapMode.ClampForever, this.AnimationDone);
			break;
		case AnimationType.LOOK_MEDIUM:
			this.Play("lookMiddle", WrapMode.ClampForever, this.AnimationDone);
			break;
		case AnimationType.LOOK_HIGH:
			this.Play("lookHigh", WrapMode.ClampForever, this.AnimationDone);
			break;
		case AnimationType.TALK:
			this.Play("talk", WrapMode.Loop, null);
			break;
		case AnimationType.WARP:
			this.Play("warp", WrapMode.ClampForever, this.AnimationDone);
			break;
		case AnimationType.REVOLVER_SHOOT_START:
			this.Play("joeRevolverStart", WrapMode.ClampForever, this.AnimationDone);
			break;
		case AnimationType.REVOLVER_SHOOT_CYCLE:
			this.Play("joeRevolverCycle", WrapMode.Loop, null);
			break;
		case AnimationType.REVOLVER_SHOOT:
			this.Play("joeRevolverShoot", WrapMode.ClampForever, this.AnimationDone);
			break;
		case AnimationType.SICK_COUGH:
			// Blend fades the cough toward full weight on layer 20 without stopping the current
			// clip. The early return leaves state and callback as they were.
			this.anim.Blend("sickCough");
			return;
		case AnimationType.CRYO_CRAWL:
			this.Play("joeCryoCrawl", WrapMode.ClampForever, this.AnimationDone);
			break;
		case AnimationType.CRYO_IDLE:
			this.Play("joeCryoIdle", WrapMode.Loop, null);
			break;
		case AnimationType.CRYO_WATER:
			// Holds the last frame with no callback, so nothing moves on from CRYO_WATER by
			// itself.
			this.Play("joeCryoWater", WrapMode.ClampForever, null);
			break;
		case AnimationType.LAY_DOWN_STAND_UP:
			this.Play("joeLayDownStandUp", WrapMode.ClampForever, this.AnimationDone);
			break;
		case AnimationType.LAY_DOWN:
			this.Play("joeLayDown", WrapMode.Loop, null);
			break;
		case AnimationType.CROUCHING:
			this.Play("joeCrouching", WrapMode.Loop, null);
			break;
		case AnimationType.CROUCHING_RETURN:
			this.Play("joeCrouchingReturn", WrapMode.ClampForever, this.AnimationDone);
			break;
		case AnimationType.INTERACT_KATANA:
			this.Play("interactKatana", WrapMode.ClampForever, this.AnimationDone);
			break;
		case AnimationType.INTERACT_CHAINSAW:
			this.Play("interactChainsaw", WrapMode.ClampForever, this.AnimationDone);
			break;
		case AnimationType.DRINK_COCKTAIL:
			this.Play("joeDrinkingCocktail", WrapMode.ClampForever, this.AnimationDone);
			break;
		case AnimationType.RETURN_TO_IDLE:
			// RETURN_TO_IDLE picks the return clip from the action that just ended. Each return
			// clip's completion then goes through AnimationDone with state RETURN_TO_IDLE, which
			// falls to the default case and plays idle. States not listed here have no return clip.
			switch (this.state)
			{
			case AnimationType.PICKUP_LOW:
				this.Play("pickupLowReturn", WrapMode.ClampForever, this.AnimationDone);
				break;
			case AnimationType.PICKUP_DRAWER:
				this.Play("pickupDrawerReturn", WrapMode.ClampForever, this.AnimationDone);
				break;
			case AnimationType.PICKUP_CARD:
				this.Play("pickupCardReturn", WrapMode.ClampForever, this.AnimationDone);
				break;
			case AnimationType.PICKUP_MEDIUM_LOW:
				this.Play("pickupMiddleLowReturn", WrapMode.ClampForever, this.AnimationDone);
				break;
			case AnimationType.PICKUP_MEDIUM:
				this.Play("pickupMiddleReturn", WrapMode.ClampForever, this.AnimationDone);
				break;
			case AnimationType.PICKUP_HIGH:
				this.Play("pickupHighReturn", WrapMode.ClampForever, this.AnimationDone);
				break;
			case AnimationType.INTERACT_LOW:
				this.Play("interactLowReturn", WrapMode.ClampForever, this.AnimationDone);
				break;
			case AnimationType.INTERACT_DRAWER:
				this.Play("interactDrawerReturn", WrapMode.ClampForever, this.AnimationDone);
				break;
			case AnimationType.INTERACT_CARD:
				this.Play("interactCardReturn", WrapMode.ClampForever, this.AnimationDone);
				break;
			case AnimationType.INTERACT_MEDIUM_LOW:
				this.Play("interactMiddleLowReturn", WrapMode.ClampForever, this.AnimationDone);
				break;
			case AnimationType.INTERACT_MEDIUM:
				this.Play("interactMiddleReturn", WrapMode.ClampForever, this.AnimationDone);
				break;
			case AnimationType.INTERACT_HIGH:
				this.Play("interactHighReturn", WrapMode.ClampForever, this.AnimationDone);
				break;
			case AnimationType.LOOK_LOW:
				this.Play("lookLowReturn", WrapMode.ClampForever, this.AnimationDone);
				break;
			case AnimationType.LOOK_MEDIUM:
				this.Play("lookMiddleReturn", WrapMode.ClampForever, this.AnimationDone);
				break;
			case AnimationType.LOOK_HIGH:
				this.Play("lookHighReturn", WrapMode.ClampForever, this.AnimationDone);
				break;
			case AnimationType.INTERACT_KATANA:
				this.Play("interactKatanaReturn", WrapMode.ClampForever, this.AnimationDone);
				break;
			case AnimationType.INTERACT_CHAINSAW:
				this.Play("interactChainsawReturn", WrapMode.ClampForever, this.AnimationDone);
				break;
			case AnimationType.REVOLVER_SHOOT:
				// The revolver's return clip has no "Return" suffix, so Play's default case gives
				// it full weight at once, with no fade-out.
				this.Play("joeRevolverStop", WrapMode.ClampForever, this.AnimationDone);
				break;
			default:
				// TALK and the other states have no return clip, so the done handling runs
				// immediately, with this request's state and callback, and plays idle.
				this.state = type;
				this.heroAnimationDoneCallback = callback;
				this.AnimationDone();
				return;
			}
			break;
		}
		// Reached by every case except the two start transitions, the cough and RETURN_TO_IDLE
		// without a return clip.
		this.state = type;
		this.heroAnimationDoneCallback = callback;
	}

	/// <summary>
	/// Sets the sick/normal weight split and rescales clip speeds. Example: percent 0.4 gives sick
	/// clips 0.4, normal clips 0.6, and speed Lerp(0.7, 0.75, 0.6) = 0.73. Percent 1 gives 0.7 and
	/// percent 0 gives 0.75.
	/// </summary>
	public void SetHeroSickness(float percent)
	{
		this.sickBlend = percent;
		this.anim["sickIdle"].weight = this.sickBlend;
		this.anim["sickWalkStart"].weight = this.sickBlend;
		this.anim["sickWalk"].weight = this.sickBlend;
		this.anim["idleNormal"].weight = 1f - this.sickBlend;
		this.anim["walkStart"].weight = 1f - this.sickBlend;
		this.anim["walk"].weight = 1f - this.sickBlend;
		float speed = Mathf.Clamp(Mathf.Lerp(ANIMATION_SPEED_SICK, ANIMATION_SPEED_NORMAL, 1f - percent), ANIMATION_SPEED_SICK, ANIMATION_SPEED_NORMAL);
		// This overwrites every clip's speed, so the chainsaw and fixed-speed clips set in Awake
		// must be pinned again here and below.
		foreach (AnimationState animationState in this.anim)
		{
			animationState.speed = speed;
			if (animationState.clip.name.StartsWith("run"))
			{
				animationState.speed = speed * RUN_SPEED_MULTIPLIER;
			}
			if (animationState.clip.name == "interactChainsaw" || animationState.clip.name == "interactChainsawReturn")
			{
				animationState.speed = ANIMATION_SPEED_CHAINSAW;
			}
		}
		this.anim["joeLayDownStandUp"].speed = ANIMATION_SPEED_NORMAL;
		this.anim["joeCrouching"].speed = ANIMATION_SPEED_NORMAL;
		this.anim["joeCrouchingReturn"].speed = ANIMATION_SPEED_CROUCHING;
	}

	public void Play(string animationToPlay, WrapMode wrapMode, Action callback = null)
	{
		// A clip missing from the component leaves everything unchanged. SetAnimation(type) still
		// records the new state afterwards.
		if (this.anim.GetClip(animationToPlay) == null)
		{
			if (Game.DEBUG_BUILD)
			{
				Debug.LogError("Animation " + animationToPlay + " is null");
			}
			return;
		}
		if (Game.DEBUG_BUILD)
		{
			Debug.Log("(" + GetType() + ") - Play:" + animationToPlay);
		}
		// The outgoing clip's time is captured before the reset loop rewinds it, so walk and run
		// can continue at the same point in the cycle.
		float time = this.anim[this.currentAnimation].time;
		this.isLerpingAnimations = false;
		foreach (AnimationState animationState in this.anim)
		{
			// Rewinds and disables every other clip. Clips that fade out (return, comb, stand-up,
			// crouch-return) start at weight 1; the rest start at 0 and are faded in or set
			// explicitly below.
			if (animationState.clip.name != "idleNormal" && animationState.clip.name != "sickIdle" && animationState.clip.name != "sickCough")
			{
				this.anim[animationState.clip.name].time = 0f;
				this.anim[animationState.clip.name].enabled = false;
				if (animationState.clip.name.EndsWith("Return") || animationState.clip.name == "idleCombHair" || animationState.clip.name == "idleCombMustache" || animationState.clip.name == "joeLayDownStandUp" || animationState.clip.name == "joeCrouchingReturn")
				{
					this.anim[animationState.clip.name].weight = 1f;
				}
				else
				{
					this.anim[animationState.clip.name].weight = 0f;
				}
			}
		}
		switch (animationToPlay)
		{
		// Both walkStart variants play together, split by sickBlend. For example, 0.25 gives
		// sickWalkStart 0.25 and walkStart 0.75.
		case "walkStart":
			this.anim["sickWalkStart"].enabled = true;
			this.anim["sickWalkStart"].weight = this.sickBlend;
			this.anim["sickWalkStart"].wrapMode = wrapMode;
			this.anim["walkStart"].enabled = true;
			this.anim["walkStart"].weight = 1f - this.sickBlend;
			this.anim["walkStart"].wrapMode = wrapMode;
			break;
		case "walk":
			this.anim["sickWalk"].enabled = true;
			this.anim["sickWalk"].weight = this.sickBlend;
			this.anim["sickWalk"].wrapMode = wrapMode;
			// Coming from RUN, the walk clips continue at the run clip's time; otherwise they
			// start at zero.
			this.anim["sickWalk"].time = ((this.state != AnimationType.RUN) ? 0f : time);
			this.anim["walk"].enabled = true;
			this.anim["walk"].weight = 1f - this.sickBlend;
			this.anim["walk"].wrapMode = wrapMode;
			this.anim["walk"].time = ((this.state != AnimationType.RUN) ? 0f : time);
			// The outgoing run clip is re-enabled at full weight on its higher layer and faded to
			// zero over 0.1 s. Walk therefore takes over gradually instead of snapping.
			if (this.state == AnimationType.RUN_START || this.state == AnimationType.RUN)
			{
				this.anim[this.currentAnimation].enabled = true;
				this.anim[this.currentAnimation].time = time;
				this.anim[this.currentAnimation].weight = 1f;
				this.lerpStartWeight = 1f;
				this.lerpTargetWeight = 0f;
				this.lerpStartTime = Time.time;
				this.lerpDuration = WALK_RUN_LERP_DURATION;
				this.animationToWeightLerp = this.anim[this.currentAnimation];
				this.isWeightLerping = true;
			}
			break;
		case "run":
			this.anim["sickWalk"].enabled = true;
			this.anim["sickWalk"].weight = this.sickBlend;
			this.anim["sickWalk"].wrapMode = wrapMode;
			// The walk clips keep running under run, at the previous clip's time unless the hero
			// is leaving walkStart.
			this.anim["sickWalk"].time = ((this.state != AnimationType.WALK_START) ? time : 0f);
			this.anim["walk"].enabled = true;
			this.anim["walk"].weight = 1f - this.sickBlend;
			this.anim["walk"].wrapMode = wrapMode;
			this.anim["walk"].time = ((this.state != AnimationType.WALK_START) ? time : 0f);
			this.anim[animationToPlay].enabled = true;
			this.anim[animationToPlay].wrapMode = wrapMode;
			// After runStart (via AnimationDone, while state is still RUN_START) run starts at
			// full weight. From walking, it fades in from 0 to 1 over 0.1 s.
			if (this.state == AnimationType.RUN_START)
			{
				this.anim[animationToPlay].weight = 1f;
			}
			else
			{
				this.anim[animationToPlay].weight = 0f;
				this.anim[animationToPlay].time = ((this.state != AnimationType.WALK_START) ? time : 0f);
				this.lerpStartWeight = 0f;
				this.lerpTargetWeight = 1f;
				this.lerpStartTime = Time.time;
				this.lerpDuration = WALK_RUN_LERP_DURATION;
				this.animationToWeightLerp = this.anim[animationToPlay];
				this.isWeightLerping = true;
			}
			break;
		// Idle is the same sick/normal weight split; these two clips were skipped by the reset
		// loop, so only their weights and wrap mode change.
		case "idleNormal":
			this.anim["sickIdle"].enabled = true;
			this.anim["sickIdle"].weight = this.sickBlend;
			this.anim["sickIdle"].wrapMode = wrapMode;
			this.anim["idleNormal"].enabled = true;
			this.anim["idleNormal"].weight = 1f - this.sickBlend;
			this.anim["idleNormal"].wrapMode = wrapMode;
			break;
		case "exitLow":
			this.anim[animationToPlay].enabled = true;
			this.anim[animationToPlay].weight = 0f;
			this.anim[animationToPlay].wrapMode = wrapMode;
			// The fade-in is measured in clip time: weight reaches 1 once the clip has played
			// BLENDING_TIME seconds.
			this.lerpState = LerpType.ANIMATION_IN;
			this.lerpInEndTime = BLENDING_TIME;
			this.isLerpingAnimations = true;
			break;
		case "pickupLow":
		case "pickupMiddle":
		case "pickupMiddleLow":
		case "pickupHigh":
		case "pickupDrawer":
		case "pickupCard":
		case "interactLow":
		case "interactMiddleLow":
		case "interactMiddle":
		case "interactHigh":
		case "interactDrawer":
		case "interactCard":
		case "lookLow":
		case "lookMiddle":
		case "lookHigh":
		case "interactKatana":
		case "interactChainsaw":
			// Action clips start at weight 0 and fade in over their first 0.3 s of clip time,
			// uncovering the idle layer gradually.
			this.anim[animationToPlay].enabled = true;
			this.anim[animationToPlay].weight = 0f;
			this.anim[animationToPlay].wrapMode = wrapMode;
			this.lerpState = LerpType.ANIMATION_IN;
			this.lerpInEndTime = BLENDING_TIME;
			this.isLerpingAnimations = true;
			break;
		case "joeLayDownStandUp":
		case "joeCrouchingReturn":
		case "idleCombHair":
		case "idleCombMustache":
		case "pickupLowReturn":
		case "pickupMiddleReturn":
		case "pickupMiddleLowReturn":
		case "pickupHighReturn":
		case "pickupDrawerReturn":
		case "pickupCardReturn":
		case "interactLowReturn":
		case "interactMiddleLowReturn":
		case "interactMiddleReturn":
		case "interactHighReturn":
		case "interactDrawerReturn":
		case "interactCardReturn":
		case "lookLowReturn":
		case "lookMiddleReturn":
		case "lookHighReturn":
		case "interactKatanaReturn":
		case "interactChainsawReturn":
			this.anim[animationToPlay].enabled = true;
			this.anim[animationToPlay].wrapMode = wrapMode;
			this.lerpState = LerpType.ANIMATION_OUT;
			// Example: a 1.2 s return clip starts fading at 0.9. A clip shorter than 0.3 s gets a
			// negative start, so it fades from its first frame.
			this.lerpOutStartTime = this.anim[animationToPlay].length - BLENDING_TIME;
			this.isLerpingAnimations = true;
			break;
		default:
			// Clips without a case (runStart, talk, warp, revolver, cryo, lay-down and others)
			// take full weight immediately, with no fade.
			this.anim[animationToPlay].enabled = true;
			this.anim[animationToPlay].weight = 1f;
			this.anim[animationToPlay].wrapMode = wrapMode;
			break;
		}
		// Updated only after a successful play, so a missing clip leaves the previous name in
		// place for the fades and Save.
		this.currentAnimation = animationToPlay;
		if (callback != null)
		{
			// The callback's coroutine runs on this component, so Unity stops it if this object is
			// disabled or destroyed.
			StartCoroutine(this.anim.SetAnimationDoneCallback(animationToPlay, callback));
		}
	}

	protected void AnimationStartDone()
	{
		// A start clip's callback is ignored if another request changed state in the meantime,
		// e.g. an interact requested during walkStart.
		if (this.state == AnimationType.WALK_START || this.state == AnimationType.RUN_START)
		{
			this.AnimationDone();
		}
	}

	protected void AnimationDone()
	{
		// The caller's hook runs before the follow-up. If it makes a new request, the switch below
		// reads that new state instead.
		if (this.heroAnimationDoneCallback != null)
		{
			this.heroAnimationDoneCallback();
		}
		switch (this.state)
		{
		// Finished action clips move on to their return clip. SICK_COUGH is listed, but the cough
		// request never stores it as state.
		case AnimationType.PICKUP_LOW:
		case AnimationType.PICKUP_DRAWER:
		case AnimationType.PICKUP_CARD:
		case AnimationType.PICKUP_MEDIUM_LOW:
		case AnimationType.PICKUP_MEDIUM:
		case AnimationType.PICKUP_HIGH:
		case AnimationType.INTERACT_LOW:
		case AnimationType.INTERACT_DRAWER:
		case AnimationType.INTERACT_CARD:
		case AnimationType.INTERACT_MEDIUM_LOW:
		case AnimationType.INTERACT_MEDIUM:
		case AnimationType.INTERACT_HIGH:
		case AnimationType.LOOK_LOW:
		case AnimationType.LOOK_MEDIUM:
		case AnimationType.LOOK_HIGH:
		case AnimationType.SICK_COUGH:
		case AnimationType.REVOLVER_SHOOT:
		case AnimationType.INTERACT_KATANA:
		case AnimationType.INTERACT_CHAINSAW:
			this.SetAnimation(AnimationType.RETURN_TO_IDLE, null);
			break;
		// State is assigned after Play, so Play still sees WALK_START/RUN_START: run starts at
		// full weight and walk starts from zero. The stored callback stays set here.
		case AnimationType.WALK_START:
			this.Play("walk", WrapMode.Loop, null);
			this.state = AnimationType.WALK;
			break;
		case AnimationType.RUN_START:
			this.Play("run", WrapMode.Loop, null);
			this.state = AnimationType.RUN;
			break;
		case AnimationType.REVOLVER_SHOOT_START:
			this.SetAnimation(AnimationType.REVOLVER_SHOOT_CYCLE, null);
			break;
		case AnimationType.CRYO_CRAWL:
			this.SetAnimation(AnimationType.CRYO_IDLE, null);
			break;
		// Looping and held states have no follow-up; only the stored callback runs.
		case AnimationType.IDLE:
		case AnimationType.EXIT_LOW:
		case AnimationType.WALK:
		case AnimationType.RUN:
			break;
		default:
			// Everything else, including a finished return clip (state RETURN_TO_IDLE), talk,
			// warp, stand-up and cocktail, goes to idle.
			this.SetAnimation(AnimationType.IDLE, null);
			break;
		}
	}

	private void Update()
	{
		if (this.isLerpingAnimations)
		{
			this.CalculateAnimationLerping();
		}
		if (this.isWeightLerping)
		{
			this.CalculateWeightLerping();
		}
	}

	/// <summary>
	/// Progress follows clip time, so it respects clip speed. Example fade-in: time 0.15 s gives
	/// 0.15/0.3 = 0.5 weight. Example fade-out with start 0.9 and length 1.2: time 1.05 gives 1 -
	/// 0.15/0.3 = 0.5. The flag stays set until the next Play; the clamp holds the end weight.
	/// </summary>
	private void CalculateAnimationLerping()
	{
		switch (this.lerpState)
		{
		case LerpType.ANIMATION_IN:
			this.lerpCalculations = Mathf.Clamp01(this.anim[this.currentAnimation].time / this.lerpInEndTime);
			this.anim[this.currentAnimation].weight = Mathf.Lerp(0f, 1f, this.lerpCalculations);
			break;
		case LerpType.ANIMATION_OUT:
			if (this.anim[this.currentAnimation].time >= this.lerpOutStartTime)
			{
				this.lerpCalculations = Mathf.Clamp01((this.anim[this.currentAnimation].time - this.lerpOutStartTime) / (this.anim[this.currentAnimation].length - this.lerpOutStartTime));
				this.anim[this.currentAnimation].weight = Mathf.Lerp(1f, 0f, this.lerpCalculations);
			}
			break;
		}
	}

	/// <summary>
	/// Uses wall-clock time. Example: fading from 1 to 0 over 0.1 s, 0.05 s after the start the
	/// weight is 0.5. Once progress reaches 1 the weight is exactly the target and the fade ends.
	/// </summary>
	private void CalculateWeightLerping()
	{
		// The AnimationState's bool conversion returns early when no state is held.
		if (!this.isWeightLerping || !this.animationToWeightLerp)
		{
			return;
		}
		this.lerpProgress = Mathf.Clamp01((Time.time - this.lerpStartTime) / this.lerpDuration);
		this.animationToWeightLerp.weight = (1f - this.lerpProgress) * this.lerpStartWeight + this.lerpProgress * this.lerpTargetWeight;
		this.isWeightLerping = (this.lerpProgress < 1f);
		if (!this.isWeightLerping)
		{
			this.animationToWeightLerp = null;
		}
	}

	public enum AnimationType
	{
		IDLE,
		WALK,
		RUN,
		PICKUP_LOW,
		PICKUP_DRAWER,
		PICKUP_CARD,
		PICKUP_MEDIUM_LOW,
		PICKUP_MEDIUM,
		PICKUP_HIGH,
		INTERACT_LOW,
		INTERACT_DRAWER,
		INTERACT_CARD,
		INTERACT_MEDIUM_LOW,
		INTERACT_MEDIUM,
		INTERACT_HIGH,
		LOOK_LOW,
		LOOK_MEDIUM,
		LOOK_HIGH,
		TALK,
		WARP,
		WALK_START,
		RUN_START,
		RETURN_TO_IDLE,
		EXIT_LOW,
		SICK_COUGH,
		SICK_WALK,
		LAY_DOWN_STAND_UP,
		LAY_DOWN,
		DRINK_COCKTAIL,
		REVOLVER_SHOOT_START,
		REVOLVER_SHOOT_CYCLE,
		REVOLVER_SHOOT,
		REVOLVER_SHOOT_STOP,
		CRYO_CRAWL,
		CRYO_IDLE,
		CRYO_WATER,
		CROUCHING,
		CROUCHING_RETURN,
		INTERACT_KATANA,
		INTERACT_CHAINSAW
	}

	public delegate void HeroAnimationDone();

	/// <summary>
	/// Selects how CalculateAnimationLerping reads clip time: fade up from the start or fade down
	/// near the end.
	/// </summary>
	public enum LerpType
	{
		ANIMATION_IN,
		ANIMATION_OUT
	}
}
