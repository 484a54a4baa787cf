/*
 * Drives an on-screen cursor that follows a parent transform, swapping its material between idle,
 * hovering, inventory-item and hidden modes, and spawns pointer prefabs as click feedback. Update
 * runs each frame: it hides the cursor in menus on console or touch, during touch or video
 * recording, or after the idle timer runs out, and otherwise calls UpdateCursorIcon.
 * UpdateCursorIcon finds the hovered clickable object, writes an action message to the
 * DialogController and picks a mode. SwitchCursor is the only place that assigns cursorMode, and
 * it creates the cursor from a prefab on its first call. Moving Position3D restarts the idle timer
 * and may show the cursor; the instance is found lazily and kept across scene loads.
 */
using UnityEngine;
using System;

public class CursorController : MonoBehaviour {
    [SerializeField]
    protected Transform cursorParent;

    [Serializable]
    protected class Cursors {
        /// <summary>
        /// Awake reads the cursor materials from the renderers of noObjectPrefab and
        /// hoveringPrefab; withObjectPrefab is instantiated as the circle around an inventory item,
        /// and touchPrefab's scale is the base scale for pure touch input.
        /// </summary>
        public GameObject noObjectPrefab, hoveringPrefab, withObjectPrefab, touchPrefab;
    } // class

    [SerializeField]
    protected Cursors cursors;

    [Serializable]
    protected class Pointers {
        /// <summary>
        /// One-shot feedback objects that Click instantiates at the cursor position;
        /// touchDoublePrefab is used only for a touch double click.
        /// </summary>
        public GameObject noObjectPrefab, withObjectPrefab, touchPrefab, touchDoublePrefab;
    } // class

    [SerializeField]
    protected Pointers pointers;

    /// <summary>
    /// While frozen, UpdateCursorIcon and SwitchCursor return at once, so the cursor keeps its
    /// current mode until Reset clears the flag.
    /// </summary>
    protected bool isFrozen;
    public bool IsFrozen {
        get { return isFrozen; }
        set { isFrozen = value; }
    } // IsFrozen

    public bool ShouldDisplayCursor {
        get { return !Game.IsUsingTouch; }
    } // ShouldDisplayCursor

    /// <summary>
    /// Seconds without a significant move before Update hides the cursor, measured as Time.time
    /// minus cursorTimer.
    /// </summary>
    protected const float CURSOR_VISIBLE_DURATION = 30;
    protected float cursorTimer;

    public bool IsHidden {
        // With no cursor instantiated yet, it counts as hidden and as not hiding.
        get { return cursor ? cursor.IsHidden : true; }
    } // IsHidden

    public bool IsHiding {
        get { return cursor ? cursor.IsHiding : false; }
    } // IsHiding

    protected CursorType cursorMode = CursorType.HIDDEN;

    /// <summary>
    /// Multipliers on startCursorLocalScale: a newly shown inventory item gets 0.4x and 1.2x as its
    /// scale arguments, and its circle gets 1.0x and 1.6x; with base scale 1, a re-selected item
    /// gets 1.325 and 1.2 on each axis.
    /// </summary>
    protected readonly float CURSOR_SHOW_INV_START_SCALE = 0.4f;
    protected readonly float CURSOR_SHOW_INV_END_SCALE = 1.2f;
    protected readonly float CURSOR_SHOW_INV_CIRCLE_START_SCALE = 1.0f;
    protected readonly float CURSOR_SHOW_INV_CIRCLE_END_SCALE = 1.6f;
    protected readonly Vector3 CURSOR_SWITCH_INV_END_ADDON = Vector3.one * 0.125f;
    /// <summary>
    /// Base scale for the inventory animations, refreshed from the prefab in UpdateCursorIcon, when
    /// the cursor is created, and when the cursor leaves WITHOUT_OBJECT.
    /// </summary>
    protected Vector3 startCursorLocalScale = Vector3.zero;

    protected Material withoutObjMaterial = null;
    protected Material hoveringObjMaterial = null;

    public ButtonsController InventoryController {
        get;
        set;
    } // InventoryController

    protected Transform cursorInvCircle = null;

    protected GameObject cursorObj = null;
    protected ConsoleObjectHighlight cursor = null;
    protected ConsoleObjectHighlight cursorInvCircleHighlight = null;

    /// <summary>
    /// The cursor sits 12 units toward negative z from the main camera's z.
    /// </summary>
    protected const float CURSOR_Z_CAM_ADJUST = -12.0f;
    /// <summary>
    /// Compared with a squared distance, so a move shorter than 0.1 units (the square root of 0.01)
    /// neither restarts the timer nor shows the cursor, though the position is still applied.
    /// </summary>
    protected const float MOVE_LIMIT = 0.01f;

    public Vector2 ScreenPosition {
        get { return Camera.main.WorldToScreenPoint(Position2D); }
    } // ScreenPosition

    public Vector2 Position2D {
        // The Vector3 to Vector2 conversion drops z; the Position3D setter replaces z anyway.
        get { return Position3D; }
        set { Position3D = value; }
    } // Position2D

    public Vector3 Position3D {
        get { return cursorParent.position; }
        set {
            if (Camera.main) {
                // Only x and y count toward the move distance, because the parent's z is set from
                // the camera.
                if (((Vector2)value - Position2D).sqrMagnitude > MOVE_LIMIT) {
                    ResetCursorTimer();

                    // A mouse move always shows the cursor; a console move shows it only outside
                    // menus, with no dialogue window and no skip button on screen.
                    if (Game.IsUsingMouse) {
                        Show();
                    } else if (Game.IsUsingConsole && !Game.IsInMenuMode &&
                        !DialogController.IsDialogueWindowOnScreen()
                        && HelperFuncs.FindSkipButton() == null) {
                        Show();
                    } // else
                } // if

                // With no main camera the whole assignment is ignored and the parent does not
                // move.
                cursorParent.position = new Vector3(value.x, value.y, Camera.main.transform.position.z + CURSOR_Z_CAM_ADJUST);
            } // if
        }
    } // Position3D

    protected static CursorController instance = null;
    public static CursorController Instance {
        get {
            if (instance == null) {
                // Falls back to a scene search on first access; this stays null if no
                // CursorController exists.
                instance = (CursorController) FindObjectOfType(typeof(CursorController));
            } // if

            return instance;
        }

        protected set {
            instance = value;
        }
    } // Instance

    private void Awake() {
        DontDestroyOnLoad(gameObject);

        // The Renderer checks matter because the sharedMaterial reads below would throw without
        // them.
        HelperFuncs.Assert(this, cursorParent != null, "cursorParent is null");
        HelperFuncs.Assert(this, cursors != null, "cursors is null");
        HelperFuncs.Assert(this, cursors.noObjectPrefab != null, "cursorNoObjectPrefab is null");
        HelperFuncs.Assert(this, cursors.noObjectPrefab.GetComponent<Renderer>() != null, "cursorObjectPrefab renderer is null");
        HelperFuncs.Assert(this, cursors.hoveringPrefab != null, "hoveringPrefab is null");
        HelperFuncs.Assert(this, cursors.hoveringPrefab.GetComponent<Renderer>() != null, "hoveringPrefab renderer is null");
        HelperFuncs.Assert(this, cursors.withObjectPrefab != null, "cursorObjectPrefab is null");
        HelperFuncs.Assert(this, cursors.withObjectPrefab.GetComponent<Renderer>() != null, "cursorObjectPrefab renderer is null");
        HelperFuncs.Assert(this, cursors.touchPrefab != null, "cursorTouchPrefab renderer is null");
        HelperFuncs.Assert(this, pointers != null, "pointers is null");
        HelperFuncs.Assert(this, pointers.noObjectPrefab != null, "pointerNoObjectPrefab is null");
        HelperFuncs.Assert(this, pointers.withObjectPrefab != null, "pointerObjectPrefab is null");
        HelperFuncs.Assert(this, pointers.touchPrefab != null, "pointerTouchPrefab is null");
        HelperFuncs.Assert(this, pointers.touchDoublePrefab != null, "pointerTouchDoublePrefab is null");

        withoutObjMaterial = cursors.noObjectPrefab.GetComponent<Renderer>().sharedMaterial;
        HelperFuncs.Assert(this, withoutObjMaterial != null, "withoutObjMaterial is null");

        hoveringObjMaterial = cursors.hoveringPrefab.GetComponent<Renderer>().sharedMaterial;
        HelperFuncs.Assert(this, hoveringObjMaterial != null, "hoveringObjMaterial is null");
    } // Awake

    private void Update() {
        // In menu mode, mouse input leaves the cursor as it is, and nothing else in Update runs
        // that frame.
        if (Game.IsInMenuMode) {
            if (Game.IsUsingConsole || Game.IsUsingTouch) {
                if (!IsHidden) {
                    Hide();
                } // if
            } // if

            return;
        } // if

        // The inventory circle only survives while the mode is SHOWING_INVENTORY_ITEM.
        if (cursorInvCircle) {
            if (cursorMode != CursorType.SHOWING_INVENTORY_ITEM || Game.VIDEO_RECORDING_BUILD) {
                DestroyInvCircle();
            } // if
        } // if

        if (Game.IsUsingTouch || Game.VIDEO_RECORDING_BUILD) {
            if (!IsHidden) {
                Hide();
            } // if
        } else if (DialogController.IsDialogueWindowOnScreen()) {
            // Under a dialogue window, console input hides the cursor, while the mouse shows the
            // hover look only over the next, pause and voice-sound buttons.
            if (Game.IsUsingConsole) {
                Hide();
            } else {
                var hoveredObject = HelperFuncs.FindClickableObject(Camera.main.WorldToScreenPoint(Position3D));

                if (hoveredObject &&
                    (hoveredObject.GetType() == typeof(ClickableButtonNext) ||
                        hoveredObject.GetType() == typeof(ClickablePauseButton) ||
                        hoveredObject.GetType() == typeof(ClickableDisableVoiceSoundsButton))) {

                    SwitchCursor(CursorType.WITH_OBJECT);
                } else {
                    SwitchCursor(CursorType.WITHOUT_OBJECT);
                } // else
            } // else
        } else {
            if (cursorMode != CursorType.HIDDEN) {
                // After the timeout the cursor is hidden only when no inventory circle exists and
                // it is fully visible; a held inventory item therefore never times out, and a
                // timed-out cursor skips UpdateCursorIcon.
                if (!Game.IsInMenuMode && (Time.time - cursorTimer) > CURSOR_VISIBLE_DURATION) {
                    if (!cursorInvCircle && cursor && !cursor.IsHidden && !cursor.IsHiding) {
                        SwitchCursor(CursorType.HIDDEN);
                    } // if
                } else {
                    UpdateCursorIcon();
                } // else
            } // if
        } // else
    } // Update

    protected void UpdateCursorIcon() {
        if (IsFrozen) {
            return;
        } // if

        if (Game.IsInMenuMode) {
            if (Game.IsUsingMouse && cursorMode != CursorType.WITHOUT_OBJECT) {
                SwitchCursor(CursorType.WITHOUT_OBJECT);
            } // if
        } else if (ShouldDisplayCursor && (Game.IsUsingMouse || Game.IsUsingConsole)) {
            // Each call restores the prefab's scale, which undoes any inventory-item scaling left
            // on the cursor.
            startCursorLocalScale = cursors.noObjectPrefab.transform.localScale;

            if (cursor) {
                cursor.transform.localScale = startCursorLocalScale;
            } // if

            var hoveredObject = HelperFuncs.FindClickableObject(Camera.main.WorldToScreenPoint(Position3D));
            // An object named "coverCollider" is treated as no object.
            bool isObjFound = hoveredObject && hoveredObject.name != "coverCollider";

            // While an item is held, the message joins the static "use" text, the item's name, the
            // static "with" text and the hovered object's name with spaces, then returns without
            // changing the mode.
            if (cursorMode == CursorType.SHOWING_INVENTORY_ITEM) {
                var heldItem = InventoryController.GetSelectedItem();
                if (heldItem) {
                    string message = CommentsParser.GetStaticText("use") + " " + heldItem.GetDisplayName() + " ";
                    message += CommentsParser.GetStaticText("with") + " ";
                    var dialogController = FindObjectOfType(typeof(DialogController)) as DialogController;

                    if (dialogController) {
                        // Note: Add the object name only if they are not the same item (you can't use object with itself) and it's not a OK button
                        if (isObjFound && hoveredObject != heldItem &&
                            hoveredObject.GetType() != typeof(ClickableButtonNext) &&
                            hoveredObject.GetType() != typeof(ClickablePauseButton) &&
                            hoveredObject.GetType() != typeof(ClickableDisableVoiceSoundsButton)) {
                            message += hoveredObject.GetDisplayName();
                        } // if
                        dialogController.SetActionMessage(message);
                    } // if
                } // else

                return;
            } else if (isObjFound) {
                // Shows the hovered object's name from the CommentsParser, with its first letter
                // upper-cased.
                var dialogController = FindObjectOfType(typeof(DialogController)) as DialogController;

                if (dialogController) {
                    CommentsParser commentsParser = FindObjectOfType(typeof(CommentsParser)) as CommentsParser;
                    if (commentsParser) {
                        dialogController.SetActionMessage(HelperFuncs.UppercaseFirst(commentsParser.GetDisplayName(hoveredObject.name)));
                    } // if
                } // if
            } else {
                var dialogController = FindObjectOfType(typeof(DialogController)) as DialogController;

                if (dialogController) {
                    dialogController.SetActionMessage(string.Empty);
                } // if
            } // else

            // SwitchCursor is called only when the mode actually changes, so an unchanged hover
            // does not restart the cursor.
            if (isObjFound && cursorMode != CursorType.WITH_OBJECT) {
                SwitchCursor(CursorType.WITH_OBJECT);
            } else if (!isObjFound && cursorMode != CursorType.WITHOUT_OBJECT) {
                SwitchCursor(CursorType.WITHOUT_OBJECT);
            } // else if
        } else if (Game.IsUsingMouse || Game.IsUsingConsole) {
            startCursorLocalScale = cursors.noObjectPrefab.transform.localScale;

            if (cursor) {
                cursor.transform.localScale = startCursorLocalScale;
            } // if

            SwitchCursor(CursorType.WITHOUT_OBJECT);
        } else {
            // Pure touch uses the touch prefab's scale and always shows the hover state.
            startCursorLocalScale = cursors.touchPrefab.transform.localScale;

            if (cursor) {
                cursor.transform.localScale = startCursorLocalScale;
            } // if

            SwitchCursor(CursorType.WITH_OBJECT);
        } // else
    } // UpdateCursorIcon

    public void Reset() {
        // Unfreezing comes first because SwitchCursor does nothing while frozen.
        IsFrozen = false;
        SwitchCursor(CursorType.HIDDEN);
    } // Reset

    public void ResetCursorTimer() {
        cursorTimer = Time.time;
    } // ResetCursorTimer

    public void Hide() {
        if (cursorMode != CursorType.HIDDEN) {
            SwitchCursor(CursorType.HIDDEN);
        } // if
    } // Hide

    public void Show() {
        // Acts only when hidden; under a dialogue window the mode stays HIDDEN, and Update's
        // dialogue branch decides the look.
        if (cursorMode == CursorType.HIDDEN) {
            ResetCursorTimer();

            if (!DialogController.IsDialogueWindowOnScreen()) {
                UpdateCursorIcon();
            } // if
        } // if
    } // Show

    public void Click(ClickableObject objectClicked, bool doubleClicked = false) {
        if (Game.DEBUG_BUILD) {
            Debug.Log("(" + GetType() + ") - Click(" + (objectClicked ? objectClicked.name : "null") + ", " + doubleClicked + ")");
        } // if

        // Clicks are ignored in video recording builds and in menus, except on touch.
        if (Game.VIDEO_RECORDING_BUILD || (Game.IsInMenuMode && !Game.IsUsingTouch)) {
            return;
        } // if

        GameObject toInstantiate = null;

        if (Game.IsUsingMouse || Game.IsUsingConsole) {
            // No pointer in inventory mode; a click on nothing or on a non-inventory object while
            // idle gives the no-object pointer, the same click while hovering gives the
            // with-object pointer, and clicking an InventoryItem spawns none.
            if (cursorMode != CursorType.SHOWING_INVENTORY_ITEM) {
                if (!objectClicked || (objectClicked.GetType() != typeof(InventoryItem) &&
                    cursorMode != CursorType.WITH_OBJECT)) {
                    toInstantiate = pointers.noObjectPrefab;
                } else if (objectClicked && objectClicked.GetType() != typeof(InventoryItem)) {
                    toInstantiate = pointers.withObjectPrefab;
                } // if

                if (toInstantiate) {
                    GameObject pointer = Instantiate(toInstantiate);
                    pointer.transform.position = Position3D;
                    ResetCursorTimer();
                    UpdateCursorIcon();
                } // if
            } // if
        } else {
            // Touch clicks always spawn a pointer and do not restart the idle timer.
            toInstantiate = doubleClicked ? pointers.touchDoublePrefab : pointers.touchPrefab;
            GameObject pointer = Instantiate(toInstantiate);
            pointer.transform.position = Position3D;
        } // else
    } // Click

    public void DestroyInvCircle() {
        if (cursorInvCircle) {
            Destroy(cursorInvCircle.gameObject);
            cursorInvCircle = null;
        } // if
    } // DestroyInvCircle

    protected GameObject GetCursorPrefab(CursorType type) {
        // Only consulted when the cursor is first created; later switches change the material, not
        // the prefab.
        if (!Game.IsUsingTouch) {
            return (type == CursorType.WITH_OBJECT) ? cursors.hoveringPrefab : cursors.noObjectPrefab;
        } else {
            return (Game.VERSION == VersionType.PC) ? cursors.noObjectPrefab : cursors.touchPrefab;
        } // else
    } // GetCursorPrefab

    public void SwitchCursor(CursorType newCursorMode) {
        if (IsFrozen || Game.VIDEO_RECORDING_BUILD) {
            return;
        } // if

        bool isNewCursor = false;

        // Lazily creates the cursor under cursorParent so that it follows Position3D.
        if (!cursor) {
            cursorObj = Instantiate(GetCursorPrefab(newCursorMode));
            cursorObj.name = "cursor";
            cursorObj.transform.parent = cursorParent;
            cursorObj.transform.localPosition = Vector3.zero;
            startCursorLocalScale = cursorObj.transform.localScale;
            cursor = cursorObj.GetComponent<ConsoleObjectHighlight>();
            HelperFuncs.Assert(this, cursor != null, "Unable to get ConsoleObjectHighlight from the cursor prefab");
            isNewCursor = true;
        } else if (cursorMode != newCursorMode) {
            // Undoes the old mode before the new one is applied; an unknown old mode logs and
            // aborts without changing cursorMode.
            switch (cursorMode) {
            case CursorType.WITHOUT_OBJECT:
                // Save initial scale
                startCursorLocalScale = cursorObj.transform.localScale;
                break;
            case CursorType.WITH_OBJECT:
                break;
            case CursorType.SHOWING_INVENTORY_ITEM:
                DestroyInvCircle();
                break;
            case CursorType.HIDDEN:
                cursor.ShowImmediately(true);
                break;
            default:
                Debug.LogError("(" + GetType() + ") - Error: Unknown value: " + cursorMode);
                return;
            } // switch
        } else if (cursorMode != CursorType.SHOWING_INVENTORY_ITEM && !IsHidden && !IsHiding) {
            return;
        } // else if

        switch (newCursorMode) {
        case CursorType.WITHOUT_OBJECT:
            cursor.SetMaterial(withoutObjMaterial);
            break;
        case CursorType.WITH_OBJECT:
            cursor.SetMaterial(hoveringObjMaterial);
            break;
        case CursorType.SHOWING_INVENTORY_ITEM:
            // Returning here leaves cursorMode unchanged, so a later call can try again.
            if (!InventoryController) {
                return;
            } // if

            Transform inventoryItem = InventoryController.GetSelectedItemGraphics();

            // With no selected item graphics, the mode still becomes SHOWING_INVENTORY_ITEM but
            // keeps the previous material.
            if (inventoryItem) {
                cursor.SetMaterial(inventoryItem.GetComponent<Renderer>().sharedMaterial);

                // Re-selecting while already in inventory mode pops the item slightly larger than
                // its end scale instead of growing it again.
                if (cursorMode == newCursorMode) {
                    cursor.ShowAndScale(true, startCursorLocalScale * CURSOR_SHOW_INV_END_SCALE +
                         CURSOR_SWITCH_INV_END_ADDON, startCursorLocalScale * CURSOR_SHOW_INV_END_SCALE);
                } else {
                    DestroyInvCircle();
                    cursor.ShowAndScale(true, startCursorLocalScale * CURSOR_SHOW_INV_START_SCALE,
                        startCursorLocalScale * CURSOR_SHOW_INV_END_SCALE);

                    // Create and scale a circle graphic around the inventory item
                    GameObject circleObj = Instantiate(cursors.withObjectPrefab);
                    circleObj.name = "inventory_circle";
                    cursorInvCircle = circleObj.transform;
                    cursorInvCircle.parent = cursorParent;
                    // The circle is placed one unit toward negative z from the cursor parent.
                    cursorInvCircle.localPosition = new Vector3(0, 0, -1);
                    cursorInvCircleHighlight = cursorInvCircle.gameObject.GetComponent<ConsoleObjectHighlight>();
                    cursorInvCircleHighlight.ShowImmediately(1);
                    cursorInvCircleHighlight.Scale(startCursorLocalScale * CURSOR_SHOW_INV_CIRCLE_START_SCALE,
                        startCursorLocalScale * CURSOR_SHOW_INV_CIRCLE_END_SCALE, false);
                } // else
            } // if

            break;
        case CursorType.HIDDEN:
            cursor.Hide();
            break;
        default:
            Debug.LogError("(" + GetType() + ") - Error: Unknown value: " + cursorMode);
            return;
        } // switch

        cursorMode = newCursorMode;

        // A newly created or hidden cursor is made visible after the mode is stored.
        if (cursorMode != CursorType.HIDDEN) {
            if (isNewCursor || cursor.IsHidden) {
                cursor.Show(true);
            } // if
        } // if
    } // SwitchCursor
} // class
