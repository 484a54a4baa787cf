/*
 * Builds a vertical list of chapter buttons plus a credits button, fills them from a per-language
 * chapter text file, and shows the open chapter's image, title, description, sound and hero tint.
 * Start parses the file, creates the buttons and opens the current chapter; after that, Update
 * tracks which button sits under the mouse or the console selection. Clicking a button slides the
 * buttons below it by a fixed offset, fades the old details out and the new ones in through timed
 * coroutines, and plays the chapter's sound or hands it to the credits. Loading disables the
 * selector, lets the hero walk to a set x position if present, then asks the level manager for the
 * game root scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;

public class ChapterSelectorPC : MonoBehaviour
{
    /// <summary>
    /// Per-chapter entry where index i is chapter i + 1. The non-serialized fields are filled from
    /// the text file at run time; sound, volume, prefab and hero color come from the inspector. The
    /// credits button is stored at index Game.MaxNumberOfChapters, so the array needs at least
    /// MaxNumberOfChapters + 1 entries.
    /// </summary>
    [Serializable]
    private class ChapterData
    {
        [NonSerialized] public string title = string.Empty;
        [NonSerialized] public string description = string.Empty;
        [NonSerialized] public Texture2D image = null;
        [NonSerialized] public string levelName = string.Empty;
        [NonSerialized] public WarpController.GameTime gameTime = WarpController.GameTime.PAST;
        /// <summary>
        /// Clickable objects of the instantiated prefabParent; stays null when no prefab is set,
        /// and the show and hide loops check for that.
        /// </summary>
        [NonSerialized] public ClickableObject[] sceneObjects;

        public AudioClip sound = null;
        public float soundVolume = 1.0f;
        public GameObject prefabParent = null;
        public Color heroColor = Color.white;
    }


    [SerializeField] private bool showChapterDetailsOnHover = false;
    [SerializeField] private ClickableObject imageClickObj = null;
    [SerializeField] private TextMesh titleTM = null;
    [SerializeField] private TextMesh descriptionTM = null;
    [SerializeField] private Transform chapterOverview = null;
    [SerializeField] private Transform chapterButtonPrefab = null;
    /// <summary>
    /// Passed to HelperFuncs.LineSplit when the description is read.
    /// </summary>
    [SerializeField] private int maxDescriptionLength;
    /// <summary>
    /// Applied to locked buttons both as the material's _Opacity and as the alpha of the level
    /// number color.
    /// </summary>
    [SerializeField] private float lockedButtonOpactity;
    /// <summary>
    /// Vertical gap between buttons, subtracted once per button index from the overview position.
    /// </summary>
    [SerializeField] private float chaptersYDecrease;
    [SerializeField] private float chaptersOpenTime;
    /// <summary>
    /// Y offset added to the start position of every button below the open chapter, to make room
    /// for its details.
    /// </summary>
    [SerializeField] private float chaptersOpenPosChange;
    [SerializeField] private CreditsPC credits = null;
    [SerializeField] private HeroController hero = null;
    [SerializeField] private float heroXWalkToPosition;
    [SerializeField] private HeroTinter heroTinter = null;
    /// <summary>
    /// Marker on heroTinter that receives the blended tint color each frame of a fade.
    /// </summary>
    [SerializeField] private string tintMarkerName;
    [SerializeField] private ChapterData[] chaptersData = null;

    /// <summary>
    /// Set at the end of Start so Update only tracks highlighting once a chapter is open.
    /// </summary>
    private bool isReadyToUpdate = false;
    private bool isChapterOpenInOverview = false;
    /// <summary>
    /// Index that was open before the latest switch; its scene objects are hidden in
    /// ShowHighlightedChapter.
    /// </summary>
    private int lastOpenedChapter;
    /// <summary>
    /// Stays -1 until the first open, so no button matches the "already selected" check in
    /// OnChapterButtonClicked.
    /// </summary>
    private int currentChapterIndex = -1;

    public bool IsEnabled { get; set; }

    private RaycastHit[] hits = null;
    /// <summary>
    /// tintColor keeps the last applied color, so each new fade starts from wherever the previous
    /// one stopped.
    /// </summary>
    private Color tintColor = Color.white;
    private Color tintStart = Color.white;
    private Color tintTarget = Color.white;
    private Vector3 mouseClickWorldPos = Vector3.zero;
    private AudioController audioController = null;
    private ClickableObject titleClickObj = null;
    private ClickableObject descriptionClickObj = null;
    private MenuLevelManager menuLevelManager = null;
    private ChapterSelectorButtonPC highlightedButton = null;
    private ChapterSelectorButtonPC lastHighlightedButton = null;
    /// <summary>
    /// Indexed by ChapterIndex: chapters take 0 to MaxNumberOfChapters - 1 and credits takes
    /// MaxNumberOfChapters.
    /// </summary>
    private ChapterSelectorButtonPC[] buttons = null;


    private void Awake()
    {
        HelperFuncs.Assert(this, imageClickObj != null, "image is null");
        HelperFuncs.Assert(this, chapterOverview != null, "chapterOverview is null");
        HelperFuncs.Assert(this, chapterButtonPrefab != null, "chapterButtonPrefab is null");
        HelperFuncs.Assert(this, credits != null, "credits is null");
        HelperFuncs.Assert(this, heroTinter != null, "heroTinter is null");
        HelperFuncs.Assert(this, Camera.main != null, "Missing Camera in scene");

        if (Camera.main != null) {
            menuLevelManager = Camera.main.GetComponent<MenuLevelManager>();
            HelperFuncs.Assert(this, menuLevelManager != null, "menuLevelManager is null");
        }

        audioController = GetComponent<AudioController>();
        HelperFuncs.Assert(this, audioController != null, "audioController is null");
        audioController.ShouldFade = false;

        HelperFuncs.Assert(this, titleTM != null, "title is null");
        titleClickObj = titleTM.GetComponent<ClickableObject>();
        HelperFuncs.Assert(this, titleClickObj != null, "titleClickObj is null");

        HelperFuncs.Assert(this, descriptionTM != null, "description is null");
        descriptionClickObj = descriptionTM.GetComponent<ClickableObject>();
        HelperFuncs.Assert(this, descriptionClickObj != null, "descriptionClickObj is null");

        // Sized here so OnEnable, which runs before Start, finds an array of null entries and
        // skips them until InitChapterOverview fills it.
        buttons = new ChapterSelectorButtonPC[chaptersData.Length];
    }

    private IEnumerator Start()
    {
        // OnLoadChapter sets this back to false to block clicks and highlighting while a level
        // loads.
        IsEnabled = true;

        if (hero && hero.gameObject.activeInHierarchy) {
            hero.IsChapterHero = true;
            hero.Stop();
        }

        // Must run before InitChapterOverview, which copies level names, game times and titles out
        // of chaptersData.
        ParseChapterTextFile();

        InitChapterOverview();

        // Game.CurrentChapter is 1-based, so chapter 3 selects buttons[2].
        highlightedButton = buttons[Game.CurrentChapter - 1];
        highlightedButton.SetAsCurrentChapter();
        highlightedButton.ShowLineAndCircle();

        // The current chapter is opened only at the end of the first frame, and hover tracking
        // starts after that.
        yield return new WaitForEndOfFrame();

        OnChapterButtonClicked(highlightedButton);
        isReadyToUpdate = true;
    }

    private void Update()
    {
        if (isReadyToUpdate && IsEnabled) {
            HandleChapterHighlighting();
        }
    }

    /// <summary>
    /// Subscribes again to the unlocked buttons and credits once they exist, since a disabled
    /// button drops its listeners.
    /// </summary>
    private void OnEnable()
    {
        foreach (ChapterSelectorButtonPC button in buttons) {
            // && binds before ||, so credits is never skipped, while chapters numbered above
            // Game.UnlockedChapters stay without listeners. Credits has no Continue callback
            // because it loads no level.
            if (button == null || !button.IsCredits && button.ChapterNumber > Game.UnlockedChapters) continue;
            button.onClicked += OnChapterButtonClicked;
            if (!button.IsCredits) button.ContinueButton.onClickedCallback += OnLoadChapter;
        }
    }

    private void OnDisable()
    {
        foreach (ChapterSelectorButtonPC button in buttons) {
            if (button == null) continue;
            button.onClicked -= OnChapterButtonClicked;
            // Also runs for the credits button; removing a delegate that was never added leaves
            // the event unchanged.
            button.ContinueButton.onClickedCallback -= OnLoadChapter;
        }
    }

    private void InitChapterOverview()
    {
        bool hasPlayedBefore = Game.HasPlayedBefore;

        for (int i = 0; i < Game.MaxNumberOfChapters; i++) {
            Transform tempButton = Instantiate(chapterButtonPrefab);
            tempButton.name = "Chapter_" + (i + 1);
            Vector3 newPos = chapterOverview.position;
            // With chaptersYDecrease 0.6, the button at i = 3 sits 1.8 below the overview origin.
            newPos.y -= i * chaptersYDecrease;
            tempButton.position = newPos;
            tempButton.parent = chapterOverview;

            ChapterSelectorButtonPC chapterButton = tempButton.GetComponent<ChapterSelectorButtonPC>();
            HelperFuncs.Assert(this, chapterButton != null, "ChapterSelectorButtonPC not found on button!");
            chapterButton.StartPosition = newPos;
            chapterButton.ChapterIndex = i;
            chapterButton.LevelName = chaptersData[chapterButton.ChapterIndex].levelName;
            chapterButton.GameTime = chaptersData[chapterButton.ChapterIndex].gameTime;

            // Setting console buttons up
            if (i == 0) {
                // Only the first chapter button is marked as the first horizontal console
                // selection.
                chapterButton.ButtonConsole.ShouldBeSelectedFirstHorizontal = true;
            }

            chapterButton.ButtonConsole.ShouldOverrideYPosValue = true;
            chapterButton.ContinueConsoleButton.ShouldOverrideYPosValue = true;
            chapterButton.StartConsoleButton.ShouldOverrideYPosValue = true;

            // Console ordering value per row: i = 0 gives 50 and i = 5 gives 30. Continue and
            // Start share their row's value, and credits gets -50 so it comes after every chapter.
            chapterButton.ButtonConsole.OverrideYPosValue = 50 - (4 * i);
            chapterButton.ContinueConsoleButton.OverrideYPosValue = chapterButton.ButtonConsole.OverrideYPosValue;
            chapterButton.StartConsoleButton.OverrideYPosValue = chapterButton.ButtonConsole.OverrideYPosValue;

            // A locked chapter loses its ClickableGenericButton, is dimmed, and gets no title and
            // no listeners.
            if (chapterButton.ChapterNumber > Game.UnlockedChapters) {
                Material mat = chapterButton.ButtonMaterial;
                Destroy(chapterButton.Button.GetComponent<ClickableGenericButton>());
                mat.SetFloat("_Opacity", lockedButtonOpactity);

                Material tempMat = chapterButton.LevelNumberMaterial;
                Color tempColor = tempMat.color;
                tempColor.a = lockedButtonOpactity;
                tempMat.color = tempColor;
            }
            else {
                // The prefix passed is the chapter number plus ". ", for example "2. " for chapter
                // two.
                chapterButton.ChapterTitle = HelperFuncs.TrimStart(chaptersData[chapterButton.ChapterIndex].title, chapterButton.ChapterNumber + ". ");
                chapterButton.onClicked += OnChapterButtonClicked;
                chapterButton.ContinueButton.onClickedCallback += OnLoadChapter;
                chapterButton.IsCredits = false;

                // For a returning player's current chapter, the Start console button is renamed
                // "button_restart" and rescaled.
                if (hasPlayedBefore && chapterButton.ChapterNumber == Game.CurrentChapter) {
                    ButtonAutoScale buttonStartScale = chapterButton.StartConsoleButton.GetComponent<ButtonAutoScale>();

                    if (buttonStartScale) {
                        buttonStartScale.name = "button_restart";
                        buttonStartScale.ReScaleOnStart();
                    }
                }
            }

            ConsoleButton chapterConsoleButton = chapterButton.Button.GetComponent<ConsoleButton>();
            HelperFuncs.Assert(this, chapterConsoleButton != null, "chapterConsoleButton not found on button!");
            // The console highlight is switched off because the selector shows its own line and
            // circle on the highlighted button.
            chapterConsoleButton.ShouldDisplayHighlight = false;

            buttons[chapterButton.ChapterIndex] = chapterButton;
        }

        // Adding Credits...
        Transform tempCreditsButton = Instantiate(chapterButtonPrefab);
        Vector3 creditsPos = chapterOverview.position;
        // Credits continues the same spacing, one step below the last chapter.
        creditsPos.y -= Game.MaxNumberOfChapters * chaptersYDecrease;
        tempCreditsButton.position = creditsPos;
        tempCreditsButton.parent = chapterOverview;

        ChapterSelectorButtonPC creditsButton = tempCreditsButton.GetComponent<ChapterSelectorButtonPC>();
        HelperFuncs.Assert(this, creditsButton != null, "ChapterSelectorButtonPC not found on button!");
        creditsButton.StartPosition = creditsPos;
        // Credits gets a title but no ContinueButton listener, so selecting it never loads a
        // level.
        creditsButton.ChapterIndex = Game.MaxNumberOfChapters;
        creditsButton.ChapterTitle = CommentsParser.GetStaticText("button_credits");
        creditsButton.onClicked += OnChapterButtonClicked;
        creditsButton.IsCredits = true;

        creditsButton.ButtonConsole.ShouldOverrideYPosValue = true;
        creditsButton.ButtonConsole.OverrideYPosValue = -50;

        ConsoleButton creditsConsoleButton = creditsButton.Button.GetComponent<ConsoleButton>();
        HelperFuncs.Assert(this, creditsConsoleButton != null, "creditsConsoleButton not found on button!");
        creditsConsoleButton.ShouldDisplayHighlight = false;

        buttons[creditsButton.ChapterIndex] = creditsButton;
    }

    private void ParseChapterTextFile()
    {
        // A language code of "en" would look for the resource "chapters_en".
        string fileName = "chapters_" + Game.GetSelectedLanguageInfo().code;
        TextAsset txtAsset = Resources.Load(fileName) as TextAsset;

        if (txtAsset == null) {
            Debug.LogError("Error: Unable to locate the \"" + fileName + "\" file. (" + GetType() + ")");
            // On a missing file the selector deactivates itself and chaptersData keeps its
            // defaults.
            gameObject.SetActive(false);
            return;
        }

        // One container for every chapter prefab, created as a sibling of this object.
        GameObject sceneObjs = new GameObject();
        sceneObjs.transform.parent = transform.parent;
        sceneObjs.name = "scene_objects";

        // Line i holds chapter i + 1, and the file is read for the first MaxNumberOfChapters
        // lines. Trim removes a trailing '\r' left by CRLF line endings.
        string[] allLines = txtAsset.text.Split('\n');

        for (int i = 0; i < Game.MaxNumberOfChapters; i++) {
            string[] tokens = allLines[i].Trim().Split(';');
            // Expected layout is title;image;level;time;description. A line with fewer than five
            // tokens leaves that entry at its defaults, and extra tokens are ignored.
            if (tokens.Length < 5) continue;

            chaptersData[i].title = tokens[0];
            // Image path is Game.PC_PREFIX followed by the token; if nothing loads, image is null.
            chaptersData[i].image = Resources.Load(Game.PC_PREFIX + tokens[1]) as Texture2D;
            chaptersData[i].levelName = tokens[2];
            // Any value other than "past" becomes FUTURE.
            chaptersData[i].gameTime = tokens[3] == "past" ? WarpController.GameTime.PAST : WarpController.GameTime.FUTURE;

            if (chaptersData[i].prefabParent != null) {
                GameObject sceneObject = Instantiate(chaptersData[i].prefabParent);
                sceneObject.transform.parent = sceneObjs.transform;
                // Prefab is placed at the preview image's position so it appears over the chapter
                // image.
                sceneObject.transform.position = imageClickObj.transform.position;

                // hiding
                ClickableObject[] clickObjs = sceneObject.GetComponentsInChildren<ClickableObject>();

                foreach (ClickableObject obj in clickObjs) {
                    // Scene objects start hidden and are activated only when their chapter's
                    // details are shown.
                    obj.Deactivate();
                }

                chaptersData[i].sceneObjects = clickObjs;
            }

            chaptersData[i].description = HelperFuncs.LineSplit(tokens[4], maxDescriptionLength);
        }
    }

    private void HandleChapterHighlighting()
    {
        if (Camera.main == null) return;

        // In console mode the probe starts from the selected menu button; with no selection the
        // frame is skipped.
        if (ConsoleController.Instance && ConsoleController.Instance.IsInConsoleMode) {
            if (!ConsoleController.Instance.SelectedMenuButton) {
                return;
            }

            mouseClickWorldPos = ConsoleController.Instance.SelectedMenuButton.transform.position;
            mouseClickWorldPos.z = 100.0f;
        }
        else {
            mouseClickWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            mouseClickWorldPos.z = 100.0f;
        }

        // The probe point is moved to z = 100 and cast toward -z for 100 units, so it covers z 100
        // down to 0 at that x and y.
        hits = Physics.RaycastAll(mouseClickWorldPos, Vector3.back, 100.0f);

        ChapterSelectorButtonPC highlightButton = null;

        foreach (RaycastHit hit in hits) {
            // Chapter buttons are looked up on the parent of the collider that was hit.
            if (hit.transform == null || hit.transform.parent == null) continue;

            highlightButton = hit.transform.parent.GetComponent<ChapterSelectorButtonPC>();

            if (highlightButton != null && highlightButton != highlightedButton) {
                // && binds before ||. With the mouse, the hit must be the button's own Button
                // transform. In console interaction with an enabled controller, any child of the
                // button counts. Hits on the already highlighted button are ignored.
                if (highlightButton.Button != null && highlightButton.Button.transform == hit.transform || (Game.CurrentUserInteraction == UserInteractionType.CONSOLE && ConsoleController.Instance && ConsoleController.Instance.IsEnabled)) {
                    lastHighlightedButton = highlightedButton;
                    highlightedButton = highlightButton;

                    lastHighlightedButton.HideLineAndCircle();
                    highlightedButton.ShowLineAndCircle();

                    // Without this flag, details change only on click, through
                    // OnChapterButtonClicked.
                    if (showChapterDetailsOnHover) {
                        ShowHighlightedChapter();
                    }
                }
            }
        }
    }

    /// <summary>
    /// time runs from 0 to 1 over the fade; it blends from the color at the start of the fade
    /// toward tintTarget.
    /// </summary>
    private void ChangeHeroTint(float time)
    {
        tintColor = Color.Lerp(tintStart, tintTarget, time);
        heroTinter.SetMarkerColor(tintMarkerName, tintColor, false);
    }

    private void ShowHighlightedChapter()
    {
        HelperFuncs.Assert(this, highlightedButton != null, "highlightedButton is null");
        // Captured so the delayed check can tell whether another chapter was opened during the
        // fade.
        ChapterSelectorButtonPC buttonToHighlight = highlightedButton;

        // Hides the previously open chapter's scene objects before the fade. The bound allows
        // indices up to the credits entry.
        if (isChapterOpenInOverview && lastOpenedChapter <= Game.MaxNumberOfChapters && chaptersData[lastOpenedChapter].sceneObjects != null) {
            // hiding
            foreach (ClickableObject clickObj in chaptersData[lastOpenedChapter].sceneObjects) {
                clickObj.Deactivate();
            }
        }

        // The fade value is read as milliseconds, so 500 gives a 0.5 second fade. The same time is
        // used for fading out and fading in.
        float waitTime = (int)imageClickObj.fade / 1000f;

        // Fades the tint toward black from its current color and hides the image, title and
        // description right away.
        Action fadeOut = delegate() {
            tintStart = tintColor; 
            tintTarget = Color.black;
            imageClickObj.Deactivate();
            titleClickObj.Deactivate();
            descriptionClickObj.Deactivate();
        };

        // Reads currentChapterIndex when it runs rather than when it is created, so it always
        // shows the latest open chapter.
        Action activateDetails = delegate() {
            tintStart = tintColor; 
            tintTarget = chaptersData[currentChapterIndex].heroColor;

            // Update chapter preview image
            imageClickObj.GetComponent<Renderer>().material.mainTexture = chaptersData[currentChapterIndex].image;

            // Update title and description
            titleTM.text = chaptersData[currentChapterIndex].title;
            descriptionTM.text = chaptersData[currentChapterIndex].description;

            imageClickObj.Activate();
            titleClickObj.Activate();
            descriptionClickObj.Activate();

            // show
            if (chaptersData[currentChapterIndex].sceneObjects != null) {
                foreach (ClickableObject clickObj in chaptersData[currentChapterIndex].sceneObjects) {
                    clickObj.Activate();
                }
            }
        };

        // False when another chapter was opened while the fade-out ran, which stops stale details
        // from appearing.
        Func<bool> checkIfShouldActivate = delegate() {
            return currentChapterIndex == buttonToHighlight.ChapterIndex;
        };

        // Runs after the fade-out and starts a second routine that swaps in the content and fades
        // the tint toward heroColor. The condition passed there has no callbacks, so it changes
        // nothing.
        Action showChapter = delegate() {
            // Only show if the button is not credits (show with prefab we already have)
            if (!buttons[currentChapterIndex].IsCredits && checkIfShouldActivate()) {
                StartCoroutine(WaitAndExecuteRoutine(waitTime, activateDetails, checkIfShouldActivate, ChangeHeroTint));
            }
        };

        // For credits, the credits start at once and only the fade-out to black runs.
        if (buttons[currentChapterIndex].IsCredits) {
            credits.Reset();
            credits.PlayAndActivate();

            StartCoroutine(WaitAndExecuteRoutine(waitTime, fadeOut, null, ChangeHeroTint));
        }
        else {
            StartCoroutine(WaitAndExecuteRoutine(waitTime, fadeOut, null, ChangeHeroTint, null, null, showChapter));
        }
    }

    /// <summary>
    /// Call order: preCallback once, waitCallback every frame with the elapsed fraction, then the
    /// condition branch, then postCallback whether or not the condition held. With waitTime 0.5 and
    /// 0.2 seconds elapsed the fraction is 0.4. The fraction stays below 1, and a waitTime of 0 or
    /// less skips the loop.
    /// </summary>
    private IEnumerator WaitAndExecuteRoutine(float waitTime, Action preCallback = null, Func<bool> condition = null, Action<float> waitCallback = null, Action conditionMetCallback = null, Action conditionFailedCallback = null, Action postCallback = null)
    {
        if (preCallback != null) {
            preCallback();
        }

        float startTime = Time.time;

        while (Time.time - startTime < waitTime) {
            if (waitCallback != null) {
                waitCallback((Time.time - startTime) / waitTime);
            }

            yield return new WaitForEndOfFrame();
        }

        if (condition != null) {
            if (condition()) {
                if (conditionMetCallback != null) {
                    conditionMetCallback();
                }
            }
            else if (conditionFailedCallback != null) {
                conditionFailedCallback();
            }
        }

        if (postCallback != null) {
            postCallback();
        }
    }

    private void OnChapterButtonClicked(ChapterSelectorButtonPC chapterButton)
    {
        if (!IsEnabled) {
            return;
        }

        // Re-clicking the open chapter does nothing.
        if (chapterButton.ChapterIndex == currentChapterIndex) {
            // If it's already selected, don't do anything when clicked
            return;
        }

        // Stops the previous chapter's sound before the new one is set.
        GetComponent<AudioSource>().Stop();

        Hashtable args = new Hashtable();
        args.Add("time", chaptersOpenTime);
        args.Add("position", Vector3.zero);

        if (isChapterOpenInOverview) {
            lastOpenedChapter = currentChapterIndex;
            
            buttons[currentChapterIndex].DeactivateButtons();

            if (buttons[currentChapterIndex].IsCredits) {
                credits.StopAndDeactivate();
            }

            // Example: open index 2, click index 5. Buttons 3, 4 and 5 return to StartPosition
            // above the new open chapter, while 6 and later stay shifted. Going from 5 to 2 shifts
            // 3, 4 and 5 by chaptersOpenPosChange instead.
            if (currentChapterIndex < chapterButton.ChapterIndex) {
                for (int i = currentChapterIndex + 1; i < chapterButton.ChapterIndex + 1; i++) {
                    args["position"] = buttons[i].StartPosition;
                    iTween.MoveTo(buttons[i].gameObject, args);
                }
            }
            else {
                for (int i = chapterButton.ChapterIndex + 1; i < currentChapterIndex + 1; i++) {
                    args["position"] = buttons[i].StartPosition + new Vector3(0, chaptersOpenPosChange, 0);
                    iTween.MoveTo(buttons[i].gameObject, args);
                }
            }
        }
        else {
            // First open: every button after the clicked one is shifted, credits included.
            lastOpenedChapter = chapterButton.ChapterIndex;

            for (int i = chapterButton.ChapterIndex + 1; i < buttons.Length; i++) {
                args["position"] = buttons[i].StartPosition + new Vector3(0, chaptersOpenPosChange, 0);
                iTween.MoveTo(buttons[i].gameObject, args);
            }
        }

        currentChapterIndex = chapterButton.ChapterIndex;
        isChapterOpenInOverview = true;

        AudioClip chapterAudio = chaptersData[chapterButton.ChapterIndex].sound;
        float chapterAudioVolume = chaptersData[chapterButton.ChapterIndex].soundVolume;

        // A chapter plays its sound through the AudioController and shows its Continue and Start
        // buttons. Credits receives the sound so the credits play it.
        if (!chapterButton.IsCredits) {
            GetComponent<AudioSource>().volume = chapterAudioVolume;
            GetComponent<AudioSource>().clip = chapterAudio;
            audioController.Play();
            chapterButton.ActivateButtons();
        }
        else {
            credits.SetAudio(chapterAudio, chapterAudioVolume);
        }

        if (!showChapterDetailsOnHover) {
            ShowHighlightedChapter();
        }
    }

    private void OnLoadChapter()
    {
        IsEnabled = false;

        // Freezes console navigation so no other menu button is chosen during the walk and load.
        if (ConsoleController.Instance) {
            ConsoleController.Instance.IsMenuFrozen = true;
        }

        if (hero && hero.gameObject.activeInHierarchy) {
            // The load waits for the hero to reach heroXWalkToPosition; without an active hero it
            // happens at once.
            hero.SetChapterSelectDestination(heroXWalkToPosition, OnHeroDoneWalking);
        }
        else {
            OnHeroDoneWalking();
        }
    }
    
    private void OnHeroDoneWalking()
    {
        if (menuLevelManager) {
            menuLevelManager.LoadNewLevel(Game.GAME_ROOT_SCENE_NAME, false);
        }
    }

    public void LoadCurrentChapter()
    {
        OnLoadChapter();
    }
    
    public void OnResetAndLoadChapter()
    {
        // Persistent data is reset first, then filled for the open chapter. For example, index 3
        // stores chapter 4 with that chapter's level name and game time as an int.
        PersistentData.ResetGame();
        PersistentData.SetInt(PersistentData.CURRENT_CHAPTER, currentChapterIndex + 1);
        PersistentData.SetString(PersistentData.CURRENT_LEVEL, chaptersData[currentChapterIndex].levelName);
        PersistentData.SetInt(PersistentData.GAME_TIME, (int)chaptersData[currentChapterIndex].gameTime);
        OnLoadChapter();
    }

    /// <summary>
    /// A returning player's current chapter's controller focus goes to Continue; any other chapter
    /// goes to Start.
    /// </summary>
    public ConsoleButton GetButtonToHighlight()
    {
        if (buttons[currentChapterIndex].ChapterNumber == Game.CurrentChapter && Game.HasPlayedBefore) {
            return buttons[currentChapterIndex].ContinueConsoleButton;
        }

        return buttons[currentChapterIndex].StartConsoleButton;
    }
}
