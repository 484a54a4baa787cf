/*
 * Plays a sequence of splash images on its renderer, each shown for its own duration, with a
 * FadeController fade between them, then loads nextScene. Update counts time and starts a fade
 * when the current image expires. The FadeChange callback then swaps in the next image once a
 * FADING_IN callback reports exactly 1, or loads the next scene after the last image.
 */
using UnityEngine;

public class ShowSplashImages : MonoBehaviour {

	[SerializeField]
	private SplashImages[] imagesToShow;
	[SerializeField]
	private string nextScene = "game_start";
	/// <summary>
	/// Index of the image being shown; after the last image expires it equals imagesToShow.Length,
	/// which FadeChange treats as the signal to leave.
	/// </summary>
	private int imageIndex    = 0;
	private float passedTime  = 0.0f;
	private bool shouldCalculateTime = true;

	private FadeController fadeController;
	private FadeController.State lastState = FadeController.State.IDLE;

	private Vector3 startPos = Vector3.zero;

	private void Awake() {
		startPos = transform.position;
	}

	// Use this for initialization
	void Start () {
		HelperFuncs.Assert(this, GetComponent<Renderer>() != null, "Missing a renderer!");
		HelperFuncs.Assert(this, imagesToShow.Length > 0, "Needs one or more textures to show!");

		fadeController = FindObjectOfType<FadeController>();
		HelperFuncs.Assert(this, (fadeController != null), "Unable to find a FadeController!");

		fadeController.AddFadeChangeListener(FadeChange);

		AssignNewImage();
	}
	
	// Update is called once per frame
	void Update () {
		if(shouldCalculateTime){
			passedTime += Time.deltaTime;
			// For example, with two 3-second images, after 3 s the index becomes 1 and a fade
			// starts; after another 3 s it becomes 2, and that fade ends by loading nextScene.
			if(passedTime > imagesToShow[imageIndex].displayDuration){
				++imageIndex;
				passedTime = 0.0f;
				shouldCalculateTime = false;
				fadeController.Fade();
			}
		}
	}

	private void FadeChange(float fadePercent){
		// Acts only on the first callback with percent exactly 1 after FADING_IN. That is
		// where the image swaps.
		if(lastState == FadeController.State.FADING_IN && fadePercent == 1.0f){
			if(imageIndex == imagesToShow.Length){
				Application.LoadLevel(nextScene);
			}else{
				shouldCalculateTime = true;
				AssignNewImage();
			}
		}
		// Recorded after the check, so the next callback can tell whether the previous one came
		// during FADING_IN.
		lastState = fadeController.state;
	}

	private void AssignNewImage(){
		GetComponent<Renderer>().material = imagesToShow[imageIndex].image;

		transform.localScale = new Vector3(imagesToShow[imageIndex].transformSize.x,
											1.0f,
											imagesToShow[imageIndex].transformSize.y);
		
		// The offset is applied to the position captured in Awake, so adjustments from earlier
		// images do not accumulate.
		transform.position = startPos + imagesToShow[imageIndex].transformPosAdjust;
	}

	// Utility Classes - Be sure to mark them as Serializable!
	[System.Serializable]
	private class SplashImages{
		public Material image;
		public float displayDuration = 3.0f;
		public Vector2 transformSize = Vector2.one;
		public Vector3 transformPosAdjust = (Vector3)Vector2.one;
	}
}
