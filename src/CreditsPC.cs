using System;
using UnityEngine;

/// <summary>
/// Implement the functionality needed to create the scrolling credits.
/// </summary>
public class CreditsPC : MonoBehaviour
{
	/// <summary>
	/// Vertical gaps in local units. creditsHeight sums them to give each line a position going
	/// downward.
	/// </summary>
	private const float HEADING_SPACING = 2.9f;
	private const float LINE_SPACING = 2.8f;
	private const float SPACING_BETWEEN = 0.9f;
	private const float LOGO_COPYRIGHT_SPACING = 6.5f;

	[SerializeField] private bool playOnStart;
	[SerializeField] private float scrollingSpeed;
	[SerializeField] private GameObject titlePrefab;
	[SerializeField] private GameObject textPrefab;
	[SerializeField] private GameObject copyrightTextPrefab;
	[SerializeField] private float creditsSpacing;
	[SerializeField] private Logo hofLogo;
	[SerializeField] private Logo meridianLogo;
	[SerializeField] private Logo veltatecLogo;

	[SerializeField] private AudioSource audioController;
	[SerializeField] private float musicFadeInSec;
	[SerializeField] private float maxVolume;

	private bool shouldAnimate;
	private float creditsHeight;

	private Vector3 startPos = Vector3.zero;
	private Vector3 copyrightStartPos = Vector3.zero;

	private ClickableObject copyrightObj;
	private ClickableObject clickObj;

	private AudioState audioState = AudioState.None;

	private enum AudioState
	{
		FadeIn,
		FadeOut,
		None
	}

	[Serializable]
	private class Logo
	{
		public GameObject prefab;
		public float spacing;

		[HideInInspector]
		public ClickableObject obj;
		[HideInInspector]
		public Vector3 startPos = Vector3.zero;
	}


	/// <summary>
	/// Unity methods.
	/// </summary>
	private void Awake()
	{
		HelperFuncs.Assert(this, titlePrefab != null, "titlePrefab is null");
		HelperFuncs.Assert(this, textPrefab != null, "textPrefab is null");
		HelperFuncs.Assert(this, copyrightTextPrefab != null, "copyrightTextPrefab is null");
		HelperFuncs.Assert(this, hofLogo != null, "hofLogo is null");
		HelperFuncs.Assert(this, meridianLogo != null, "meridianLogo is null");
		HelperFuncs.Assert(this, audioController != null, "audioController is null");
	}

	/// <summary>
	/// Unity methods.
	/// </summary>
	private void Start()
	{
		clickObj = GetComponent<ClickableObject>();
		HelperFuncs.Assert(this, clickObj != null, "clickObj is null");

		startPos = transform.position;
		Init();

		//Play right at the start of scene
		shouldAnimate = playOnStart;

		if (!playOnStart)
		{
			audioController.Stop();
			audioController.volume = 0f;
			clickObj.DeactivateWithChildren();
		}
	}

	/// <summary>
	/// Unity methods.
	/// </summary>
	private void Update()
	{
		if (shouldAnimate)
		{
			// Stop when the credits have reached a certain height above the main camera height
			bool missedCopyright = transform.position.y > creditsHeight + Camera.main.orthographicSize * 0.75f;
			if (missedCopyright)
			{
				Stop();
				copyrightObj.Deactivate();
			}
			else
			{
				transform.Translate(Vector3.up * scrollingSpeed * Time.deltaTime);

				// Scroll the logo and the copyright if the credits haven't passed yet.
				// Once the credits have passed then stop scrolling
				bool credHasPassed = transform.position.y > creditsHeight;
				if (!credHasPassed)
				{
					if (hofLogo.obj)
						hofLogo.obj.transform.Translate(Vector3.back * scrollingSpeed * Time.deltaTime);

					if (meridianLogo.obj)
						meridianLogo.obj.transform.Translate(Vector3.back * scrollingSpeed * Time.deltaTime);

					if (veltatecLogo.obj)
						veltatecLogo.obj.transform.Translate(Vector3.back * scrollingSpeed * Time.deltaTime);

					if (copyrightObj)
						copyrightObj.transform.Translate(Vector3.up * scrollingSpeed * Time.deltaTime);
				}
			}
		}


		switch (audioState)
		{
			case AudioState.None:
				break;
			case AudioState.FadeIn:
				// Volume rises by 1 over musicFadeInSec seconds. Clamp01 keeps it in 0..1, and the
				// fade stops at maxVolume or above, so maxVolume should be at most 1.
				audioController.volume = Mathf.Clamp01(audioController.volume + Time.deltaTime / musicFadeInSec);

				if (audioController.volume >= maxVolume)
					audioState = AudioState.None;
				break;
			case AudioState.FadeOut:
				audioController.volume = Mathf.Clamp01(audioController.volume - Time.deltaTime / musicFadeInSec);

				if (audioController.volume <= 0f)
				{
					audioController.Stop();
					audioState = AudioState.None;
				}
				break;
			default:
				Debug.LogError("(" + GetType() + ") - Error: Unknown enum value: " + audioState);
				break;
		}
	}

	/// <summary>
	/// Unity methods.
	/// </summary>
	private void OnDestroy()
	{
		titlePrefab = null;
		textPrefab = null;
	}


	/// <summary>
	/// Initializes the credits screen with the default text passed in.
	/// </summary>
	private void Init()
	{
		CreateCredits("credits_merged", hofLogo);
		CreateCredits("credits_meridian", meridianLogo);
		CreateCredits("credits_veltatec", veltatecLogo);

		// Each item is parented to this transform so it can be placed at -creditsHeight, then
		// moved to the parent so it does not scroll with the text. Its start position is saved for
		// Reset.
		creditsHeight += LOGO_COPYRIGHT_SPACING;
		GameObject copyright = Instantiate(copyrightTextPrefab);
		copyrightObj = copyright.GetComponent<ClickableObject>();
		copyrightObj.GetComponent<TextMesh>().text = "Copyright © 2011-" + DateTime.Now.Year + "\nNorthwind Studio All Rights Reserved";
		copyrightObj.transform.parent = transform;
		copyrightObj.transform.localPosition = new Vector3(0f, -creditsHeight, 0f);
		copyrightObj.transform.parent = transform.parent;
		copyrightStartPos = copyrightObj.transform.position;
	}

	/// <summary>
	/// Creates a credits file based on the given text asset.
	/// </summary>
	private void CreateCredits(string textAssetName, Logo logo)
	{
		TextAsset creditsText = null;
		string assetName = string.Empty;
		bool assertResult = false;

		// Only the English text asset is loaded. If it is missing, this section is skipped and
		// adds no height.
		assetName = textAssetName + "_en";

		creditsText = Resources.Load(assetName) as TextAsset;
		assertResult = HelperFuncs.Assert(this, creditsText != null, "Unable to find the credits text in English. Aborting.");
		if (!assertResult)
			return;

		//Store off the location of the beginning of the logo.
		if (logo.prefab != null)
		{
			creditsHeight += LINE_SPACING;
			GameObject logoGO = Instantiate(logo.prefab);
			logo.obj = logoGO.GetComponent<ClickableObject>();
			Vector3 pos = logo.obj.transform.localPosition;
			logo.obj.transform.parent = transform;
			logo.obj.transform.localPosition = new Vector3(pos.x, -creditsHeight, 0f);
			logo.obj.transform.parent = transform.parent;
			logo.startPos = logo.obj.transform.position;
			creditsHeight += logo.spacing;
		}

		ParseText(creditsText);

		creditsHeight += creditsSpacing;
	}

	/// <summary>
	/// Parses the text given into titles and non titles.  A title is designated if the particular line has a ‘+’ before the text.
	/// </summary>
	/// <param name="creditsText"></param>
	private void ParseText(TextAsset creditsText)
	{
		// Lines are split on '\n' only. Trim removes any '\r', so Windows line endings still work.
		string[] lines = creditsText.text.Split(new char[] { '\n' });

		bool isHead = false;
		GameObject textObj = null;

		foreach (string line in lines)
		{
			string text = line.Trim();
			if (text.Length == 0)
			{
				// A blank line adds one line of space and clears isHead, so the next name gets no
				// extra title gap.
				creditsHeight += LINE_SPACING;
				// We also want to reset the isHead situation because if we are given a space we don't want to add on a space.
				isHead = false;
				continue;
			}

			if (text[0] == '+')
			{
				text = text.Substring(1);

				textObj = Instantiate(titlePrefab);
				textObj.GetComponent<TextMesh>().text = text;
				textObj.transform.parent = transform;
				textObj.transform.localPosition = new Vector3(0, -creditsHeight, 0);
				creditsHeight += HEADING_SPACING;

				isHead = true;
			}
			else
			{
				// The first name after a title gets an extra SPACING_BETWEEN. For example, the
				// title takes 2.9 and the gap 0.9, so the name sits 3.8 below the title.
				if (isHead)
					creditsHeight += SPACING_BETWEEN;

				textObj = Instantiate(textPrefab);
				textObj.GetComponent<TextMesh>().text = text;
				textObj.transform.parent = transform;
				textObj.transform.localPosition = new Vector3(0, -creditsHeight, 0);
				creditsHeight += LINE_SPACING;

				isHead = false;
			}
		}
	}


	/// <summary>
	/// Instructs the credits text to begin displaying and animating. 
	/// </summary>
	public void Play()
	{
		shouldAnimate = true;
	}

	/// <summary>
	/// Instructs the credits text to stop the scrolling animation but stay in place where ever it may be.  
	/// The credits must be reset before this can play again.
	/// </summary>
	public void Stop()
	{
		shouldAnimate = false;
	}

	/// <summary>
	/// Activates the credits object and all its children and tells it to play.
	/// </summary>
	public void PlayAndActivate()
	{
		shouldAnimate = true;

		audioController.Play();
		audioState = AudioState.FadeIn;

		if (clickObj)
			clickObj.ActivateWithChildren();

		if (hofLogo.obj)
			hofLogo.obj.Activate();

		if (meridianLogo.obj)
			meridianLogo.obj.Activate();

		if (veltatecLogo.obj)
			veltatecLogo.obj.Activate();

		if (copyrightObj)
			copyrightObj.Activate();
	}

	/// <summary>
	/// Stops the credits object and deactivates it and all its children.
	/// </summary>
	public void StopAndDeactivate()
	{
		shouldAnimate = false;
		audioState = AudioState.FadeOut;

		if (clickObj)
			clickObj.DeactivateWithChildren();

		if (hofLogo.obj)
			hofLogo.obj.Deactivate();

		if (meridianLogo.obj)
			meridianLogo.obj.Deactivate();
		
		if (veltatecLogo.obj)
			veltatecLogo.obj.Deactivate();

		if (copyrightObj)
			copyrightObj.Deactivate();
	}

	/// <summary>
	/// Instructs the credits scroll text  to go back to its original spot time to play over again.  This will stop the credits from scrolling and revert them back to their original position.
	/// </summary>
	public void Reset()
	{
		transform.position = startPos;

		if (hofLogo.obj)
			hofLogo.obj.transform.position = hofLogo.startPos;

		if (meridianLogo.obj)
			meridianLogo.obj.transform.position = meridianLogo.startPos;

		if (veltatecLogo.obj)
			veltatecLogo.obj.transform.position = veltatecLogo.startPos;

		if (copyrightObj)
			copyrightObj.transform.position = copyrightStartPos;
	}

	/// <summary>
	/// Sets the audio track that should play during credits.  This can be called to change the audio track after the game has started.
	/// </summary>
	/// <param name="newAudioClip">A new audio clip to use for the audio controller</param>
	/// <param name="volume">The volume of the audio controller to be used</param>
	public void SetAudio(AudioClip newAudioClip, float volume)
	{
		// GetComponent is called on the audioController's own GameObject, so this is the same
		// AudioSource.
		audioController.GetComponent<AudioSource>().clip = newAudioClip;
		audioController.GetComponent<AudioSource>().volume = volume;
	}
}
