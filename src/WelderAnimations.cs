/*
 * Drives a welder through idle, work-start, work and work-stop clips and starts or stops the
 * linked SparkEffects to match. Each pass hands PlayLoopAnimations to PlayWithCallback as the
 * callback that picks the next clip. Random counters set how many work and idle passes run before
 * the state changes.
 */
using UnityEngine;

public class WelderAnimations : CharacterAnimations {

	[SerializeField] private SparkEffects sparkEffects;
	[SerializeField] private DelayedAudioTrigger helmetSoundTrigger;

	private int welderAnimLoopTimes;
	private CharacterAnimations.CharacterAnim welderState;

	protected override void Awake()
	{
		if (sparkEffects == null)
		{
			Debug.LogError(GetType() + " - Missing \"sparkEffects\" component on \"" + name + "\" gameobject");
			gameObject.SetActive(false);
			return;
		}
	}

	protected override void Start()
	{
		walkVector = new Vector3(walkSpeed, 0, 0);
		// Integer Random.Range excludes the upper bound, so with maxWorkCycles 4 this yields 1 to
		// 3.
		welderAnimLoopTimes = Random.Range(1, maxWorkCycles);
		welderState = CharacterAnim.WORK_START;
		GetComponent<Animation>().wrapMode = WrapMode.Default;
		PlayLoopAnimations();
	}

	protected override void PlayLoopAnimations()
	{
		string anim = string.Empty;
		switch (welderState)
		{
		case CharacterAnim.IDLE:
			// Without a work-stop clip, work switches straight to idle, so the sparks stop here.
			if (sparkEffects.IsEnabled())
			{
				sparkEffects.StopSparkEffects();
			}
			// Checked before the decrement. With a count of 2 the idle clip plays four times:
			// three passes bring it to -1, then the fourth switches state and draws and decrements
			// a new work count, but still plays idle.
			if (welderAnimLoopTimes < 0)
			{
				if (animationWorkStart != string.Empty)
				{
					welderState = CharacterAnim.WORK_START;
				}
				else
				{
					welderState = CharacterAnim.WORK;
				}
				welderAnimLoopTimes = Random.Range(1, maxWorkCycles);
			}
			welderAnimLoopTimes--;
			anim = animationIdle;

			break;

		case CharacterAnim.WORK_START:
			welderState = CharacterAnim.WORK;
			anim = animationWorkStart;
			if (helmetSoundTrigger != null)
			{
				helmetSoundTrigger.Play();
			}
			break;

		case CharacterAnim.WORK:
			if (welderAnimLoopTimes < 0)
			{
				if (animationWorkStop != string.Empty)
				{
					welderState = CharacterAnim.WORK_STOP;
				}
				else
				{
					welderState = CharacterAnim.IDLE;
				}
				// The idle count is drawn here, and this call still plays the work clip once more.
				welderAnimLoopTimes = Random.Range(1, maxIdleCycles);
			}
			else if (!sparkEffects.IsEnabled())
			{
				sparkEffects.StartSparkEffects();
			}
			welderAnimLoopTimes--;
			anim = animationWork;
			break;

		case CharacterAnim.WORK_STOP:
			sparkEffects.StopSparkEffects();
			welderState = CharacterAnim.IDLE;
			anim = animationWorkStop;
			break;
		}

		StartCoroutine(GetComponent<Animation>().PlayWithCallback(anim, PlayLoopAnimations));
	}
}
