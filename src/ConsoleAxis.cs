// Rewired action ids of the controller axes; they follow the button actions.
public enum ConsoleAxis {
	HORIZONTAL = 12,
	VERTICAL,
	CURSOR_HORIZONTAL,
	CURSOR_VERTICAL
}
