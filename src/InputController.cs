/*
 * Turns the left mouse button into single clicks, double clicks and continuous look updates
 * through a small state machine run each Update, and broadcasts them to registered delegates. A
 * press that moves more than 40 pixels or is held for over a second becomes a look. A release
 * waits 0.12 seconds for a second press before reporting a single click at the original press
 * position. Escape runs DoBack, which saves game state, records a menu scene and loads the start
 * level.
 */
using UnityEngine;

public sealed class InputController : MonoBehaviour {

    public delegate void Click(Vector2 position, bool doubleTapped);
    public delegate void Look(Vector2 position);
    public delegate void Scroll(Vector2 delta);

    private enum State { None, FingerDown, WaitForDoubleTap, DoubleTapped, Looking }

    private State state;
    private static float DOUBLE_TAP_LIMIT = 0.120f;
    private static float LOOK_THRESHOLD_PIXELS = 40;
    private static float LOOK_THRESHOLD_TIME = 1.0f;
    private float timer;
    private Vector2 startPos;
    private Vector2 curPos;
    private Click clickCallbacks;
    private Look lookCallbacks;
    private Scroll scrollCallbacks;

    public void AddClickListener(Click callback) {
        clickCallbacks += callback;
    }
    public void AddLookListener(Look callback) {
        lookCallbacks += callback;
    }
    public void AddScrollListener(Scroll callback) {
        scrollCallbacks += callback;
    }
    public void RemoveClickListener(Click callback) {
        clickCallbacks -= callback;
    }
    public void RemoveLookListener(Look callback) {
        lookCallbacks -= callback;
    }
    public void RemoveScrollListener(Scroll callback) {
        scrollCallbacks -= callback;
    }
    /// <summary>
    /// Raises the click listeners directly, bypassing the state machine.
    /// </summary>
    public void ConsoleCallClickCallbacks(Vector2 pos, bool doubleTapped) {
        clickCallbacks(pos, doubleTapped);
    }

    public void OnDestroy() {
        clickCallbacks = null;
        lookCallbacks = null;
        scrollCallbacks = null;
    }

    public void Update() {
        HandlePCAndTouchInput();
    }

    private void HandlePCAndTouchInput()
    {
        // The timer runs every frame and is reset on press and on release, so it measures hold
        // time in FingerDown and the wait in WaitForDoubleTap.
        this.timer += Time.deltaTime;
        this.curPos = Input.mousePosition;

        bool anInputOccurred = false;

        // Mouse down
        if (Input.GetMouseButton(0) && this.state == State.None)
        {
            this.timer = 0;
            this.state = State.FingerDown;
            this.startPos = curPos;
            anInputOccurred = true;
        }
        // Check mouse scroll
        else if (Input.GetMouseButton(0) && this.state == State.FingerDown && ((curPos - startPos).magnitude > LOOK_THRESHOLD_PIXELS || (this.timer > LOOK_THRESHOLD_TIME)))
        {
            // Example: a press held still for over a second, or dragged 41 pixels, becomes a look
            // and never reports a click.
            this.state = State.Looking;
        }
        // Mouse up
        else if (!Input.GetMouseButton(0) && this.state == State.Looking)
        {
            // Releasing after a look returns to idle without any click.
            this.state = State.None;
        }
        else if (!Input.GetMouseButton(0) && this.state == State.FingerDown)
        {
            this.timer = 0;
            // Release opens the double-tap window; the click is reported later, not here.
            this.state = State.WaitForDoubleTap;
        }
        else if (!Input.GetMouseButton(0) && this.state == State.DoubleTapped)
        {
            this.state = State.None;
        }
        else if (Input.GetMouseButton(0) && this.state == State.WaitForDoubleTap)
        {
            // A second press inside the window reports a double click at the current position; the
            // release back to None is handled by the branch above.
            this.state = State.DoubleTapped;
            this.clickCallbacks(curPos, true);
        }
        else if (this.state == State.Looking)
        {
            // Reached only while the button is still held, because the release case for Looking
            // comes earlier in the chain.
            this.lookCallbacks(curPos);
        }
        else if (this.state == State.WaitForDoubleTap && this.timer > DOUBLE_TAP_LIMIT)
        {
            // The 0.12 second window passed with no second press, so a single click is reported
            // where the first press started.
            this.state = State.None;
            this.clickCallbacks(this.startPos, false);
        }

        if (Input.GetKeyDown(KeyCode.Escape)) {
            DoBack();
            anInputOccurred = true;
        }

        // Only a fresh press or Escape updates the interaction type; zero touches counts as mouse.
        if (anInputOccurred)
            Game.CurrentUserInteraction = (Input.touchCount == 0) ? UserInteractionType.MOUSE : UserInteractionType.TOUCH;
    }

    public void DoBack(string menuScene = null) {
        if (Camera.main == null) {
            Debug.LogError("Error: Missing Camera. (" + this.GetType() + ")");
            return;
        }

        // Hero, camera and timer state are saved before leaving the level.
        HeroController heroController = GameObject.Find("hero").GetComponent<HeroController>();
        heroController.Quit();
        heroController.Save();
        Camera.main.GetComponent<CameraController>().SaveHero();
        Camera.main.GetComponent<MusicController>().StopMusic(string.Empty);

        TriggerTimer[] allTimers = GameObject.Find("level").GetComponentsInChildren<TriggerTimer>();
        foreach (TriggerTimer t in allTimers)
            t.SaveAndStop();

        int currentChapter = PersistentData.GetInt(PersistentData.CURRENT_CHAPTER);
        string chaptersScene = string.Empty;
        // An explicit menuScene wins; otherwise the chapter selection type picks a fixed scene or
        // the scene of the current chapter's episode.
        if (menuScene != null)
            chaptersScene = menuScene;
        else if (Game.CHAPTER_SELECTION_TYPE == ChapterSelectionType.MERGED)
            chaptersScene = Game.MERGED_CHAPTERS_SCENE;
        else if (Game.CHAPTER_SELECTION_TYPE == ChapterSelectionType.PC)
            chaptersScene = Game.PC_CHAPTERS_SCENE;
        else
            chaptersScene = Game.episodes[Game.GetEpisode(currentChapter)].chaptersScene;
        PersistentData.SetString("MenuScene", chaptersScene);

        Camera.main.GetComponent<LevelManager>().LoadNewLevel("game_start", false);
    }
}
