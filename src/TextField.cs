/*
 * A clickable field that collects typed characters while it is the selected field and shows them
 * on its TextMesh. The text is starred out when secure is set and replaced by the mesh's starting
 * text when empty. Selecting one field clears the flag on every active TextField, so only one
 * takes input.
 */
using UnityEngine;

public class TextField : ClickableObject {
	public delegate void KeyboardClosed();

	public string Text {
		get {
			return inputString;
		}
	}

	[SerializeField] private bool secure;

	[SerializeField] private bool enabledOnStart;

	private string inputString = string.Empty;

	private string defaultText = string.Empty;

	private TextMesh textMesh;

	private TextField.KeyboardClosed OnKeyboardClosedCallback;

	private bool isSelected;

	protected override void Awake() {
		base.Awake();
		textMesh = GetComponent<TextMesh>();
		if (textMesh == null) {
			Debug.LogError("Error: Unable to get the TextMesh Component. (" + GetType() + ")");
		}
		// The mesh's initial text serves as the placeholder shown whenever the input is empty.
		defaultText = textMesh.text;
	}

	// A click selects this field; the other fields stop taking typed text.
	public override bool Select() {
		foreach (TextField field in FindObjectsOfType<TextField>()) {
			field.isSelected = false;
		}
		isSelected = true;
		return true;
	}

	// While selected and shown, the field takes what is typed; a backspace removes the last character.
	protected override void Update() {
		base.Update();
		if (!isSelected || disabled || Input.inputString == string.Empty) {
			return;
		}
		foreach (char c in Input.inputString) {
			if (c == '\b') {
				if (inputString.Length > 0) {
					inputString = inputString.Substring(0, inputString.Length - 1);
				}
			}
			else if (c != '\n' && c != '\r') {
				inputString += c;
			}
		}
		// For example, input "abc" with secure set shows "***".
		textMesh.text = inputString == string.Empty ? defaultText : (secure ? new string('*', inputString.Length) : inputString);
	}

	private void OnDisable()
	{
		OnKeyboardClosedCallback = null;
	}
}
