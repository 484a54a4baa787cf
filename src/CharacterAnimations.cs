/*
 * Drives a character's Animation component in two ways: one-off named clips through PlayAnimation,
 * and a self-repeating idle/work cycle through PlayLoopAnimations, which passes itself as the
 * completion callback to PlayWithCallback. The last one-off name and the last loop name are stored
 * in PersistentData under the object's name. Start replays the one-off if present, else the loop
 * clip, else animationIdle. Walking clips set isWalking, after which FixedUpdate moves the object
 * by walkVector each physics step. Most named clips set state to OTHER, which makes the next loop
 * callback stop the chain.
 */
using System;
using UnityEngine;

public class CharacterAnimations : MonoBehaviour {

	public string animationIdle;
	public string animationWorkStart;
	public string animationWork;
	public string animationWorkStop;
	public string animationTalk;
	/// <summary>
	/// Current phase of the loop cycle. It defaults to IDLE, the first enum value.
	/// </summary>
	private CharacterAnim state;
	/// <summary>
	/// Remaining repeats in the current loop phase. When it drops below zero, the next callback
	/// switches phase.
	/// </summary>
	private int animLoopTimes = 0;
	protected float animSpeed = 0.75f;
	protected float fadeLength = 0.3f;
	public int maxIdleCycles = 3;
	public int maxWorkCycles = 10;

	public float walkSpeed = 0;
	protected bool isWalking = false;
	protected Vector3 walkVector;

	[SerializeField]
	private DelayedAudioTrigger workSoundAudioTrigger = null;
	
	protected virtual void Awake() {
		// Built once from walkSpeed, so changing walkSpeed after Awake does not change movement.
		// It is added every FixedUpdate, so the speed is units per physics step along x only.
		walkVector = new Vector3(walkSpeed, 0, 0);
	}
	
	// Use this for initialization
	protected virtual void Start () {
		// A stored one-off animation takes priority over a stored loop animation.
		if(PersistentData.HasKey(gameObject.name + PersistentData.CHARACTERS_LAST_SINGLE_ANIMATION)){
			PlayAnimation(PersistentData.GetString(gameObject.name + PersistentData.CHARACTERS_LAST_SINGLE_ANIMATION));
		}else if(PersistentData.HasKey(gameObject.name + PersistentData.CHARACTERS_LAST_LOOP_ANIMATION)){
			// Restores the loop. With state at IDLE and animLoopTimes at 0, the first callback
			// drops the count to -1 and plays idle. The next callback then moves on to the work
			// phase.
			StartCoroutine(GetComponent<Animation>().PlayWithCallback(PersistentData.GetString(gameObject.name + PersistentData.CHARACTERS_LAST_LOOP_ANIMATION), PlayLoopAnimations));
		}else if(animationIdle != ""){
			// Once makes the idle clip stop at its end instead of looping; the callback passed
			// with it then starts the loop cycle.
			GetComponent<Animation>().wrapMode = WrapMode.Once;
			StartCoroutine(GetComponent<Animation>().PlayWithCallback(animationIdle, PlayLoopAnimations));
		}
	}
	
	private void FixedUpdate(){
		if (isWalking) {
			transform.position += walkVector;
		}
	}

	private void OnBecameInvisible() {
		if (isWalking) {
			Debug.Log("TODO: Deactivating " + gameObject.name + " , onBecameInvisible()");
		}
	}

	/// <summary>
	/// Destroying a walking character deactivates the ClickableObject on the same object, if it has
	/// one.
	/// </summary>
	private void OnDestroy() {
		if (isWalking) {
			ClickableObject clickableObject = GetComponent<ClickableObject>();
			if (clickableObject != null) {
				if(Game.DEBUG_BUILD){
					Debug.Log("Deactivating " + gameObject.name + " , onDestroy()");
				}
				clickableObject.Deactivate();
			}
		}
	}

	/// <summary>
	/// Most cases store the requested name under the one-off key so Start can replay it after a
	/// reload. Cases that set state to OTHER also stop the loop cycle at its next callback.
	/// </summary>
	public void PlayAnimation(string animationToPlay, string returnAnimation = null){
		switch(animationToPlay){
			case "scientistIdle":
				PersistentData.SetString(gameObject.name + PersistentData.CHARACTERS_LAST_SINGLE_ANIMATION, animationToPlay);
				// Facing is set absolutely here: negative x scale for idle, positive x scale for
				// the talk and walk cases. "flip" instead negates whatever scale is current.
				transform.localScale = new Vector3(-Math.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
				
				state = CharacterAnim.IDLE;
				// With 3, the idle clip plays five more times after this first play before work
				// begins. The callback that switches phase still queues the idle clip once more.
				animLoopTimes = 3;
				StartCoroutine(GetComponent<Animation>().PlayWithCallback(animationIdle, PlayLoopAnimations));
				break;
			case "scientistTalkIdle":
				PersistentData.SetString(gameObject.name + PersistentData.CHARACTERS_LAST_SINGLE_ANIMATION, animationToPlay);
				state = CharacterAnim.OTHER;
				transform.localScale = new Vector3(Math.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
				GetComponent<Animation>().Play("scientistIdle");
				break;
			case "scientistTalk":
				// Stores "scientistTalkIdle" rather than "scientistTalk", so a reload restores the
				// still talking pose, not the talk loop.
				PersistentData.SetString(gameObject.name + PersistentData.CHARACTERS_LAST_SINGLE_ANIMATION, "scientistTalkIdle");
				state = CharacterAnim.OTHER;
				transform.localScale = new Vector3(Math.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
				GetComponent<Animation>()["talk"].wrapMode = WrapMode.Loop;
				Transform scientistHead = transform.Find("ctrlJoeScale/ctrlJoeHip/ctrlJoeChestLower/ctrlJoeChestUpper/ctrlJoeChestHead");
				// Adding the head as mixing transform limits the talk clip to the head and its
				// children, leaving the body to other clips.
				GetComponent<Animation>()["talk"].AddMixingTransform(scientistHead);
				GetComponent<Animation>().Play("talk");
				break;
			case "scientistWalk":
				PersistentData.SetString(gameObject.name + PersistentData.CHARACTERS_LAST_SINGLE_ANIMATION, animationToPlay);
				state = CharacterAnim.OTHER;
				transform.localScale = new Vector3(Math.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
				GetComponent<Animation>().wrapMode = WrapMode.Loop;
				GetComponent<Animation>()["scientistWalkCycle"].speed = 0.67f;
				GetComponent<Animation>().Play("scientistWalkCycle");
				isWalking = true;
				break;
			case "walk":
				PersistentData.SetString(gameObject.name + PersistentData.CHARACTERS_LAST_SINGLE_ANIMATION, animationToPlay);
				state = CharacterAnim.OTHER;
				GetComponent<Animation>().wrapMode = WrapMode.Loop;
				GetComponent<Animation>()["walk"].speed = 0.67f;
				GetComponent<Animation>().Play("walk");
				isWalking = true;
				break;
			case "crocodileEatandCrawlAway":
				PersistentData.SetString(gameObject.name + PersistentData.CHARACTERS_LAST_SINGLE_ANIMATION, animationToPlay);
				state = CharacterAnim.OTHER;
				GetComponent<Animation>().wrapMode = WrapMode.Once;
				GetComponent<Animation>().Play("crocodileEatandCrawlAway");
				// isWalking is set even though the clip plays once. Nothing here clears it, so
				// FixedUpdate keeps moving the object.
				isWalking = true;
				break;
			case "lambertShotWalk":
				PersistentData.SetString(gameObject.name + PersistentData.CHARACTERS_LAST_SINGLE_ANIMATION, animationToPlay);
				state = CharacterAnim.OTHER;
				GetComponent<Animation>().wrapMode = WrapMode.Loop;
				GetComponent<Animation>()["sickWalk"].speed = 0.8f;
				GetComponent<Animation>().Play("sickWalk");
				isWalking = true;
				break;
			case "doctorTalkStop":
				state = CharacterAnim.OTHER;
				GetComponent<Animation>()["talkStart"].speed = -1;
				// Plays talkStart backwards: speed -1 with the time set to the clip's length makes
				// it run from the end back to the start.
				GetComponent<Animation>()["talkStart"].time = GetComponent<Animation>()["talkStart"].length;
				PlayCharacterAnimation("talkStart", returnAnimation);
				break;
			case "talkStart":
				state = CharacterAnim.OTHER;
				GetComponent<Animation>()["talkStart"].speed = 1;
				GetComponent<Animation>()["talkStart"].time = 0;
				PlayCharacterAnimation(animationToPlay, returnAnimation);
				break;
			case "talkHead":
				state = CharacterAnim.OTHER;
				GetComponent<Animation>()["talk"].wrapMode = WrapMode.Loop;
				Transform rabbthHead = transform.Find("ctrlJoeScale/ctrlJoeHip/ctrlJoeChestLower/ctrlJoeChestUpper/ctrlJoeChestHead");
				GetComponent<Animation>()["talk"].AddMixingTransform(rabbthHead);
				GetComponent<Animation>().CrossFade("talk");
				break;
			case "flip":
				PersistentData.SetString(gameObject.name + PersistentData.CHARACTERS_LAST_SINGLE_ANIMATION, animationToPlay);
				transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
				break;
			case "interactMiddle":
				GetComponent<Animation>()["interactMiddle"].speed = 0.8f;
				GetComponent<Animation>()["interactMiddleReturn"].speed = 0.8f;
				GetComponent<Animation>().CrossFade(animationToPlay);
				// The return clip is queued with no fade and starts once interactMiddle and any
				// other playing clips have completed.
				GetComponent<Animation>().CrossFadeQueued(returnAnimation, 0, QueueMode.CompleteOthers);
				break;
			case "bartenderMixStart":
			case "bartenderMixCycle":
			case "bartenderMixStop":
			case "bartenderMixingDrink":
			case "bartenderIdle":
				// When a return clip is given, that name is stored, so a reload restores the clip
				// the bartender settles into.
				if(returnAnimation != null){
					PersistentData.SetString(gameObject.name + PersistentData.CHARACTERS_LAST_SINGLE_ANIMATION, returnAnimation);
				}else{
					PersistentData.SetString(gameObject.name + PersistentData.CHARACTERS_LAST_SINGLE_ANIMATION, animationToPlay);
				}
				PlayCharacterAnimation(animationToPlay, returnAnimation);
				break;
			default:
				PlayCharacterAnimation(animationToPlay, returnAnimation);
				break;
		}
	}

	/// <summary>
	/// With a return clip, this crossfades over fadeLength (0.3 s) and queues the return clip to
	/// fade in after the others complete. Without one, it uses Unity's default crossfade length.
	/// </summary>
	protected void PlayCharacterAnimation(string animationToPlay, string returnAnimation = null){
		if(returnAnimation != null){
			GetComponent<Animation>().CrossFade(animationToPlay, fadeLength);
			GetComponent<Animation>().CrossFadeQueued(returnAnimation, fadeLength, QueueMode.CompleteOthers);
		} else {
			GetComponent<Animation>().CrossFade(animationToPlay);
		}
	}

	/// <summary>
	/// Cycles IDLE, then WORK_START when set, then WORK, then WORK_STOP when set, then back to
	/// IDLE. Each call picks a clip, rewinds it and plays it with itself as callback.
	/// </summary>
	protected virtual void PlayLoopAnimations() {
		String nextAnimation = string.Empty;
		switch(state) {
			case CharacterAnim.IDLE:
				if (animLoopTimes < 0) {
					if(animationWorkStart != string.Empty) {
						state = CharacterAnim.WORK_START;
					} else {
						state = CharacterAnim.WORK;
					}
					
					// Random.Range on ints excludes the maximum, so with maxWorkCycles 10 this is
					// 1 to 9. It is decremented right after.
					animLoopTimes = UnityEngine.Random.Range(1, maxWorkCycles);
				}
				animLoopTimes--;
				nextAnimation = animationIdle;
				// Only idle plays are stored as the loop animation, so a reload always resumes the
				// cycle from idle.
				PersistentData.SetString(gameObject.name + PersistentData.CHARACTERS_LAST_LOOP_ANIMATION, nextAnimation);
				break;
			case CharacterAnim.WORK_START:
				state = CharacterAnim.WORK;
				nextAnimation = animationWorkStart;
				break;
			case CharacterAnim.WORK:
				if (animLoopTimes < 0) {
					if(animationWorkStop != string.Empty) {
						state = CharacterAnim.WORK_STOP;
					} else {
						state = CharacterAnim.IDLE;
					}
					animLoopTimes = UnityEngine.Random.Range(1, maxIdleCycles);
				}
				animLoopTimes--;
				nextAnimation = animationWork;
				// The work sound fires on every play of the work clip.
				if(workSoundAudioTrigger != null) {
					workSoundAudioTrigger.Play();
				}
				break;
			case CharacterAnim.WORK_STOP:
				state = CharacterAnim.IDLE;
				nextAnimation = animationWorkStop;
				break;
			case CharacterAnim.OTHER:
				// OTHER ends the chain without queuing a clip. Only
				// PlayAnimation("scientistIdle"), which sets IDLE and starts a clip with this
				// callback, restarts it.
				return;
			default:
				Debug.LogError("non existing character animation: " + gameObject.name + ", for state: " + state);
				return;
		}
		// Rewinding to zero makes a repeated play of the same clip start from its beginning.
		GetComponent<Animation>()[nextAnimation].time = 0;
		StartCoroutine(GetComponent<Animation>().PlayWithCallback(nextAnimation, PlayLoopAnimations));
	}

	protected enum CharacterAnim {
		IDLE,
		WORK_START,
		WORK,
		WORK_STOP,
		OTHER,
	}
}
