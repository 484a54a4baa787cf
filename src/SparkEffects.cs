/*
 * Switches a group of spark effects on and off at random intervals: renderers, particle systems,
 * tinter marker colours and an audio loop. StartSparkEffects arms the cycle. Update then flips
 * between ShowSparks and HideSparks each time the current delay passes, and each of those draws
 * the next delay from its own on or off range. StopSparkEffects or the inherited disabled flag
 * ends the cycle and leaves everything hidden.
 */
using UnityEngine;

public class SparkEffects : ClickableObject {

	[SerializeField] private bool playOnStart;

	[SerializeField] private float minSparksOnTime = 0.2f;
	[SerializeField] private float maxSparksOnTime = 1.99f;

	[SerializeField] private float minSparksOffTime = 0.2f;
	[SerializeField] private float maxSparksOffTime = 0.99f;

	[SerializeField] private ParticleSystem[] particleSystems;

	[SerializeField] private Renderer[] objectsAffected;

	[SerializeField] private MarkerChanges[] markers;

	[SerializeField] private AudioLoop audioLoop;

	[System.Serializable]
	private class MarkerChanges {
		public HeroTinter tinter;
		public string markerName;
		public Color activeColor;
		public Color inactiveColor;
	}

	private bool continueTogglingSparks = false;
	private bool sparksVisible = false;

	//Wait for "x seconds" by comparing against the start time
	private float startTime = 0f;
	private float delay;

	protected override void Awake()
	{
		base.Awake();

		// A missing tinter is only logged; ShowSparks and HideSparks skip such entries.
		foreach (MarkerChanges markerChange in markers)
		{
			if (markerChange.tinter == null)
			{
				Debug.LogError( GetType() + " - Have an assigned marker change but missing a Tinter reference in the \"" + name + "\" GameObject." );
			}
		}

		StopSparkEffects(); // make sure all effects are turned off at start
	}

	protected override void Start()
	{
		base.Start();

		if (playOnStart && !disabled)
		{
			StartSparkEffects();
		}
	}
	
	protected override void Update()
	{
		base.Update();

		// Hides once when the cycle has ended or the object is disabled, then stays idle. The
		// sparksVisible check keeps the hiding from repeating every frame.
		if (disabled || !continueTogglingSparks) {
			if( sparksVisible ) {
				HideSparks();
			}
			return;
		}
		

		//We have passed the time to wait, so toggle the sparks.
		if (Time.time - startTime > delay)
		{
			if (sparksVisible) {
				HideSparks();
			}
			else {
				ShowSparks( );
			}
		}
	}

	public void StartSparkEffects()
	{
		if (!disabled) {
			startTime = Time.time;
			// The first wait before the sparks appear uses the on-time range, not the off range.
			delay =  Random.Range(minSparksOnTime, maxSparksOnTime);
			continueTogglingSparks = true;
		}
	}

	public void StopSparkEffects()
	{
		continueTogglingSparks = false;
		HideSparks();
	}

	public bool IsEnabled()
	{
		return continueTogglingSparks;
	}

	private void ShowSparks()
	{
		if (disabled) {
			return;
		}

		foreach (Renderer r in objectsAffected)
		{
			// Each affected renderer's GameObject must carry a ClickableObject. It is activated
			// while the sparks show and deactivated when they hide.
			r.gameObject.GetComponent<ClickableObject>().Activate( false );
			r.enabled = true;
		}

		foreach (ParticleSystem p in particleSystems)
		{
			p.enableEmission = true;
			p.Play();
		}

		foreach (MarkerChanges markerColor in markers)
		{
			if (markerColor.tinter != null)
			{
				markerColor.tinter.SetMarkerColor(markerColor.markerName, markerColor.activeColor, false);
			}
		}

		if (audioLoop != null)
		{
			audioLoop.Play();
		}

		// Showing sets the next wait from the on range, so with the defaults the sparks stay
		// visible for 0.2 to 1.99 seconds.
		delay = Random.Range(minSparksOnTime, maxSparksOnTime);
		startTime = Time.time;
		sparksVisible = true;
	}
	
	//The spark item is not active. Turn it off.
	private void HideSparks()
	{
		foreach (Renderer r in objectsAffected)
		{
			r.gameObject.GetComponent<ClickableObject>().Deactivate(false);
			r.enabled = false;
		}

		foreach (ParticleSystem p in particleSystems)
		{
			p.enableEmission = false;
			p.Stop();
		}

		foreach (MarkerChanges markerColor in markers)
		{
			if (markerColor.tinter != null)
			{
				markerColor.tinter.SetMarkerColor(markerColor.markerName, markerColor.inactiveColor, false);
			}
		}

		if (audioLoop != null)
		{
			audioLoop.Stop();
		}
		
		startTime = Time.time;
		sparksVisible = false;
		delay = Random.Range(minSparksOffTime, maxSparksOffTime);
	}
}
