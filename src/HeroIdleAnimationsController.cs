/*
 * Plays one of two special idle clips, chosen at random, after a random wait between the
 * serialized minimum and maximum, but only while the hero is in the plain IDLE animation and not
 * sick. A held mouse button, an open dialogue or detected console input resets the wait every
 * frame. Otherwise the counter advances.
 */
using UnityEngine;

public class HeroIdleAnimationsController : MonoBehaviour
{
	[SerializeField] private float minIdleAnimStartTime = 5.0f;
	[SerializeField] private float maxIdleAnimStartTime = 20.0f;

	private float timeCounter = 0.0f;
	private float timeToPlaySpecialIdle = 0.0f;
	private HeroAnimation heroAnim;
	private HeroController heroCtrl;

	void Start()
	{
		heroAnim = GetComponent<HeroAnimation>();
		if(heroAnim == null)
		{
			Debug.LogError(GetType () + " - Error: Unable to get HeroAnimation component from " + name);
			gameObject.SetActive(false);
		}

		heroCtrl = GetComponent<HeroController>();
		if(heroCtrl == null)
		{
			Debug.LogError(GetType () + " - Error: Unable to get HeroController component from " + name);
			gameObject.SetActive(false);
		}

		ResetTimer();
	}

	void LateUpdate()
	{
		// Player input -->> Reset timer
		if(Input.GetMouseButton(0) || DialogController.IsDialogueWindowOnScreen())
		{
			ResetTimer();
		}

		// Console input -> Reset timer
		else if(ConsoleController.Instance &&
		   ConsoleController.Instance.Rewired &&
		   ConsoleController.Instance.Rewired.DetectedConsoleInput)
		{
			ResetTimer();
		}
		else
		{
			CalculateSpecialIdleAnimations();
		}
	}
	
	void CalculateSpecialIdleAnimations()
	{
		// Special idle animations: time to play one?
		if(timeCounter > timeToPlaySpecialIdle)
		{
			// If the hero is moving or already playing a special idle, we don't update this counter
			if(heroAnim.GetAnimation() != HeroAnimation.AnimationType.IDLE || heroCtrl.IsSick())
				return;

			string animToPlay = Random.Range(0.0f, 1.0f) < 0.5f ? "idleCombMustache" : "idleCombHair";
			heroAnim.Play(animToPlay, WrapMode.Default, null);
			ResetTimer();
			
			if(Game.DEBUG_BUILD) Debug.Log("(" + GetType() + ") - Playing \"" + animToPlay + "\".");
		}
		
		timeCounter += Time.deltaTime;
	}

	public void ResetTimer ()
	{
		timeCounter = 0;
		// Each reset draws a new wait, for example 12.3 s with the defaults of 5 and 20.
		timeToPlaySpecialIdle = Random.Range(minIdleAnimStartTime, maxIdleAnimStartTime);
	}
}
