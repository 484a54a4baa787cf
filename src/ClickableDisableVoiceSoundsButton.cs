/*
 * Toggle button for voice sounds. It stores the choice as VOICE_SOUNDS_DISABLED (1 disabled, 0
 * enabled), mirrors it in Game.DISABLE_VOICE_SOUNDS, swaps the button texture and tells
 * DialogController of each change.
 */
using System;
using UnityEngine;

public class ClickableDisableVoiceSoundsButton : ClickableObject {

	[SerializeField]
	protected Texture voiceEnabled;
	[SerializeField]
	protected Texture voiceDisabled;
	protected Material voiceMaterial = null;

	//Dont call txt file updater (Console)
	protected override void OnEnable() {}

	//Dont call txt file updater (Console)
	protected override void ConsoleUpdate() {}

	protected override void Awake() {
		if (Game.DISABLE_VOICE_SOUNDS_BUTTON) {
			// Unity defers Destroy until the end of the frame, so base.Awake still runs on this
			// object.
			Destroy(gameObject);
		}
		base.Awake();
	}

	protected override void Start() {
		base.Start();

		voiceMaterial = GetComponent<Renderer>().material;
		// Start syncs the in-memory flag and the texture from the stored value, so Select can
		// simply flip the flag.
		if (PersistentData.GetInt(PersistentData.VOICE_SOUNDS_DISABLED) == 1){
			Game.DISABLE_VOICE_SOUNDS = true;
			voiceMaterial.mainTexture = voiceDisabled;
		} else {
			Game.DISABLE_VOICE_SOUNDS = false;
			voiceMaterial.mainTexture = voiceEnabled;
		}
	}
	
	public override bool Select() {
		
		base.Select();

		Game.DISABLE_VOICE_SOUNDS = !Game.DISABLE_VOICE_SOUNDS;

		if(Game.DISABLE_VOICE_SOUNDS){
			PersistentData.SetInt(PersistentData.VOICE_SOUNDS_DISABLED, 1);
			voiceMaterial.mainTexture = voiceDisabled;
			// DialogController gets false when voices are muted and true when they are unmuted.
			DialogController.OnMuteButtonPressed(false);
		} else {
			PersistentData.SetInt(PersistentData.VOICE_SOUNDS_DISABLED, 0);
			voiceMaterial.mainTexture = voiceEnabled;
			DialogController.OnMuteButtonPressed(true);
		}
		return false;
	}
}
