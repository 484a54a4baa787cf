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

	protected override void Awake() {
		base.Awake();
		textMesh = GetComponent<TextMesh>();
		if (textMesh == null) {
			Debug.LogError("Error: Unable to get the TextMesh Component. (" + GetType() + ")");
		}
		defaultText = textMesh.text;
	}

	private void OnDisable()
	{
		OnKeyboardClosedCallback = null;
	}
}
