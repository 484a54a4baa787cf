/*
 * Shows a chapter number and title on two child text meshes for a fixed time, then deactivates
 * itself and records DISABLED for its name in persistent data. Start finds the "title" and
 * "number" children, fills the number from displayName and the title from comments keyed by the
 * object's name, and applies the selected language's fonts and materials when they load. Activate
 * resets the countdown to five seconds and Update counts it down. Every frame, both texts take
 * fadeAlpha as their alpha and the object is pinned near the camera's right edge.
 */
using UnityEngine;
using System;

public class ChapterDisplay : ClickableObject {

	private const float DISPLAY_DURATION = 5.0f;

	/// <summary>
	/// Seconds left before deactivation. It starts at zero, so a display that is not disabled
	/// deactivates on its first Update unless Activate ran first.
	/// </summary>
	private float timeLeft = 0;

	private GameObject title = null;
	private GameObject number = null;

	private Renderer titleRend = null;
	private Renderer numberRend = null;

	private TextMesh titleTextMesh = null;
	private TextMesh numberTextMesh = null;

	protected override void Awake(){
		type = ClickableType.chapterText;
		
		base.Awake();
	}
	
	public override void OnDestroy(){
		base.OnDestroy();
		title = null;
		number = null;
		// Records DISABLED under the object's name and deactivates, the same steps the timeout in
		// Update takes.
		PersistentData.SetState(gameObject.name, PersistentData.State.DISABLED);
		Deactivate();
	}
	
	// Use this for initialization
	protected override void Start () {
		// Only children named exactly "title" or "number" are picked up; any other child is
		// ignored.
		foreach (Transform child in gameObject.transform) {
			if (child.gameObject.name == "title") {
				title = child.gameObject;
				titleRend = title.GetComponent<Renderer>();
				titleTextMesh = title.GetComponent<TextMesh>();
			} else if (child.gameObject.name == "number") {
				number = child.gameObject;
				numberRend = number.GetComponent<Renderer>();
				numberTextMesh = number.GetComponent<TextMesh>();
			}
		}
		
		base.Start();

		numberTextMesh.text = displayName;
		// The title text is looked up in comments by this object's name, with surrounding
		// whitespace trimmed.
		titleTextMesh.text = comments.GetText(gameObject.name, "none").Trim();

		Game.LanguageInfo info = Game.GetSelectedLanguageInfo();
		if(info != null){
			Font numberFont = Resources.Load(info.chapterTitleNumberFont) as Font;
			if(numberFont != null){
				numberTextMesh.font = numberFont;
				numberTextMesh.characterSize = info.chapterTitleNumberCharacterSize;
			}
			
			Material numberMaterial = Resources.Load(info.chapterTitleNumberMaterial) as Material;
			if(numberMaterial != null){
				numberRend.material = numberMaterial;
				// The colour is set after the material is swapped so the new material gets white.
				// UpdateTextFields later replaces only its alpha and keeps the RGB.
				numberRend.material.color = Color.white;
			}
			
			Font titleFont = Resources.Load(info.chapterTitleFont) as Font;
			if(titleFont != null){
				titleTextMesh.font = titleFont;
				titleTextMesh.characterSize = info.chapterTitleCharacterSize;
			}
			
			Material titleMaterial = Resources.Load(info.chapterTitleMaterial) as Material;
			if(titleMaterial != null){
				titleRend.material = titleMaterial;
				// The title is tinted red. As with the number, only its alpha changes afterwards.
				titleRend.material.color = Color.red;
			}
		}
		

		// An already disabled display starts with both texts hidden.
		if (disabled) {
			if (title && title.GetComponent<Renderer>()) {
				titleRend.enabled = false;
			}
			if (number && number.GetComponent<Renderer>()) {
				numberRend.enabled = false;
			}
		}
	}
	
	// Update is called once per frame
	protected override void Update() {
		base.Update();

		if (!disabled) {
			timeLeft -= Time.deltaTime;
			if (timeLeft <= 0) {
				PersistentData.SetState(gameObject.name, PersistentData.State.DISABLED);
				Deactivate();
			}
		}
		// This runs every frame, whether or not the display is disabled.
		UpdateTextFields();
	}

	public override void Activate(bool isLoading = false) {
		base.Activate(isLoading);

		timeLeft = DISPLAY_DURATION;
		if (title && title.GetComponent<Renderer>()) {
			titleRend.enabled = true;
		}
		
		if (number && number.GetComponent<Renderer>()) {
			numberRend.enabled = true;
		}
		
		UpdateTextFields();
	}
	
	public override void Deactivate(bool isLoading = false) {
		base.Deactivate(isLoading);
	}

	protected override void DeactivateDone() {
		base.DeactivateDone();
		if (title && title.GetComponent<Renderer>()) {
			// Renderers are hidden here and not in Deactivate, which only forwards to the base
			// class.
			title.GetComponent<Renderer>().enabled = false;
		}
		
		if (number && number.GetComponent<Renderer>()) {
			number.GetComponent<Renderer>().enabled = false;
		}
	}
	
	protected void UpdateTextFields() {
		if (number && title && numberRend && titleRend) {
			Color color = numberRend.material.color;
			numberRend.material.color = new Color(color.r, color.g, color.b, fadeAlpha);
			
			color = titleRend.material.color;
			titleRend.material.color = new Color(color.r, color.g, color.b, fadeAlpha);
			
			// orthographicSize times aspect is half the visible width, so the object sits 94% of
			// the way from the camera centre to the right edge. For example, size 5 and aspect 1.6
			// give 8 × 0.94 = 7.52 right of the camera's x. The y and z values are kept.
			transform.position = new Vector3(Camera.main.orthographicSize * Camera.main.aspect * 0.94F + Camera.main.transform.position.x, transform.position.y, transform.position.z);
		}
	}
}
