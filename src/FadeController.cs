using UnityEngine;

public class FadeController : MonoBehaviour {
	
	public enum State
	{
		FADING_IN,
		FADING_AWAY,
		IDLE
	}

	public delegate void FadeDone();
	public delegate void FadeChange(float percent);

	private FadeDone fadeDoneCallbacks;
	private FadeChange fadeChangeCallbacks;

	/// <summary>
	/// Order: IDLE, then FADING_IN (about 1 s to full black), then FADING_AWAY (about 2.5 s back to
	/// clear), then IDLE.
	/// </summary>
	public State	  state = State.IDLE;
	private float 	  fadePercentage;	
	public float 	  colliderDisablePercentage = 0.5f;
	private bool      colliderDisabled = true;
	private Color	  curColor = new Color(0,0,0,1);

	public void AddFadeDoneListener(FadeDone callback) {
		fadeDoneCallbacks += callback;
	}

	public void RemoveFadeDoneListener(FadeDone callback) {
		fadeDoneCallbacks -= callback;
	}

	public void AddFadeChangeListener(FadeChange callback) {
		fadeChangeCallbacks += callback;
	}

	public void RemoveFadeChangeListener(FadeChange callback) {
		fadeChangeCallbacks -= callback;
	}

	void Awake () {
	}

	public void OnDestroy() {
		 fadeDoneCallbacks = null;
		 fadeChangeCallbacks = null;
	}
	
	// Use this for initialization
	void Start () {
		// The scene starts fully black and fades out.
		FadeAway ();
	}

		// Update is called once per frame
	void Update () {

		if (state == State.IDLE) {
			return;
		}

		if (state == State.FADING_IN) {
			// Alpha goes through smoothstep, so it reaches exactly 1 once the percentage passes 1,
			// and only then does the fade turn around.
			fadePercentage += (1)*Time.deltaTime;

			// clamping fade percent
			curColor.a = Mathf.Clamp( HelperFuncs.smoothstep (0.01f, 1, fadePercentage), 0, 1 );
			
			// if we have any onchange functions, call them
			if(fadeChangeCallbacks != null)
				fadeChangeCallbacks(curColor.a);

			// if the screen is faded, call any callbacks, and fade away
			if (curColor.a == 1) {
				// Done callbacks fire once, at full cover, while the screen is still black.
				state = State.FADING_AWAY;

				// do callbacks
				if(fadeDoneCallbacks != null)
					fadeDoneCallbacks();
 			}
		} else if (state == State.FADING_AWAY) {
			// This falls at 0.4 per second, so it takes 2.5 s from 1 to 0.
			fadePercentage -= 0.4f*Time.deltaTime;
			
			// clamping fade percent
			curColor.a = Mathf.Clamp( HelperFuncs.smoothstep (0.01f, 1, fadePercentage), 0, 1 );
			
			// calculating fade percent
			if (curColor.a < 0.001f) {
				curColor.a = 0;
				state = State.IDLE;

				// disable the renderer
				GetComponent<Renderer>().enabled = false;
			}

			// if we have any onchange functions, call them
			if(fadeChangeCallbacks != null)
				fadeChangeCallbacks(curColor.a);

			// The first child, which blocks input, is shrunk to zero once, when alpha drops below
			// colliderDisablePercentage.
			if (colliderDisabled == false && curColor.a < colliderDisablePercentage) {
				transform.GetChild(0).localScale = new Vector3 (0, 0, 0);
				colliderDisabled = true;
			}
		}

		GetComponent<Renderer>().material.color = curColor;
	}

	public void Fade(){
		// Calls are ignored while already fading in, so repeated Fade calls do not restart it.
		if (state == State.IDLE || state == State.FADING_AWAY) {
			
 			transform.GetChild(0).localScale = new Vector3 (1, 1, 1);
			colliderDisabled = false;
			// set fade controller's state to fading in
			state = State.FADING_IN;
			GetComponent<Renderer>().material.color = curColor;
			GetComponent<Renderer>().enabled = true;

		}
	}

	public void FadeAway(){
		// Fade turns on the renderer and the blocking child, then the state is forced to a
		// full-black fade-out.
		Fade ();
		fadePercentage = 1;
		curColor.a = 1; 
		state = State.FADING_AWAY;
	}
}
