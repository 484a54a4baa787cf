// Rewired action ids of the controller buttons.
public enum ConsoleButtons {
	CLICK,
	CANCEL,
	NEXT_INVENTORY,
	PREV_INVENTORY,
	RUN_LEFT,
	RUN_RIGHT,
	START,
	DPAD_LEFT,
	DPAD_RIGHT,
	DPAD_UP,
	DPAD_DOWN,
	TIME_MACHINE
}
