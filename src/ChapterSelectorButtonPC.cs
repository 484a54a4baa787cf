/*
 * A chapter card that forwards clicks on its main button to one onClicked delegate and writes
 * chapter data through to its start button and text meshes. A staged highlight runs in Update:
 * ShowLineAndCircle grows the line, then fades in the circle; HideLineAndCircle fades the circle
 * out first, then shrinks the line. ActivateButtons and DeactivateButtons swap which console
 * buttons are registered with the controller. While active, the start button (and continue, on the
 * current chapter) are registered; while inactive, only the card's own button is. Awake ends in
 * the deactivated state.
 */
using UnityEngine;

public class ChapterSelectorButtonPC : ClickableObject
{
    /// <summary>
    /// The card passes itself, so one handler can serve every card and still tell which one was
    /// clicked.
    /// </summary>
    public delegate void OnClicked(ChapterSelectorButtonPC button);

    [SerializeField]
    private TextMesh         levelNumberTM;
    [SerializeField]
    private TextMesh         chapterTitleTM;
    [SerializeField]
    private ClickableGenericButton button;
    [SerializeField]
    private Transform        line;
    /// <summary>
    /// Speeds are seconds for a full 0-to-1 sweep, because each frame adds deltaTime divided by the
    /// speed. With 0.5 at 60 fps, each step is about 0.033, so the sweep takes 30 frames. A zero
    /// speed gives an infinite step that Clamp01 turns into an instant jump.
    /// </summary>
    [SerializeField]
    private float            showLineSpeed;
    [SerializeField ]
	private Transform        circle;
	[SerializeField]
	private float            showCircleSpeed;
    [SerializeField]
    private float            hideLineSpeed;
	[SerializeField]
	private float            hideCircleSpeed;
	[SerializeField]
	private ClickableStartChapter startButton;
    [SerializeField]
    private ClickableGenericButton continueButton;
    [SerializeField]
    private Material         normalButtonMat;
    [SerializeField]
    private Material         currentButtonMat;
    public OnClicked onClicked;

    private ConsoleButton chapterConsoleButton;
    private ConsoleButton continueConsoleButton;
    private ConsoleButton startConsoleButton;


    /// <summary>
    /// Kept only as scratch space; Update re-reads the shader value each frame, so the material
    /// holds the real visibility.
    /// </summary>
    private float highlightCircleVisibility = 0f;
    private HighlightingState highlightState = HighlightingState.None;

    public Vector3 StartPosition
    {
        set;
        get;
    }

    /// <summary>
    /// ChapterIndex is zero-based and ChapterNumber one-based. Setting index 4 stores number 5,
    /// passes 5 to the start button and shows "5" on the label.
    /// </summary>
    public int ChapterIndex
    {
        get { return ChapterNumber - 1; }
        set
        {
            ChapterNumber = value + 1;
            startButton.chapterNumber = ChapterNumber;
            levelNumberTM.text = ChapterNumber.ToString();
        }
    }
    /// <summary>
    /// Only the ChapterIndex setter writes this, so the number, the start button and the label stay
    /// in step.
    /// </summary>
    public int ChapterNumber
    {
        private set;
        get;
    }
    public bool IsCredits { set; get; }


    public WarpController.GameTime GameTime
    {
        set { startButton.gameTime = value; }
        get { return startButton.gameTime; }
    }
    public string LevelName
    {
        set { startButton.levelName = value; }
        get { return startButton.levelName; }
    }
    public string ChapterTitle
    {
        set { chapterTitleTM.text = value; }
        get { return chapterTitleTM.text; }
    }
    public ClickableGenericButton Button
    {
        get { return button; }
    }
    public ConsoleButton ButtonConsole
    {
        get {return chapterConsoleButton;}
    }
    public ClickableGenericButton ContinueButton
    {
        get { return continueButton; }
    }
    public ConsoleButton ContinueConsoleButton
    {
        get { return continueConsoleButton; }
    }

    public ClickableStartChapter StartButton
    {
        get { return startButton; }
    }

    public ConsoleButton StartConsoleButton
    {
        get { return startConsoleButton; }
    }

    public Material ButtonMaterial
    {
        get { return button.GetComponent<Renderer>().material; }
    }
    public Material LevelNumberMaterial
    {
        get { return levelNumberTM.GetComponent<Renderer>().material; }
    }

    /// <summary>
    /// The show path runs ShowLine, then ShowCircle, then None. The hide path runs HideCircle, then
    /// HideLine, then None.
    /// </summary>
    enum HighlightingState
    {
        ShowLine,
            ShowCircle,
        HideLine,
		HideCircle,
        None
    }

    /// <summary>
    /// Caches the ConsoleButton found on each of the three buttons. The null checks in the activate
    /// and deactivate methods rely on these fields.
    /// </summary>
    protected override void Awake()
    {
        HelperFuncs.Assert(this, levelNumberTM != null, "levelNumberTM is null");
        HelperFuncs.Assert(this, chapterTitleTM != null, "chapterTitleTM is null");
        HelperFuncs.Assert(this, line != null, "line is null");
        HelperFuncs.Assert(this, circle != null, "circle is null");
        HelperFuncs.Assert(this, normalButtonMat != null, "normalButtonMat is null");
        HelperFuncs.Assert(this, currentButtonMat != null, "currentButtonMat is null");
        HelperFuncs.Assert(this, startButton != null, "startButton is null");
        startConsoleButton = startButton.GetComponent<ConsoleButton>();
        HelperFuncs.Assert(this, startConsoleButton != null, "startConsoleButton is null");
        HelperFuncs.Assert(this, continueButton != null, "continueButton is null");
        continueConsoleButton = continueButton.GetComponent<ConsoleButton>();
        HelperFuncs.Assert(this, continueConsoleButton != null, "continueConsoleButton is null");
        HelperFuncs.Assert(this, button != null, "button is null");
        chapterConsoleButton = button.GetComponent<ConsoleButton>();
        HelperFuncs.Assert(this, chapterConsoleButton != null, "consoleChapterButton is null");

        DeactivateButtons();
    }

    /// <summary>
    /// Paired with the unsubscribe in OnDisable, so re-enabling the card does not add a second
    /// handler.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        button.onClickedCallback += OnButtonClicked;
    }

    protected override void Start()
    {
    }

    protected override void Update()
    {
        // Once a sequence finishes, the state returns to None and Update does nothing until a show
        // or hide call starts it again.
        if (highlightState == HighlightingState.None)
        {
            return;
        }

        if (highlightState == HighlightingState.ShowLine)
        {
            Vector3 lineScale = line.localScale;
            lineScale.x = Mathf.Clamp01(lineScale.x + Time.deltaTime / showLineSpeed);
            line.localScale = lineScale;
            if (line.localScale.x >= 1)
            {
                highlightState = HighlightingState.ShowCircle;
            }
        }
        else if (highlightState == HighlightingState.HideLine)
        {
            Vector3 lineScale = line.localScale;
            lineScale.x = Mathf.Clamp01(lineScale.x - Time.deltaTime / hideLineSpeed);
            line.localScale = lineScale;
            if (line.localScale.x <= 0)
            {
                highlightState = HighlightingState.None;
            }
        }
		else if (highlightState == HighlightingState.ShowCircle)
		{
			// Starting from the material's current value lets a hide begun halfway through a show
			// continue from the partial visibility.
			highlightCircleVisibility = circle.GetComponent<Renderer>().material.GetFloat("_PercentageVisible");
			highlightCircleVisibility = Mathf.Clamp01(highlightCircleVisibility + Time.deltaTime / showCircleSpeed);
			circle.GetComponent<Renderer>().material.SetFloat("_PercentageVisible", highlightCircleVisibility);
			if(highlightCircleVisibility >= 1)
			{
				highlightState = HighlightingState.None;
			}
		}
		else if (highlightState == HighlightingState.HideCircle)
		{
			highlightCircleVisibility = circle.GetComponent<Renderer>().material.GetFloat("_PercentageVisible");
			highlightCircleVisibility = Mathf.Clamp01(highlightCircleVisibility - Time.deltaTime / hideCircleSpeed);
			circle.GetComponent<Renderer>().material.SetFloat("_PercentageVisible", highlightCircleVisibility);
			// The line starts shrinking only after the circle is fully hidden.
			if(highlightCircleVisibility <= 0)
			{
				highlightState = HighlightingState.HideLine;
			}
		}
        else
        {
            Debug.LogError("(" + GetType() + ") - Error: Unknown highlightState: " + highlightState);
        }
    }

    private void OnButtonClicked()
    {
        if (onClicked != null)
        {
            onClicked(this);
        }
    }

    private void OnDisable()
    {
        // Clearing onClicked means every listener must subscribe again after the card is
        // re-enabled.
        button.onClickedCallback -= OnButtonClicked;
        onClicked = null;
    }

    public void SetAsCurrentChapter()
    {
        button.GetComponent<Renderer>().material = currentButtonMat;
    }

    public void ShowLineAndCircle()
    {
        highlightState = HighlightingState.ShowLine;
    }

    public void HideLineAndCircle()
    {
        highlightState = HighlightingState.HideCircle;
    }

    /// <summary>
    /// The card's own console button is unregistered, so console navigation moves among the inner
    /// buttons while the card is open.
    /// </summary>
    public void ActivateButtons()
    {
        startButton.Activate(false);
        startButton.GetComponent<Collider>().enabled = true;
        ConsoleButton btnToHighlight = startConsoleButton;
        if (startConsoleButton)
            startConsoleButton.RegisterToController();

        // Continue appears only on the card whose index is CurrentChapter minus one. For example,
        // with CurrentChapter 3, only the card with index 2 shows it, and only if the game has
        // been played before.
        if (ChapterIndex == Game.CurrentChapter-1 && Game.HasPlayedBefore)
        {
            continueButton.Activate(false);
            continueButton.GetComponent<Collider>().enabled = true;
            if (continueConsoleButton)
            {
                continueConsoleButton.RegisterToController();
                btnToHighlight = continueConsoleButton;
            }
        }

        if ( chapterConsoleButton )
        {
            chapterConsoleButton.UnregisterToController();
        }

        // On console, the continue button is highlighted when it was activated; otherwise the
        // start button is.
        if (Game.CurrentUserInteraction == UserInteractionType.CONSOLE && ConsoleController.Instance)
        {
            ConsoleController.Instance.HighlightMenuButton(btnToHighlight);
        }
    }

    /// <summary>
    /// Reverses ActivateButtons: the inner buttons leave the controller and lose their colliders,
    /// and the card button is registered so the card itself can be selected again.
    /// </summary>
    public void DeactivateButtons()
    {
        if ( startConsoleButton )
        {
            startConsoleButton.UnregisterToController();
        }
        if ( continueConsoleButton )
        {
            continueConsoleButton.UnregisterToController();
        }

        if ( chapterConsoleButton )
        {
            chapterConsoleButton.RegisterToController();
        }

        startButton.Deactivate(false);
        startButton.GetComponent<Collider>().enabled = false;
        continueButton.Deactivate(false);
        continueButton.GetComponent<Collider>().enabled = false;
    }
}
