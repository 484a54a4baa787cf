using UnityEngine;

public class ClickableAnimation : Animation2D {

	public int startFrame;
	public int endFrame;
	public float FPS;
	protected bool isPlaying = false;
	/// <summary>
	/// -1 is passed through as the repeat count of Play.
	/// </summary>
	public int repeatCount = -1;
	public WrapMode wrapMode = WrapMode.Loop;
	
	// Use this for initialization
	protected override void Awake () {
		base.Awake();
	}

	// Use this for initialization
	protected override void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	void Update () {
		if (isPlaying) {
			UpdateAnimation(Time.deltaTime);
		}
	}
	
	public void Play() {
		//Just show the last frame if the animation is only one image
		if(startFrame != endFrame){
			isPlaying = true;
			Play(startFrame, endFrame, FPS, repeatCount, wrapMode, AnimationDone);
		}else{
			Play(startFrame, endFrame, 0, 1, wrapMode, AnimationDone);
		}
	}
	
	public void Stop() {
		isPlaying = false;
	}
	
	public void AnimationDone() {
		if(Game.DEBUG_BUILD) {
			Debug.Log("Animation DONE!");
		}
		isPlaying = false;
	}

	public bool IsPlaying() {
		return isPlaying;
	}
}
