/*
 * Translates gamepad input, read through a RewiredInputController on the same GameObject, into
 * point-and-click actions for console play, and acts as a singleton that persists across scenes.
 * Each Update first polls input. Then, when Game.IsUsingConsole is set, it either moves through a
 * grid of ConsoleButtons in menus or, in game, handles clicks, wall collisions and hero walking.
 * In game, LateUpdate then moves the on-screen cursor within the camera's view. Other components
 * register through the Add/Remove methods for selectable objects, walls and menu buttons, and
 * subscribe to the public events. Setting IsInConsoleMode creates or removes the menu highlight
 * and changes button opacity.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

/// <summary>
/// Several gates (IsEnabled, the freeze flags, IsMenuFrozen, canMoveCursor) combine into the
/// IsAbleTo... and IsClickFrozen properties, which decide what input does each frame.
/// </summary>
public class ConsoleController : MonoBehaviour {
	// Public consts.
	public const int 								HEIGHT_INTERVALS 				= 2;
	public const float 								INVENTORY_FADE_SPEED 			= 3.0f;
	// Protected consts.
	protected const float 							CURSOR_SPEED					= 80.0f;
	/// <summary>
	/// Distance beyond the hero's current x that CheckHeroMovement targets while a direction is
	/// held; the target is recomputed every frame, so it stays ahead of the hero while the input
	/// lasts.
	/// </summary>
	protected const float 							HERO_DESTINATION_ADDON			= 45.0f;
	/// <summary>
	/// Maximum seconds between two click releases for CheckInGameButtons to report the second one
	/// as a double click.
	/// </summary>
	protected const float 							DOUBLE_CLICK_TIME_LIMIT			= 0.3f;
	// Menu console const.
	public const string 							CONSOLE_HIGHLIGHT_NAME			= "console_highlight";
	/// <summary>
	/// Added to the main camera's z when a menu highlight is placed, so the highlight's depth
	/// depends on the camera and not on the button.
	/// </summary>
	protected const float 							MENU_HIGHLIGHT_Z_CAM_ADJUST		= -20.0f;
	// Controller instance.
	protected static ConsoleController instance = null;
	// Members - Serialized.
	[SerializeField] protected GameObject 			highlightPrefab;
	[SerializeField] protected GameObject			menuHighlightPrefab;
	[SerializeField] protected GameObject			menuEpisodeHighlightPrefab;
	// Members - Public.
	public event Action 							OnConsoleModeActivated {
		add {
			consoleModeActivated += value;
			consoleModeActivateDelegates.Add(value);
		}
		remove {
			consoleModeActivated -= value;
			consoleModeActivateDelegates.Remove(value);
		}
	}
	public event Action 							OnConsoleModeDeactivated {
		add {
			consoleModeDeactivated += value;
			consoleModeDeactivateDelegates.Add(value);
		}
		remove {
			consoleModeDeactivated -= value;
			consoleModeDeactivateDelegates.Remove(value);
		}
	}
	public event Action 							OnReregisterConsoleButtons {
		add {
			reregisterConsoleButtons += value;
			reregisterButtonDelegates.Add(value);
		}
		remove {
			reregisterConsoleButtons -= value;
			reregisterButtonDelegates.Remove(value);
		}
	}
	/// <summary>
	/// Raised by SelectMenuButton after a directional move changes the highlight, with the newly
	/// selected button and the direction pressed.
	/// </summary>
	public event Action<ConsoleButton, ConsoleDirections> 	OnMenuButtonSelected {
		add {
			menuButtonSelected += value;
			menuButtonSelectedDelegates.Add(value);
		}
		remove {
			menuButtonSelected -= value;
			menuButtonSelectedDelegates.Remove(value);
		}
	}
	public Dictionary<ConsoleHighlightDistances, float> HighlightDistances = new Dictionary<ConsoleHighlightDistances, float>() {
		{ ConsoleHighlightDistances.NORMAL, 	15.0f },
		{ ConsoleHighlightDistances.FULL, 		1000.0f }
	};
	// Properties - Public
	public bool IsEnabled {
		get; protected set;
	}
	public bool IsMenuFrozen {
		get; set;
	}
	public bool IsObjectHighlighting {
		get { return false; }
	}
	public bool IsWallFrozen {
		get; protected set;
	}
    public bool IsScriptFrozen
    {
        get { return isScriptFrozen;}
        set { isScriptFrozen = value; }
    }
    public bool IsWallCursorMoveFrozen
    {
        get { return isWallCursorMoveFrozen; }
        set { isWallCursorMoveFrozen = value; }
    }
    public bool IsWallClickFrozen
    {
        get { return isWallClickFrozen; }
        protected set {isWallClickFrozen = value; }
    }
	/// <summary>
	/// Walking needs the controller enabled, no script or wall freeze, no pending click on a
	/// selected object and no dialogue window open; when this is false, GetWalkDirection returns
	/// STOP.
	/// </summary>
	public bool IsAbleToMoveHero {
		get { return (IsEnabled && !IsScriptFrozen && !IsWallFrozen && !HasClickedSelectedObject && !DialogController.IsDialogueWindowOnScreen()); }
	}
	/// <summary>
	/// Cursor movement needs the controller enabled, no script freeze, canMoveCursor (cleared when
	/// Start opens pause, set again by Reset) and no wall cursor freeze.
	/// </summary>
	public bool IsAbleToMoveCursor {
		get { return (IsEnabled && !IsScriptFrozen && canMoveCursor && !IsWallCursorMoveFrozen); }
	}
	/// <summary>
	/// True if any of the three click freezes holds: the general one, the one a colliding wall set
	/// this frame, or the script freeze.
	/// </summary>
	public bool IsClickFrozen {
		get { return (isClickFrozen || isWallClickFrozen || isScriptFrozen); }
	}
	public bool IsRunning {
		get { return (Rewired.RunRight || Rewired.RunLeft); }
	}
	/// <summary>
	/// Reads and writes go through Rewired; with no input component, reads give false and writes
	/// are dropped. While true, GetWalkDirection returns NONE and hero movement is skipped for that
	/// frame.
	/// </summary>
	public bool RequireRemove {
		get { return (Rewired ? Rewired.RequireRemove : false); }
		set { if (Rewired) { Rewired.RequireRemove = value; } }
	}
	public bool HasClickedSelectedObject {
		get; set;
	}
	public bool HasClickedPause {
		get { return hasClickedPause; }
		set { hasClickedPause = value; }
	}
	/// <summary>
	/// True only when the selection carries a ClickableDoor component that is not disabled.
	/// </summary>
	public bool HasClickedADoor {
		get { return (HasSelectedObject && SelectedObject.GetComponent<ClickableDoor>() != null && !SelectedObject.GetComponent<ClickableDoor>().disabled); }
	}
	public bool HasSelectedObject {
		get { return (IsEnabled && selectedObject != null); }
	}
	public bool HasSelectedInventoryObject {
		get { return (IsEnabled && SelectedInventoryItem != null); }
	}
	public float HeroXPos {
		get; protected set;
	}
	public float HeroYPos {
		get; set;
	}
	public Vector2 HeroPos {
		get { return new Vector2(HeroXPos, HeroYPos); }
	}
	/// <summary>
	/// Drops the z of ScreenPosition3D through the implicit Vector3-to-Vector2 conversion.
	/// </summary>
	public Vector2 ScreenPosition2D {
		get { return ScreenPosition3D; }
	}
	/// <summary>
	/// Dereferences selectedObject, so callers must check HasSelectedObject first or the access
	/// throws.
	/// </summary>
	public Vector3 ScreenPosition3D {
		get { return Camera.main.WorldToScreenPoint(selectedObject.ConsolePosition); }
	}
	public Transform MenuHighlight {
		get { return menuHighlight; }
	}
	public ConsoleButton SelectedMenuButton {
		get { return selectedMenuButton; }
	}
	public InventoryItem SelectedInventoryItem {
		// Null when no inventory ButtonsController is assigned on the CursorController.
		get { return (InventoryController ? InventoryController.ConsoleGetSelectedItem() : null); }
	}
	public ClickableObject SelectedObject {
		get { return selectedObject; }
	}
	/// <summary>
	/// Stored on the CursorController singleton, so both get and set require
	/// CursorController.Instance to exist.
	/// </summary>
	public ButtonsController InventoryController {
		get { return CursorController.Instance.InventoryController; }
		set { CursorController.Instance.InventoryController = value; }
	}
	public RewiredInputController Rewired {
		get; set;
	}
	// Returns menu button lists in 1D.
	public List<ConsoleButton> MenuButtons {
		get {
			List<ConsoleButton> btns = new List<ConsoleButton>();
			foreach (KeyValuePair<int, SortedList<int, ConsoleButton>> row in buttons) {
				foreach (ConsoleButton button in row.Value.Values) {
					btns.Add(button);
				}
			}
			return btns;
		}
	}
	/// <summary>
	/// The getter only reports the flag; the setter is where entering and leaving console mode take
	/// effect.
	/// </summary>
	public bool IsInConsoleMode {
		get { return isInConsoleMode; }
		set {
			// Start console mode
			if (value) {
				// Compared against the old value, so the activate event fires only when the mode
				// goes from off to on; setting true again still re-runs the highlighting below.
				if (!isInConsoleMode && consoleModeActivated != null) {
					consoleModeActivated();
				} 
				// Menu highlight management start.
				if (Game.IsInMenuMode) {
					// The chapter selector found in the scene depends on the platform selection
					// type, and that selector decides which button is highlighted first.
					switch (Game.CHAPTER_SELECTION_TYPE) {
					case ChapterSelectionType.PC:
						ChapterSelectorPC chapterSelectPC = FindObjectOfType<ChapterSelectorPC>();
						if (chapterSelectPC) {
							// Get the first button and highlight it.
							ConsoleButton button = chapterSelectPC.GetButtonToHighlight();
							HighlightMenuButton(button);
						}
						break;
					case ChapterSelectionType.MOBILE:
					case ChapterSelectionType.MERGED:
						ChapterSelector chapterSelect = FindObjectOfType<ChapterSelector>();
						if (chapterSelect) {
							// Get the first button and highlight it.
							ConsoleButton button = chapterSelect.GetButtonToHighlight();
							HighlightMenuButton(button);
						}
						break;
					default:
						Debug.LogError("(" + GetType() + ") - Error: Unknown value: " + Game.CHAPTER_SELECTION_TYPE.ToString());
						break;
					}
				}
				// Buttons that show selection through opacity, not a highlight object, start
				// dimmed to their NotHighlightedAlpha in console mode.
				ConsoleButton[] consoleButtons = FindObjectsOfType<ConsoleButton>();
				for (int i = 0; i < consoleButtons.Length; i++) {
					if (consoleButtons[i].ShouldTurnAlphaToOne) {
						consoleButtons[i].SetAlpha(consoleButtons[i].NotHighlightedAlpha);
					}
				}
				// Menu highlight management end.
			}
			// End of console mode.
			if (!value) {
				// Inside wipe clean cursor/highlighter.
				selectableObjects.Clear();
				selectedObject = null;
				// In menu clear menu button highlighter.
				if (menuHighlight != null) {
					DestroyMenuHighlight();
				}
				// Trigger events
				if (isInConsoleMode && consoleModeDeactivated != null) {
					consoleModeDeactivated();
				}
				// Outside console mode, opacity-based buttons are shown fully opaque, which undoes
				// the dimming applied on entry.
				ConsoleButton[] consoleButtons = FindObjectsOfType<ConsoleButton>();
				for (int i = 0; i < consoleButtons.Length; i++) {
					if (consoleButtons[i].ShouldTurnAlphaToOne) {
						consoleButtons[i].SetAlpha(1.0f);
					}
				}
			}
			// Assign member
			isInConsoleMode = value;
		}
	}
    /// <summary>
    /// Lazily finds a ConsoleController in the loaded scenes and caches it; if none exists, the
    /// search runs again on every access and returns null.
    /// </summary>
    public static ConsoleController Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType(typeof(ConsoleController)) as ConsoleController;
			}
			return instance;
		}
		protected set {
			instance = value;
		}
    }
	// Extras
	protected event System.Action 					consoleModeActivated;
	/// <summary>
	/// Each list holds the handlers currently added to the event declared just above it.
	/// </summary>
	protected List<System.Action>					consoleModeActivateDelegates = new List<System.Action>();
	protected event System.Action 					consoleModeDeactivated;
	protected List<System.Action>					consoleModeDeactivateDelegates = new List<System.Action>();
	protected event System.Action 					reregisterConsoleButtons;
	protected List<System.Action>					reregisterButtonDelegates = new List<System.Action>();
	protected event System.Action<ConsoleButton, ConsoleDirections> menuButtonSelected;
	protected List<System.Action<ConsoleButton, ConsoleDirections>>	menuButtonSelectedDelegates = new List<System.Action<ConsoleButton, ConsoleDirections>>();

	// Members - Protected.
	protected bool 						canMoveCursor					= true;
	protected bool 						isClickFrozen					= false;
    protected bool isScriptFrozen = false;
    protected bool isWallClickFrozen = false;
    protected bool isWallCursorMoveFrozen = false;
	protected bool 						isAxisInUse;
	protected bool 						isInConsoleMode;
	protected bool 						hasClickedPause;
	/// <summary>
	/// hasClicked and doubleClickTimer track a pending first click for double-click detection.
	/// </summary>
	protected bool						hasClicked;
	/// <summary>
	/// Once a skip button has been selected, later clicks return early until Reset clears this
	/// flag.
	/// </summary>
	protected bool 						hasClickedASkipButton;
	// Has to be float thanks to low-precision of Unity3D screen pixel vs 3D world space.
	protected float 					heroHeight;
	/// <summary>
	/// World-space corners of the main camera's viewport, refreshed each in-game LateUpdate before
	/// the cursor uses them.
	/// </summary>
	protected Vector2 					leftBottomBounds				= Vector3.zero;
	protected Vector2 					rightTopBounds					= Vector3.zero;
	protected Vector3 					lastMousePosition				= Vector3.zero;
	protected Transform 				menuHighlight;
	protected ConsoleButton				selectedMenuButton;
	protected ClickableObject			selectedObject;
	/// <summary>
	/// Only ClickableWall instances are added here, which lets CheckWallCollisions iterate the list
	/// as ClickableWall.
	/// </summary>
	protected List<ClickableObject> 	wallObjects 					= new List<ClickableObject>();
	protected List<ClickableObject>		selectableObjects				= new List<ClickableObject>();
	// Moving variables
	protected ConsoleController.ConsoleHighlightHeight 	heroHeightStatus 	= ConsoleHighlightHeight.LOW;
	protected ConsoleWalkDirection 			lastMoveDirection = ConsoleWalkDirection.STOP;
	protected bool							canMoveLeft 		= true;
	protected bool							canMoveRight 		= true;
	/// <summary>
	/// Set when a wall blocks that side during the current CheckWallCollisions pass; a side blocked
	/// in an earlier frame but not in this pass is reopened at the end.
	/// </summary>
	protected bool							modifiedLeft;
	protected bool							modifiedRight;
	// Menu buttons.
	protected SortedList<int, SortedList<int, ConsoleButton>> buttons = new SortedList<int, SortedList<int, ConsoleButton>>();
	// Double click variables.
	protected float 					doubleClickTimer;
	// Cursor memory.
	protected Vector2					lastCursorScreenPos				= Vector2.zero;

	// Protected enums.
	protected enum ConsoleHighlightHeight {
		HIGH = 30,
		MIDDLE = 15,
		LOW = 0
	};

	
    // Events
    private void Awake() {
		// Keeps the controller alive across scene loads, so its registrations and listeners
		// persist until Reset or RemoveAllListeners clears them.
		DontDestroyOnLoad(gameObject);
		// Init member vars.
        IsEnabled = true;
        IsMenuFrozen = false;
        IsWallFrozen = false;
        HasClickedSelectedObject = false;
		// Init properties.
        HeroXPos = 0.0f;
        heroHeightStatus = ConsoleHighlightHeight.LOW;
        lastMousePosition = Input.mousePosition;
        // The input component must be on the same GameObject, because Update calls into it without
        // a null check.
        this.Rewired = GetComponent<RewiredInputController>();
		// Assertations.
        HelperFuncs.Assert(this, highlightPrefab != null, "highlightPrefab is null");
        HelperFuncs.Assert(this, menuHighlightPrefab != null, "menuHighlightPrefab is null");
        HelperFuncs.Assert(this, menuEpisodeHighlightPrefab != null, "menuEpisodeHighlightPrefab is null");
        HelperFuncs.Assert(this, this.Rewired != null, "rewired is null");
    }

    // Events
    private void Update() {
		// Input is polled first so that every ...Up and ...Down flag read later this frame is
		// current.
		this.Rewired.CheckInput();
        if (Game.IsUsingConsole) {
            if (Game.IsInMenuMode) {
                UpdateMenu();
            } else {
                UpdateInGame();
            }
        }
    }

    // Events
    private void LateUpdate() {
        // Cursor handling runs after all Update calls, so the viewport bounds use the camera's
        // position for this frame.
        if (Game.IsUsingConsole) {
            if (!Game.IsInMenuMode) {
                LateUpdateInGame();
            }
        }
    }

	// Events
	void OnDisable() {
		// Drops all event handlers whenever this component is disabled.
		RemoveAllListeners();
	}

	// Public functions.
	public virtual void Reset() {
		DestroyMenuHighlight();
		ClearMenuButtons();
		hasClickedPause = false;
		hasClickedASkipButton = false;
		canMoveCursor = true;
		IsMenuFrozen = false;
		IsWallFrozen = false;
		HasClickedSelectedObject = false;
		selectedObject = null;
		selectableObjects.Clear();
		wallObjects.Clear();
		RemoveAllListeners();
		if (CursorController.Instance) {
			CursorController.Instance.Reset();
		}
	}
	/// <summary>
	/// Unsubscribes each recorded handler from its event and then empties the list, so each event
	/// and its list stay in step.
	/// </summary>
	public virtual void RemoveAllListeners() {
		// Delegates.
		foreach (Action action in consoleModeActivateDelegates) {
			consoleModeActivated -= action;
		}
		consoleModeActivateDelegates.Clear();
		foreach (Action action in consoleModeDeactivateDelegates) {
			consoleModeDeactivated -= action;
		}
		consoleModeDeactivateDelegates.Clear();
		foreach (Action action in reregisterButtonDelegates) {
			reregisterConsoleButtons -= action;
		}
		reregisterButtonDelegates.Clear();
		foreach (Action<ConsoleButton, ConsoleDirections> action in menuButtonSelectedDelegates) {
			menuButtonSelected -= action;
		}
		menuButtonSelectedDelegates.Clear();
	}

    // Event handlers.
    private void OnDrawGizmos() {
        // Editor-only debug drawing at z 10: the active height line around the hero in red, the
        // other two candidate heights in translucent white, and a magenta line from the hero point
        // to the selected object.
        if (Game.Hero == null || !IsObjectHighlighting) {
            return;
        }
        float heroY = Game.Hero.transform.position.y;
        float width = 10.0f;
        float highFloat = heroY + (int)ConsoleHighlightHeight.HIGH;
        float middleFloat = heroY + (int)ConsoleHighlightHeight.MIDDLE;
        float lowFloat = heroY + (int)ConsoleHighlightHeight.LOW;
        // Main "Z" Front line.
        Gizmos.color = Color.red;
        Gizmos.DrawLine(new Vector3(HeroXPos - width, heroY + (int)heroHeightStatus, 10.0f), 
                       new Vector3(HeroXPos + width, heroY + (int)heroHeightStatus, 10.0f));
        // Extra Gizmos.
        Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
        switch (heroHeightStatus) {
        case ConsoleHighlightHeight.HIGH:
            Gizmos.DrawLine(new Vector3(HeroXPos - width, middleFloat, 10.0f), 
                            new Vector3(HeroXPos + width, middleFloat, 10.00f));
            Gizmos.DrawLine(new Vector3(HeroXPos - width, lowFloat, 10.0f), 
                            new Vector3(HeroXPos + width, lowFloat, 10.0f));
            break;
        case ConsoleHighlightHeight.MIDDLE:
            Gizmos.DrawLine(new Vector3(HeroXPos - width, highFloat, 10.0f), 
                            new Vector3(HeroXPos + width, highFloat, 10.0f));
            Gizmos.DrawLine(new Vector3(HeroXPos - width, lowFloat, 10.0f), 
                            new Vector3(HeroXPos + width, lowFloat, 10.0f));
            break;
        case ConsoleHighlightHeight.LOW:
            Gizmos.DrawLine(new Vector3(HeroXPos - width, highFloat, 10.0f), 
                            new Vector3(HeroXPos + width, highFloat, 10.0f));
            Gizmos.DrawLine(new Vector3(HeroXPos - width, middleFloat, 10.0f), 
                            new Vector3(HeroXPos + width, middleFloat, 10.0f));
            break;
        }
        if (selectedObject) {
            Gizmos.color = Color.magenta;
            Gizmos.DrawLine(new Vector3(HeroXPos, HeroYPos, 10.0f), selectedObject.ConsolePosition);
        }
    }

    // In-game.

    // Main running Update() method of in-game.
    private void UpdateInGame() {
        // Walls are checked before movement so that the blocking and freeze flags read by
        // GetWalkDirection are current; the collision test itself uses the HeroXPos stored by the
        // previous frame's movement step.
        CheckInGameButtons();
        CheckWallCollisions();
        CheckHeroMovement();
    }

    private void LateUpdateInGame() {
        UpdateViewportBounds();
        UpdateCursor();
    }
    
    /// <summary>
    /// Viewport (0,0) and (1,1) map to the world points at the main camera's bottom-left and
    /// top-right corners.
    /// </summary>
    protected virtual void UpdateViewportBounds() {
        leftBottomBounds = Camera.main.ViewportToWorldPoint(Vector3.zero);
        rightTopBounds = Camera.main.ViewportToWorldPoint(Vector3.one);
    }

    /// <summary>
    /// Uses rightTopBounds.x as the lower limit and leftBottomBounds.x as the upper limit for x,
    /// the same orientation IsInsideViewport tests; y goes from bottom to top, and z is left
    /// unchanged.
    /// </summary>
    protected virtual Vector3 ClampInsideViewport(Vector3 vectorToClamp) {
        vectorToClamp.x = Mathf.Clamp(vectorToClamp.x, rightTopBounds.x, leftBottomBounds.x);
        vectorToClamp.y = Mathf.Clamp(vectorToClamp.y, leftBottomBounds.y, rightTopBounds.y);
        return vectorToClamp;
    }

    /// <summary>
    /// The comparisons are strict, so a point exactly on an edge counts as outside and is clamped.
    /// </summary>
    protected virtual bool IsInsideViewport(Vector3 pos) {
        return (pos.x > rightTopBounds.x && pos.x < leftBottomBounds.x && pos.y > leftBottomBounds.y && pos.y < rightTopBounds.y);
    }

    /// <summary>
    /// Moves the cursor by the stick input and clamps it to the viewport. It stores the world
    /// position in CursorController and the screen position in lastCursorScreenPos.
    /// </summary>
    protected virtual void UpdateCursor() {
        // Check if the cursor's actually moving
        if (!IsAbleToMoveCursor) {
            // While movement is blocked, the cursor is hidden and keeps its last position.
            if (CursorController.Instance && !CursorController.Instance.IsHidden) {
                CursorController.Instance.Hide();
            }
            return;
        }
        // Nothing moves in scenes that have no BACKGROUND-tagged object.
        GameObject background = GameObject.FindGameObjectWithTag("BACKGROUND");
        if (background == null) {
            return;
        }
        // If on the BG, move
        Vector2 calculatedCursorPosition = Vector2.zero;
        // Probes for a BACKGROUND object at the background's x and the last stored screen y. If
        // one is found, the live cursor position is the starting point; otherwise the position is
        // rebuilt from lastCursorScreenPos through the camera.
        bool movingOnBG = (HelperFuncs.FindObjectWithTag(new Vector2(background.transform.position.x, lastCursorScreenPos.y), "BACKGROUND") != null);
        if (movingOnBG) {
            calculatedCursorPosition = CursorController.Instance.Position2D;
        }
        else {
            calculatedCursorPosition = lastCursorScreenPos;
            calculatedCursorPosition = Camera.main.ScreenToWorldPoint(calculatedCursorPosition);
        }
        Vector2 movement = Rewired.CursorMovement;
        // For example, CURSOR_SPEED 80, stick x 0.5 and a 0.02 s frame add 0.8 world units to x.
        calculatedCursorPosition.x += (CURSOR_SPEED * movement.x) * Time.deltaTime;
        calculatedCursorPosition.y += (CURSOR_SPEED * movement.y) * Time.deltaTime;
        bool IsCursorOutside = !IsInsideViewport(calculatedCursorPosition);
        if(IsCursorOutside){
            calculatedCursorPosition = ClampInsideViewport(calculatedCursorPosition);
        }
        // Stored in screen space so the fallback branch above can convert it back in the next
        // frame.
        lastCursorScreenPos = Camera.main.WorldToScreenPoint(calculatedCursorPosition);
        CursorController.Instance.Position2D = calculatedCursorPosition;
    }

    // Double Click
    protected virtual void CheckInGameButtons() {
        // A pending first click expires once more than DOUBLE_CLICK_TIME_LIMIT has passed, even
        // when input is blocked below, so a later click starts a new pair.
        if (hasClicked && (Time.time - doubleClickTimer) > DOUBLE_CLICK_TIME_LIMIT) {
            hasClicked = false;
            doubleClickTimer = Time.time;
        }
        if (!IsEnabled) {
            return;
        }
        // While a dialogue window is open, a click release only advances it through the
        // ClickableButtonNext in the scene, and all other input is ignored.
        if (DialogController.IsDialogueWindowOnScreen()) {
            if (Rewired.ClickUp) {
                ClickableButtonNext clickableButtonNext = FindObjectOfType<ClickableButtonNext>();
                if (clickableButtonNext) {
                    clickableButtonNext.Select();
                }
            }
            return;
        }
        if (IsClickFrozen) {
            return;
        }
        // At most one branch of this chain runs per frame, in the order click, time machine,
        // cancel, previous, next, start.
        if (Rewired.ClickUp) {
            if (hasClickedASkipButton) {
                return;
            }
            // A skip button, when present, takes the click ahead of any scene interaction.
            ClickableObject skipButton = HelperFuncs.FindSkipButton();
            if (skipButton) {
                hasClickedASkipButton = true;
                skipButton.Select();
                return;
            }
            if (!Game.IsInMenuMode) {
                var doubleClick = false;
                // For example, a release at t = 10.0 arms hasClicked. A second release at 10.2
                // comes 0.2 s later, under 0.3, so it is reported as a double click and disarms
                // the flag. A second release at 10.5 would already be disarmed at the top of this
                // method, so it arms a new first click. Every release is forwarded to
                // InputController, with doubleClick true only in the double-click case.
                if (hasClicked == false) {
                    hasClicked = true;
                    doubleClickTimer = Time.time;
                }
                else if ((Time.time - doubleClickTimer) < DOUBLE_CLICK_TIME_LIMIT) {
                    hasClicked = false;
                    doubleClick = true;
                }
                InputController inputController = FindObjectOfType<InputController>();
                if (inputController && CursorController.Instance) {
                    inputController.ConsoleCallClickCallbacks(CursorController.Instance.ScreenPosition, doubleClick);
                }
            }
        }
        else if (Rewired.TimeMachineUp) {
            // The lit time machine is preferred, and the dark one is clicked only when the lit one
            // is not found; the click goes through CameraInput at the object's screen position.
            GameObject timeMachine = GameObject.Find("inv_time_machine_on");
            GameObject darkTimeMachine = GameObject.Find("inv_time_machine_9999");
            if (timeMachine || darkTimeMachine) {
                CameraInput cameraInput = GameObject.FindObjectOfType<CameraInput>();
                if (cameraInput) {
                    if (timeMachine) {
                        cameraInput.Click(Camera.main.WorldToScreenPoint(timeMachine.transform.position), false);
                    }
                    else if (darkTimeMachine) {
                        cameraInput.Click(Camera.main.WorldToScreenPoint(darkTimeMachine.transform.position), false);
                    }
                }
            }
        }
        else if (Rewired.CancelUp && HasSelectedInventoryObject) {
            DeselectInventoryItem();
        }
        else if (Rewired.PrevInvUp) {
            SelectPreviousInventoryItem();
        }
        else if (Rewired.NextInvUp) {
            SelectNextInventoryObject();
        }
        else if (Rewired.StartUp) {
            // Handle console pause.
            CursorController.Instance.Hide();
            canMoveCursor = false;
            ClickablePauseButton pauseButton = FindObjectOfType<ClickablePauseButton>();
            if (pauseButton) {
                pauseButton.Select();
            }
        }
    }

    // Hero interactions.
    protected virtual void CheckHeroMovement() {
        // HeroXPos is refreshed before the early return, so it tracks the hero even when walking
        // is blocked; this requires Game.Hero to exist.
        HeroXPos = Game.Hero.transform.position.x;
        // Get the Speed
        ConsoleWalkDirection walkDirection = GetWalkDirection();
        if (!IsAbleToMoveHero) {
            return;
        }
        switch (walkDirection) {
        case ConsoleWalkDirection.LEFT:
            // LEFT adds HERO_DESTINATION_ADDON to x and RIGHT subtracts it, which matches the x
            // orientation CheckWallCollisions uses when it blocks sides.
            Game.Hero.SetDestination(HeroXPos + HERO_DESTINATION_ADDON, null, IsRunning);
            break;
        case ConsoleWalkDirection.RIGHT:
            Game.Hero.SetDestination(HeroXPos - HERO_DESTINATION_ADDON, null, IsRunning);
            break;
        case ConsoleWalkDirection.STOP:
            // The stop is sent once, on the frame the direction changes to STOP, and not on every
            // idle frame.
            if (lastMoveDirection != walkDirection) {
                Game.Hero.SetDestination(HeroXPos, null);
                Game.Hero.Stop();
            }
            break;
        case ConsoleWalkDirection.NONE:
            // NONE leaves lastMoveDirection unchanged, so a later STOP is still compared against
            // the last real move.
            return;
        default:
            Debug.LogError("(" + GetType() + ") - Error: Unknown value from ConsoleWalkDirection => " + walkDirection.ToString());
            break;
        }
        lastMoveDirection = walkDirection;
    }

    // Wall Collisions
    protected virtual void CheckWallCollisions() {
        // All wall freezes are recomputed from scratch each frame and stay true only while a
        // colliding wall sets them.
        IsWallFrozen = false;
        IsWallClickFrozen = false;
        IsWallCursorMoveFrozen = false;
        // With no walls registered, both directions are open.
        if (wallObjects.Count == 0) {
            canMoveLeft = true;
            canMoveRight = true;
            return;
        }
        modifiedLeft = false;
        modifiedRight = false;
        // Check the colliders.
        foreach (ClickableWall wall in wallObjects) {
            // Walls outside the current game time, disabled walls and walls without a collider box
            // are skipped.
            if (!wall.IsInCurrentGameTime || wall.disabled || wall.ColliderBox == null) {
                continue;
            }
            if (HelperFuncs.IsColliding(wall.ColliderBox, HeroXPos)) {
                if (wall.DisablesConsoleClicking) {
                    IsWallClickFrozen = true;
                }
                if (wall.DisablesConsoleCursor) {
                    IsWallCursorMoveFrozen = true;
                }
                // A wall that freezes movement blocks both sides and ends the scan, so walls later
                // in the list are not checked that frame.
                if (wall.DisablesConsoleMovement) {
                    IsWallFrozen = true;
                    canMoveLeft = false;
                    canMoveRight = false;
                    return;
                }
                else {
                    // Prefer collisions from the right.
                    if (wall.transform.position.x > HeroXPos) {
                        // A wall at a larger x than the hero blocks LEFT, otherwise it blocks
                        // RIGHT; the modified flags record the block for this pass.
                        canMoveLeft = false;
                        modifiedLeft = true;
                    }
                    else {
                        canMoveRight = false;
                        modifiedRight = true;
                    }
                }
            }
        }
        // A side blocked in an earlier frame reopens once no colliding wall blocks it in this
        // pass; for example, after the hero leaves a wall's box, modifiedLeft stays false and
        // canMoveLeft returns to true.
        if (!modifiedLeft && canMoveLeft == false) {
            canMoveLeft = true;
        }
        if (!modifiedRight && canMoveRight == false) {
            canMoveRight = true;
        }
    }

    /// <summary>
    /// Returns NONE while input must be released first (RequireRemove), STOP when walking is not
    /// allowed, and otherwise the held direction if that side is open.
    /// </summary>
    public ConsoleWalkDirection GetWalkDirection() {
        if (RequireRemove) {
            return ConsoleWalkDirection.NONE;
        }
        if (!IsAbleToMoveHero || !IsEnabled || HasClickedPause) {
            return ConsoleWalkDirection.STOP;
        }

		// 0.4 is the stick dead zone. Right is tested first, so with right held and blocked the
		// result is STOP even if left is also held.
		if (Rewired.Horizontal > 0.4f || Rewired.DPadRight) {
			if (canMoveRight) {
                return ConsoleWalkDirection.RIGHT;
            }
		} else if (Rewired.Horizontal < -0.4f || Rewired.DPadLeft) {
			if (canMoveLeft) {
                return ConsoleWalkDirection.LEFT;
            }
        }

        return ConsoleWalkDirection.STOP;
    }

    // Main selectable objects.
    public virtual void AddSelectableObject(ClickableObject obj) {
        // Duplicates are ignored, so each object appears at most once in the list.
        if (selectableObjects.Contains(obj)) {
            return;
        }
        selectableObjects.Add(obj);
        // The first object added becomes the selection; later ones leave the selection pointer
        // unchanged and are shown deselected.
        if (!selectedObject) {
            selectedObject = obj;
            selectedObject.ConsoleSelect();
        }
        else { // if there's already a selected object we are adding to the array, the new object joins, so needs to be deselected because nothing has moved the character closer to it.
            obj.ConsoleDeselect();
        }
    }

    /// <summary>
    /// If the removed object was the selection and others remain, the first remaining object
    /// becomes selected; the removed object itself gets no ConsoleDeselect call here.
    /// </summary>
    public virtual void RemoveSelectableObject(ClickableObject obj) {
        if (!selectableObjects.Contains(obj)) {
            return;
        }
        selectableObjects.Remove(obj);
        if (selectableObjects.Count == 0) {
            selectedObject = null;
        }
        else if (selectedObject == obj) {
            selectedObject = selectableObjects[0];
            selectedObject.ConsoleSelect();
        }
    }

    // Wall objects.
    public virtual void AddWallObject(ClickableWall obj) {
        // Duplicates are ignored; a new wall takes effect in the next CheckWallCollisions pass.
        if (wallObjects.Contains(obj)) {
            return;
        }
        wallObjects.Add(obj);
    }

    public virtual void RemoveWallObject(ClickableWall obj) {
        if (!wallObjects.Contains(obj)) {
            return;
        }
        wallObjects.Remove(obj);
    }

    // Misc.
    public virtual GameObject GetHighlightingPrefab() {
        return highlightPrefab;
    }

    /// <summary>
    /// The selected item is passed back to Select, which turns it off; the cursor timer is reset
    /// after any inventory change made in these methods.
    /// </summary>
    public virtual void DeselectInventoryItem() {
        if (Game.DEBUG_BUILD) {
            Debug.Log("(" + GetType() + ") - DeselectInventoryItem()");
        }
        if (InventoryController) {
            InventoryItem item = InventoryController.GetSelectedItem();
            if (item) {
                // toggles the item off
                InventoryController.Select(item.name);
            }
            CursorController.Instance.ResetCursorTimer();
        }
    }
    
    /// <summary>
    /// Cycling goes through the inventory ButtonsController, and nothing happens when none is
    /// assigned.
    /// </summary>
    public virtual void SelectNextInventoryObject() {
        if (InventoryController) {
            InventoryController.ConsoleSelectNextItem();
            CursorController.Instance.ResetCursorTimer();
        }
    }

    public virtual void SelectPreviousInventoryItem() {
        if (InventoryController) {
            InventoryController.ConsoleSelectPrevioustItem();
            CursorController.Instance.ResetCursorTimer();
        }
    }

	// Menu interactions.
	private void UpdateMenu() {
		// IsMenuFrozen blocks both menu navigation and menu clicks.
		if (IsMenuFrozen) {
			return;
		}
		CheckMenuMovement();
		CheckMenuButtonClicks();
	}
	private void CheckMenuMovement() {
		// Directions are checked in the order down, up, right, left, and the highlight moves at
		// most one step per frame.
		if (Rewired.DownAxisDown || Rewired.DPadDownDown) {
			SelectMenuButton(ConsoleDirections.DOWN);
		} else if (Rewired.UpAxisDown || Rewired.DPadUpDown) {
			SelectMenuButton(ConsoleDirections.UP);
		} else if (Rewired.RightAxisDown || Rewired.DPadRightDown) {
			SelectMenuButton(ConsoleDirections.RIGHT);
		} else if (Rewired.LeftAxisDown || Rewired.DPadLeftDown) {
			SelectMenuButton(ConsoleDirections.LEFT);
		} 
	}
	/// <summary>
	/// Moves the highlight through the buttons grid. Up and down change rows and pick the row's
	/// first button flagged ShouldBeSelectedFirstHorizontal, or else its lowest-XPosition button.
	/// Left and right move to the neighbouring XPosition in the same row. At a grid edge no button
	/// is chosen and nothing changes.
	/// </summary>
	private void SelectMenuButton(ConsoleDirections direction) {
		if (selectedMenuButton == null) {
			if (Game.DEBUG_BUILD) {
				Debug.Log("(" + GetType() + ") - SelectMenuButton() => selectedMenuButton == null!");
			}
			return;
		}
		int currentIndex = buttons.IndexOfKey(selectedMenuButton.YPosition); 
		ConsoleButton button = null;
		// The selected button's row is not registered, so the same button is highlighted again.
		if (currentIndex == -1) {
			if (Game.DEBUG_BUILD) {
				Debug.Log("(" + GetType() + ") - SelectMenuButton() => " + selectedMenuButton.name, selectedMenuButton);
			}
			button = selectedMenuButton;
		}
		// Did we go down?
		else if (direction == ConsoleDirections.DOWN) {
			// DOWN goes to the row with the next smaller YPosition. For example, with rows 0, 10
			// and 20 and the selection in row 10 (index 1), DOWN picks row 0 and UP picks row 20;
			// from row 0, DOWN does nothing.
			if (currentIndex > 0) {
				IList<ConsoleButton> list = buttons.Values[currentIndex - 1].Values;
				button = list[0];
				// Find the first one that can be highlighted horizontally.
				if (list.Count > 0) {
					for (int i = 0; i < list.Count; i++) {
						if (list[i].ShouldBeSelectedFirstHorizontal) {
							button = list[i];
							break;
						}
					}
				}
			}
		}
		// Did we go up?
		else if (direction == ConsoleDirections.UP) {
			if (currentIndex < buttons.Values.Count - 1) {
				IList<ConsoleButton> list = buttons.Values[currentIndex + 1].Values;
				button = list[0];
				// Find the first one that can be highlighted horizontally.
				if (list.Count > 0) {
					for (int i = 0; i < list.Count; i++) {
						if (list[i].ShouldBeSelectedFirstHorizontal) {
							button = list[i];
							break;
						}
					}
				}
			}
		}
		// Left or right on a single line.
		else {
			// Finds the selected button's index by its XPosition within its row; LEFT steps to the
			// previous slot and RIGHT to the next.
			SortedList<int, ConsoleButton> buttonSublist = buttons.Values[currentIndex];
			int index = buttonSublist.IndexOfKey(selectedMenuButton.XPosition);
			// Did we go left?
			if (direction == ConsoleDirections.LEFT) {
				if (index > 0) {
					button = buttonSublist.Values[index - 1];
				} else if (buttonSublist.Values[0] != selectedMenuButton) {
					button = buttonSublist.Values[0];
				}
			}
			// Did we go right?
			else if (direction == ConsoleDirections.RIGHT) {
				if (index < buttonSublist.Values.Count - 1) {
					button = buttonSublist.Values[index + 1];
				} else if (buttonSublist.Values[index] != selectedMenuButton) {
					button = buttonSublist.Values[index];
				}
			}
		}
		// Highlight the button.
		if (button) {
			HighlightMenuButton(button);
			if (menuButtonSelected != null) {
				// used to tell the clickable button what the last direction was so in the ClickableLink SetFollowingScreenButtons() function it will make
				// the input always goto the same screen if left is pressed when it is a non-gamepad left move or right is pressed.		
				menuButtonSelected(selectedMenuButton, direction);
			}
		}
	}
	private void CheckMenuButtonClicks() {
		// A confirm press sends the highlighted button's world position to the
		// MenuInputController, or Vector2.zero when nothing is highlighted.
		if (Rewired.ClickUp) {
			MenuInputController menuInputController = FindObjectOfType<MenuInputController>();
			if (menuInputController) {
				if (selectedMenuButton) {
					menuInputController.ConsoleCallClickCallbacks(selectedMenuButton.transform.position);
				} else {
					menuInputController.ConsoleCallClickCallbacks(Vector2.zero);
				}
			}
		} else if (Rewired.StartUp) {
			MenuInputController menuInputController = FindObjectOfType<MenuInputController>();
			if (menuInputController) {
                
                MenuLevelManager levelManager = Camera.main.GetComponent<MenuLevelManager>();
                if (levelManager == null) {
                    Debug.LogError("Error: Missing MenuLevelManager. (" + GetType() + ")");
                    return;
                }
                // Start moves from a title screen to its chapter scene, or from a chapter screen
                // into the game; scenes not listed here ignore Start.
                switch (levelManager.GetCurLevel()) {
                //For the chapter select screens
                case "pc_title": 
                    levelManager.LoadNewLevel(Game.PC_CHAPTERS_SCENE);
                    break;
                case "merged_title":
                    levelManager.LoadNewLevel(Game.MERGED_CHAPTERS_SCENE);
                    break;
                case "ep1_title":
                case "ep2_title":
                    levelManager.LoadNewLevel(Game.EPISODES_SCENE);
                    break;
                case "pc_chapters":
                    ChapterSelectorPC chapterSelectPC = FindObjectOfType<ChapterSelectorPC>();
						if (chapterSelectPC) {
							chapterSelectPC.LoadCurrentChapter();
						}
                    break;
                case "merged_chapters":
                case "ep1_chapters":
                case "ep2_chapters":
                        levelManager.LoadNewLevel(Game.GAME_ROOT_SCENE_NAME, false);
                    break;
                }
			}
		}
	}
	// Menu functions.
	protected void DestroyMenuHighlight() {
		// An opacity-based button gets its dimmed opacity back through the _Opacity material float
		// before the highlight object is destroyed. Renderer.material gives this renderer its own
		// material instance.
		if (SelectedMenuButton && SelectedMenuButton.ShouldTurnAlphaToOne) {
			Renderer r = selectedMenuButton.GetComponentInChildren<Renderer>();
			if (r) {
				Material mat = r.material;
				if (mat) {
					mat.SetFloat("_Opacity", selectedMenuButton.NotHighlightedAlpha);
				}
			}
		}
		if (menuHighlight) {
			Destroy(menuHighlight.gameObject);
			menuHighlight = null;
		}
	}
	/// <summary>
	/// Registers the button at its (YPosition, XPosition) slot and creates the row on first use. A
	/// second button with the same coordinates is ignored, and the first one stays.
	/// </summary>
	public virtual void AddMenuButton(ConsoleButton buttonToAdd) {
		if (!buttonToAdd) {
			return;
		}
		if (!buttons.ContainsKey(buttonToAdd.YPosition)) {
			buttons.Add(buttonToAdd.YPosition, new SortedList<int, ConsoleButton>());
		}
		SortedList<int, ConsoleButton> btns = buttons[buttonToAdd.YPosition];
		// Avoid duplicates.
		if (!btns.ContainsKey(buttonToAdd.XPosition)) {
			btns.Add(buttonToAdd.XPosition, buttonToAdd);
		}
	}
	/// <summary>
	/// Removing the last button in a row also removes the row, so every row kept in buttons holds
	/// at least one button.
	/// </summary>
	public virtual void RemoveMenuButton(ConsoleButton buttonToRemove) {
		if (!buttons.ContainsKey(buttonToRemove.YPosition)) {
			return;
		}
		SortedList<int, ConsoleButton> sublist = buttons[buttonToRemove.YPosition];
		if (sublist.ContainsKey(buttonToRemove.XPosition)) {
			sublist.Remove(buttonToRemove.XPosition);
			// Remove from main list is sublist count == 0.
			if (sublist.Count == 0) {
				buttons.Remove(buttonToRemove.YPosition);
			}
		}
	}
	/// <summary>
	/// Makes the given button the selection and displays it, after dimming the previous selection
	/// if it is opacity-based. Outside console interaction, only the selection changes and any
	/// highlight object is removed. Otherwise the button's SpecialHighlightPrefab is instantiated
	/// if set. An opacity-based button without one is set to full opacity and the method returns,
	/// which also skips ClickOnHighlight. All other buttons get menuHighlightPrefab.
	/// </summary>
	public virtual void HighlightMenuButton(ConsoleButton buttonToHighlight) {
		if (!buttonToHighlight) {
			Debug.LogError("(" + GetType() + ") - Error: null sent to HighlightMenuButton()");
			return;
		}
		if (Game.DEBUG_BUILD) {
			Debug.Log("(" + instance.GetType() + ") - HighlightMenuButton: " + (buttonToHighlight.transform.parent != null ? buttonToHighlight.transform.parent.name + "/" : string.Empty) + buttonToHighlight.name, buttonToHighlight);		
		}
		if (selectedMenuButton && selectedMenuButton.ShouldTurnAlphaToOne) {
			Renderer r = selectedMenuButton.GetComponentInChildren<Renderer>();
			if (r) {
				Material mat = r.material;
				if (mat) {
					mat.SetFloat("_Opacity", selectedMenuButton.NotHighlightedAlpha);
				}
			}
		}
		selectedMenuButton = buttonToHighlight;
		// Only highlight in console mode, delete highlight otherwise.
        if (Game.CurrentUserInteraction != UserInteractionType.CONSOLE) {
			if (menuHighlight != null) {
				DestroyMenuHighlight();
			}
			return;
		}

		if (buttonToHighlight.ShouldDisplayHighlight) {
			if (menuHighlight != null) {
				// The old highlight object is destroyed before a new one is created, so
				// menuHighlight tracks a single object.
				Destroy(menuHighlight.gameObject);
			}
			GameObject highlightPrefabToUse = null;
			if (buttonToHighlight.SpecialHighlightPrefab != null) {
				highlightPrefabToUse = buttonToHighlight.SpecialHighlightPrefab;
			} else {
				if (buttonToHighlight.ShouldTurnAlphaToOne) {
					Renderer r = buttonToHighlight.GetComponentInChildren<Renderer>();
					if (r) {
						Material mat = r.material;
						if (mat) {
							mat.SetFloat("_Opacity", 1.0f);
						}
					}
					return;
				}
				highlightPrefabToUse = menuHighlightPrefab;
			}
			GameObject highlight = Instantiate(highlightPrefabToUse);
			highlight.name = CONSOLE_HIGHLIGHT_NAME;
			menuHighlight = highlight.transform;
			// The final parent is the button, so the highlight moves with it.
			menuHighlight.parent = transform;
			menuHighlight.parent = buttonToHighlight.transform;
			

			Vector3 pos = buttonToHighlight.transform.position;
			// For example, a camera at z −100 puts the highlight at z −120, at the button's x and
			// y.
			pos.z = Camera.main.transform.position.z + MENU_HIGHLIGHT_Z_CAM_ADJUST;
			menuHighlight.position = pos;
			menuHighlight.localScale = highlightPrefabToUse.transform.localScale;
			// When both the button and the highlight have left, middle and right children, the
			// highlight's pieces copy their local x, y and scale to fit the button's segmented
			// shape; otherwise the prefab's layout is kept.
			Transform left = buttonToHighlight.transform.FindChild("left");
			Transform middle = buttonToHighlight.transform.FindChild("middle");
			Transform right = buttonToHighlight.transform.FindChild("right");
			Transform leftHighlight = menuHighlight.transform.FindChild("left");
			Transform middleHighlight = menuHighlight.transform.FindChild("middle");
			Transform rightHighlight = menuHighlight.transform.FindChild("right");
			if (left && middle && right && leftHighlight && middleHighlight && rightHighlight) {
				leftHighlight.localPosition = new Vector3(left.localPosition.x, left.localPosition.y, 0.0f);
				middleHighlight.localPosition = new Vector3(middle.localPosition.x, middle.localPosition.y, 0.0f);
				rightHighlight.localPosition = new Vector3(right.localPosition.x, right.localPosition.y, 0.0f);
				leftHighlight.localScale = left.localScale;
				middleHighlight.localScale = middle.localScale;
				rightHighlight.localScale = right.localScale;
			}
		} else {
			DestroyMenuHighlight();
		}
		// Buttons flagged ClickOnHighlight are selected as soon as they are highlighted.
		if (selectedMenuButton.ClickOnHighlight) {
			ClickableObject clickable = selectedMenuButton.GetComponent<ClickableObject>();
			if (clickable) {
				clickable.Select();
			}
		}
	}
	/// <summary>
	/// Writes one debug log line per row: the row's YPosition, then each XPosition with its
	/// button's parent and name.
	/// </summary>
	public virtual void PrintConsoleButtons() {
		int total = 0;
		for (int i = 0; i < buttons.Keys.Count; i++) {
			string row = buttons.Keys[i] + ": ";
			for (int j = 0; j < buttons.Values[i].Count; j++) {
				total++;
				row += buttons.Values[i].Keys[j] + "(" + (buttons.Values[i].Values[j].transform.parent != null ? buttons.Values[i].Values[j].transform.parent.name + "/" : string.Empty) + buttons.Values[i].Values[j].name + "), ";
			}
			Debug.Log(row);
		}
	}
	/// <summary>
	/// Leaves the highlight object in place; Reset destroys it first.
	/// </summary>
	public virtual void ClearMenuButtons() {
		buttons.Clear();
		selectedMenuButton = null;
	}
	/// <summary>
	/// Asks subscribers to register their menu buttons again.
	/// </summary>
	public virtual void ReRegisterAllMenuButtons() {
		// Trigger event.
		if (reregisterConsoleButtons != null) {
			reregisterConsoleButtons();
		}
	}


	// Not called.
	// Height management.
	protected virtual void CheckHighlightHeight() {
		if (selectableObjects.Count == 0 || !IsAbleToMoveHero || !IsObjectHighlighting) {
			return;
		}
		if (Rewired.Vertical < -0.4f || Rewired.DPadDown) {
			switch (heroHeightStatus) {
			case ConsoleHighlightHeight.HIGH:
				heroHeightStatus = ConsoleHighlightHeight.MIDDLE;
				break;
			case ConsoleHighlightHeight.MIDDLE:
				heroHeightStatus = ConsoleHighlightHeight.LOW;
				break;
			case ConsoleHighlightHeight.LOW:
				return;
			default:
				return;
			}
		}
		else if (Rewired.Vertical > 0.4f || Rewired.DPadUp) {
			switch (heroHeightStatus) {
			case ConsoleHighlightHeight.HIGH:
				return;
			case ConsoleHighlightHeight.MIDDLE:
				heroHeightStatus = ConsoleHighlightHeight.HIGH;
				break;
			case ConsoleHighlightHeight.LOW:
				heroHeightStatus = ConsoleHighlightHeight.MIDDLE;
				break;
			default:
				return;
			}
		}
		else {
			if (heroHeightStatus != ConsoleHighlightHeight.MIDDLE) {
				heroHeightStatus = ConsoleHighlightHeight.MIDDLE;
			}
		}
		HeroYPos = Game.Hero.transform.position.y + (int)heroHeightStatus;
	}
	// Not called.
    protected virtual void CheckClosestObject() {
        if (!IsInConsoleMode || selectableObjects.Count == 0 || !IsAbleToMoveHero || !IsObjectHighlighting) {
            return;
        }
        // Get the closest one
        ClickableObject closestObj = selectableObjects[0];
        float closestDist = (closestObj.ConsolePosition2D - HeroPos).sqrMagnitude;
        foreach (ClickableObject curObj in selectableObjects) {
            if ((curObj.ConsolePosition2D - HeroPos).sqrMagnitude < closestDist) {
                closestObj = curObj;
                closestDist = (closestObj.ConsolePosition2D - HeroPos).sqrMagnitude;
            }
        }
        // If they don't match, change things
        if (closestObj != selectedObject) {
            ClickableObject oldSelectedObject = selectedObject;
            selectedObject = closestObj;
            oldSelectedObject.ConsoleDeselect();
            selectedObject.ConsoleSelect();
        }
    }

}

/// <summary>
/// Directions for menu navigation; the direction pressed is also passed to OnMenuButtonSelected
/// handlers.
/// </summary>
public enum ConsoleDirections {
	DOWN = 0,
	UP = 1,
	RIGHT = 2,
	LEFT = 3
}
