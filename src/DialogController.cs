/*
 * Shows in-game text in three forms: timed comments that slide in near the right screen edge,
 * dialogue and monologue windows that advance only when Next is called (including as the
 * voice-finished callback), and a short action caption. SetDialogMessage resets the old chain,
 * splits the text into pages, picks the mode and calls Next. Next parses each page, runs the
 * commands embedded in it, starts the matching voice file, lays the text out through SetText and
 * saves progress through SaveState. Update counts down comment timers and, once the comment
 * container has slid back, shows the next page or resets. The static helpers work only after
 * CheckSavedMessage has stored the scene instance, which also restores an interrupted message from
 * PersistentData.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class DialogController : MonoBehaviour
{
    #region INSPECTOR EXPOSED VARIABLES
    public AudioClip textSound;
    /// <summary>
    /// NONE means nothing is shown. SIMPLE is a one-page comment and MULTIPAGE a comment with
    /// several '@' pages; both are timed. DIALOG and MONOLOG are window modes that Update does not
    /// time. The integer value is written to PersistentData, so reordering the members changes what
    /// a restored save means.
    /// </summary>
    private enum MessageType { NONE, SIMPLE, MULTIPAGE, DIALOG, MONOLOG };

    /// <summary>
    /// Signature of the callback that DialogReset invokes once and then clears.
    /// </summary>
    public delegate void DialogDone();

    /// <summary>
    /// Set only for the portrait layout in Start; otherwise it stays 0, so a comment's slide
    /// distance is just its line count times LINE_HEIGHT.
    /// </summary>
    private static float SPACING_ABOVE_COMMENT;
    /// <summary>
    /// Portrait uses the fixed value from Start; other layouts copy the action box's own local z at
    /// startup. Update reapplies it every frame.
    /// </summary>
    private static float ACTION_Z_POSITION;

    #endregion
    #region GLOBALS

	// Constants related to messages
    private float fontSizeScale = 1f; // Valid 1 & 1.4;
	/// <summary>
	/// Converts a wrap width in local units into the width passed to HelperFuncs.LineSplit. These
	/// statics are shared by every instance and Start overwrites them, so portrait values stay in
	/// effect afterwards.
	/// </summary>
	private static float CHAR_TO_SCREEN_TRANSLATION = 580f;
    /// <summary>
    /// Base seconds for any page. Next adds the language's charTime per character, e.g. 1.0 + 0.05
    /// × 40 = 3.0 s for a 40-character page with a charTime of 0.05.
    /// </summary>
    private static float INIT_MSG_TIME = 1.0f;
    /// <summary>
    /// Seconds the action caption stays up before Update clears its text.
    /// </summary>
    private static float ACTION_TIME = 2.0f;
    /// <summary>
    /// Wrap widths for the two window modes, before SetText divides them by the language font
    /// multiplier and HD_FONT_CHARACTER_SIZE.
    /// </summary>
    private static float MAX_DIALOG_WIDTH = 1.8f;
    private static float MAX_MONOLOG_WIDTH = 2.15f;
    /// <summary>
    /// Height of one text line. It sets both the comment container's slide distance and the window
    /// backgrounds' depth.
    /// </summary>
    private static float LINE_HEIGHT = 2.05f;
    /// <summary>
    /// Speed passed to iTween.FloatUpdate when easing the comment container.
    /// </summary>
    private static float SCROLL_ELASTIC_SPEED = 6f;
    /// <summary>
    /// Multiplies the x scale of every text box in Start; portrait sets 0.92.
    /// </summary>
    private static float FONT_HORIZONTAL_SCALE = 1f;
    /// <summary>
    /// Extra background depth added below the text in SetText.
    /// </summary>
    private static float SPACING_BELOW_DIALOG = 0.18f;
    /// <summary>
    /// Inset from the right screen edge for the comment and action boxes.
    /// </summary>
    private static float BORDER_OFFSET_X = 0.16f;
    /// <summary>
    /// Start sets this to 0.32 when an active pause_button exists and to 0.6 otherwise; SetText
    /// adds it to the comment wrap width.
    /// </summary>
    private static float PAUSE_BUTTON_ADJUST = 0.6f; // When pause button is on the right, we need to make comments a bit smaller so that they don't overlap the comments container.

	/// <summary>
	/// Index of the page Next will show next. Next increments it after showing a page, so while a
	/// page is on screen it points one past that page.
	/// </summary>
	private int messageIdx;
    /// <summary>
    /// Number appended to the voice file name. It advances only for non-empty pages; simple
    /// comments start it at the text index.
    /// </summary>
    private int nextVoiceIdx;
    /// <summary>
    /// Text variant index from CommentsParser; it is saved and restored so a reload fetches the
    /// same text.
    /// </summary>
    private int textID;
    
	/// <summary>
	/// Set by Reset so the next expiry in Update runs DialogReset instead of advancing.
	/// </summary>
	private bool shouldReset;
    /// <summary>
    /// When false, an expired comment still slides away, but Update then neither advances nor
    /// resets.
    /// </summary>
    private bool shouldDoActionOnMessageGone;
    /// <summary>
    /// Makes the restore in CheckSavedDialogMessage happen at most once per instance.
    /// </summary>
    private bool checkedSavedState;
    /// <summary>
    /// True while a started voice clip is expected to call Next. It holds off the comment timer in
    /// Update.
    /// </summary>
    private bool isWaitingOnVoiceFile;

    /// <summary>
    /// Countdown for timed comments; 0 or less means the comment is ready to slide out.
    /// </summary>
    private float messageTimeLeft;
    private float actionTimeLeft;
    /// <summary>
    /// Right screen edge in this object's local units: half the orthographic width divided by this
    /// transform's x scale. E.g. size 5, aspect 1.5 and scale 1 give 7.5.
    /// </summary>
    private float edge;

    /// <summary>
    /// NPC face name taken from a dialogue header.
    /// </summary>
    private string npcFace = string.Empty;    
	
	/// <summary>
	/// The text shown by this controller. Written with '@' signs between messages
	/// and '\n' for new lines.
	/// </summary>
	private string[] message;
	
	// Private components
	private ClickableObject messageObj;
    /// <summary>
    /// Name of the clicked object. It is used with GameObject.Find on restore and as part of the
    /// voice file name.
    /// </summary>
    private string messageObjName = String.Empty;
    /// <summary>
    /// "none" means no inventory item is involved; any other value becomes part of the voice file
    /// name.
    /// </summary>
    private string inventoryItem = "none";
	
	/// <summary>
	/// Assigned only by CheckSavedMessage; while it is null, the static helpers do nothing.
	/// </summary>
	private static DialogController dialogController = null;

    private DialogDone dialogDoneCallback;
	
	// Position of the message container
    private float containerTargetPos = 0;

    /// <summary>
    /// Holds the fourth ';' field of a dialogue or monologue page, which the following Next call
    /// runs before showing its page.
    /// </summary>
    private string afterCommands = string.Empty; // Store "AfterCommands" between states.

	
	#region LAST VOICE DETAILS
	/// <summary>
	/// Kept so OnMuteButtonPressed can replay the current line when voices are switched back on.
	/// </summary>
	private bool wasLastVoice2D = false;
	private float lastVoiceDelay = 0f;
	/// <summary>
	/// Empty means the current page has no voice; Update clears it once a comment has gone.
	/// </summary>
	private string lastVoiceFilename = string.Empty;
	#endregion

	MessageType messageType;
    /// <summary>
    /// Full duration of the current page, kept so muting can restart the countdown from the
    /// beginning.
    /// </summary>
    private float messageTime;

	#region GAMEOBJECTS
	private GameObject commentBox; // Small rim box under buttons bar
	private GameObject dialogBox; // dialogBoxContainer\dialogbox
	private GameObject monologBox; // monologBoxContainer\monologbox
	private GameObject actionBox; // gray action dialog under cursor
	private GameObject nextButton; // next button dialog
	private GameObject containerComments; // Comments parent object
	private GameObject containerDialog; // Dialogue parent object
	private GameObject containerMonolog; // Monologue parent object
    private GameObject backgroundDialog; // dialog background
    private GameObject backgroundMonolog; // monolog background
    #endregion
    #endregion
	
	#region INSPECTOR PUBLIC METHODS
	/// <summary>
	/// Reset dialog - closes all open windows and clears all messages.
	/// </summary>
	public static void Reset() 
	{
		// Marks a pending reset and forces the timer to expire. Update acts on it in the
		// timed-comment path.
		if (dialogController)
        {
            dialogController.shouldReset = true;
            HideMessage();
		}
    }
	
	/// <summary>
	/// Hides current message by making it disappear. The function
	/// "nextMessage" be executed after.
	/// </summary>
	public static void HideMessage(bool performAction = true)
    {
		if (dialogController)
        {
            // With the timer at zero and the voice wait dropped, the next Update treats the
            // comment as expired; performAction decides whether it then advances or only slides
            // away.
            dialogController.shouldDoActionOnMessageGone = performAction;
            dialogController.messageTimeLeft = 0;
            dialogController.isWaitingOnVoiceFile = false;
		}
    }

    public static bool IsDialogueWindowOnScreen()
    {
        if (dialogController)
        {
            return (dialogController.messageType == MessageType.DIALOG || dialogController.messageType == MessageType.MONOLOG);
        }
        return false;
    }

    public static void CheckSavedMessage()
    {
        // Finds the scene's instance and stores it as the static used by the other static methods,
        // then restores any saved message.
        dialogController = FindObjectOfType(typeof(DialogController)) as DialogController;
        if (dialogController != null)
        {
            dialogController.CheckSavedDialogMessage();
        }
        
    }
    #endregion

    public static void OnMuteButtonPressed(bool didTurnOnVoices)
    {
		if (didTurnOnVoices) 
		{	
			if (dialogController) 
			{	
				// Replays the last voice as a 2D sound if it was 2D and a window is open;
				// otherwise it plays at messageObj's position. In both cases the playback's
				// completion calls Next.
				if (dialogController.wasLastVoice2D && IsDialogueWindowOnScreen()) 
				{
					dialogController.isWaitingOnVoiceFile = VoiceController.Play2DSound(dialogController.lastVoiceFilename, dialogController.lastVoiceDelay, dialogController.Next);
				}
				else if (dialogController.messageObj) 
				{
					dialogController.isWaitingOnVoiceFile = VoiceController.Play3DSound(dialogController.lastVoiceFilename, dialogController.messageObj.transform.position, dialogController.lastVoiceDelay, dialogController.Next);
				}
			}
		}
		else 
		{
            VoiceController.Stop();
            // When voices are muted, the current line falls back to its text-only timer,
            // restarting at the full duration. In the menus there is no dialog controller.
            if (dialogController)
            {
                dialogController.messageTimeLeft = dialogController.messageTime;
                dialogController.isWaitingOnVoiceFile = false;
                dialogController.shouldDoActionOnMessageGone = true;
            }
		}
	}

    
    
	/// <summary>
	/// Applies portrait overrides to the shared constants, scales the font, picks the pause-button
	/// wrap adjustment, then finds each text container among the children by name.
	/// </summary>
	public void Start()
	{
        // this one comes from old res 'gui object', this is the 1440x960 one
        // for portrait
        if (Game.LAYOUT == LayoutType.PORTRAIT)
        {
            // HD
            LINE_HEIGHT = 2.87f;
            fontSizeScale = 1.4f;
            FONT_HORIZONTAL_SCALE = 0.92f;
            CHAR_TO_SCREEN_TRANSLATION = 410f;
            ACTION_Z_POSITION = 42f;
            SPACING_ABOVE_COMMENT = 0.7f;

        }

        // Applied after the portrait override, so portrait ends at 1.4 × HD_FONT_CHARACTER_SIZE.
        fontSizeScale *= Game.HD_FONT_CHARACTER_SIZE;

        GameObject pause = GameObject.Find("pause_button");
        // Only an active pause button counts; an inactive or missing one gives the wider 0.6
        // adjustment.
        if (pause != null && pause.activeInHierarchy)
        {
            PAUSE_BUTTON_ADJUST = 0.32f;
        }
        else
        {
            PAUSE_BUTTON_ADJUST = 0.6f;
        }

		// GetComponentInChildren<Transform> returns this object's own Transform, and enumerating a
		// Transform yields its direct children, so names are matched one level down and each box
		// is fetched one level deeper with Find.
		foreach (Transform child in gameObject.GetComponentInChildren<Transform>())
		{
			switch (child.name)
			{
			case "commentBoxContainer":
				containerComments = child.gameObject;
				commentBox = child.Find("commentbox").gameObject;
                // Every text box gets the same three settings: scaled horizontal size, scaled
                // character size and the selected language's line spacing.
                commentBox.transform.localScale = new Vector3(commentBox.transform.localScale.x * FONT_HORIZONTAL_SCALE, commentBox.transform.localScale.y, commentBox.transform.localScale.z);
                commentBox.GetComponent<TextMesh>().characterSize = fontSizeScale;
                commentBox.GetComponent<TextMesh>().lineSpacing = Game.GetSelectedLanguageInfo().lineSpacing;
				break;
			case "dialogBoxContainer":
				containerDialog = child.gameObject;
                backgroundDialog = child.Find("background").gameObject;
                dialogBox = child.Find("dialogbox").gameObject;
                dialogBox.transform.localScale = new Vector3(dialogBox.transform.localScale.x * FONT_HORIZONTAL_SCALE, dialogBox.transform.localScale.y, dialogBox.transform.localScale.z);
                dialogBox.GetComponent<TextMesh>().characterSize = fontSizeScale;
                dialogBox.GetComponent<TextMesh>().lineSpacing = Game.GetSelectedLanguageInfo().lineSpacing;
				break;
			case "monologBoxContainer":
				containerMonolog = child.gameObject;
                backgroundMonolog = child.Find("background").gameObject;
				monologBox = child.Find("monologbox").gameObject;
				monologBox.transform.localScale = new Vector3(monologBox.transform.localScale.x * FONT_HORIZONTAL_SCALE, monologBox.transform.localScale.y, monologBox.transform.localScale.z);
                monologBox.GetComponent<TextMesh>().characterSize = fontSizeScale;
                monologBox.GetComponent<TextMesh>().lineSpacing = Game.GetSelectedLanguageInfo().lineSpacing;
				break;
			case "actionbox":
				actionBox = child.gameObject;
                if (Game.LAYOUT != LayoutType.PORTRAIT) 
                {
                    //portrait values come from old assets, where item z was not configurable
                    ACTION_Z_POSITION = actionBox.transform.localPosition.z;
                }
                actionBox.transform.localScale = new Vector3(actionBox.transform.localScale.x * FONT_HORIZONTAL_SCALE, actionBox.transform.localScale.y, actionBox.transform.localScale.z);
                actionBox.GetComponent<TextMesh>().characterSize = fontSizeScale;
                actionBox.GetComponent<TextMesh>().lineSpacing = Game.GetSelectedLanguageInfo().lineSpacing;
                if (Game.LAYOUT == LayoutType.PORTRAIT)
                {
                    // action box used to be positioned on x in editor,
                    // but was visibly off the screen (in portrait layout)
                    // leaving as it is for now...
                    actionBox.transform.localPosition = new Vector3(actionBox.transform.localPosition.x, actionBox.transform.localPosition.y, ACTION_Z_POSITION);
                }
				break;
			}
		}

        // Also recomputed every frame in Update.
        edge = Camera.main.orthographicSize * Camera.main.aspect / transform.localScale.x;
	}
	
	public void Update()
	{
		// Counts the action caption down and blanks its text once ACTION_TIME has passed.
		if (actionTimeLeft > 0) 
		{
			actionTimeLeft -= Time.deltaTime;
			if (actionTimeLeft <= 0) 
			{
				actionBox.GetComponent<TextMesh>().text = string.Empty;
			}
		}
		
		// Eases the comment container's z toward containerTargetPos every frame. SetText raises
		// the target to slide a comment in, and expiry sets it to 0 to slide it out.
		containerComments.transform.localPosition = new Vector3(0, 0, 
		                                                         iTween.FloatUpdate(containerComments.transform.localPosition.z, containerTargetPos, SCROLL_ELASTIC_SPEED));
		
		if (messageType != MessageType.NONE) 
		{
			if (messageType == MessageType.DIALOG || messageType == MessageType.MONOLOG)
			{
				// Dialogues and monologues ignore the messages timer
			}
			else
			{
				// The comment timer keeps running during a voice, but the page changes only when
				// no voice is pending.
				messageTimeLeft -= Time.deltaTime;
				if (!isWaitingOnVoiceFile && messageTimeLeft <= 0) 
				{
					containerTargetPos = 0;
					// Waits until the container is within 0.1 of zero, so the old text finishes
					// sliding out before the next page replaces it.
					if (Mathf.Abs(containerTargetPos - containerComments.transform.localPosition.z) < 0.1f) 
					{
						lastVoiceFilename = string.Empty;
						if (shouldDoActionOnMessageGone) 
						{
							if (shouldReset) 
							{
								DialogReset();
							}
							else if (message != null && messageIdx < message.Length) 
							{
								Next(false);
							}
							else
							{
								DialogReset();
							}
						}
					}
				}
			}

		}
		// Recomputed each frame so the comment and action boxes stay BORDER_OFFSET_X inside the
		// right edge after resolution or aspect changes.
		edge = Camera.main.orthographicSize * Camera.main.aspect / transform.localScale.x;
		commentBox.transform.localPosition = new Vector3(edge - BORDER_OFFSET_X,
		                                                 commentBox.transform.localPosition.y,
		                                                 commentBox.transform.localPosition.z);
		actionBox.transform.localPosition = new Vector3(edge - BORDER_OFFSET_X, 
		                                                actionBox.transform.localPosition.y, 
		                                                ACTION_Z_POSITION);
	}

	public void OnDestroy()
	{
		textSound = null;
        message = null;
		commentBox = null;
		dialogBox = null;
		monologBox = null;
		actionBox= null;
		nextButton = null;
		containerComments = null;
		containerDialog = null;
		containerMonolog = null;
		backgroundDialog = null;
		backgroundMonolog = null;
		dialogDoneCallback = null;
	}

    /// <summary>
    /// Expects message[0] to be a header 'npcFace;joeFace', so it must contain a ';'. The NPC
    /// portrait loads from Resources as 'face_' + npcFace; an empty second field falls back to
    /// 'face_joe'.
    /// </summary>
    private void ActivateDialog()
	{
        containerDialog.SetActiveRecursively(true);
        // The next button is found by its absolute scene path each time a window opens.
        nextButton = GameObject.Find("newcam/camera/dialog/dialogBoxContainer/next");
        messageType = MessageType.DIALOG;

        string[] faces = message[0].Split(';');
        npcFace = faces[0].Trim();
        string joeFace = faces[1].Trim();
        GameObject.Find("newcam/camera/dialog/dialogBoxContainer/npc").GetComponent<Renderer>().material.mainTexture = (Texture)Resources.Load("face_" + npcFace);

        if (joeFace != string.Empty)
        {
            GameObject.Find("newcam/camera/dialog/dialogBoxContainer/joe").GetComponent<Renderer>().material.mainTexture = (Texture)Resources.Load("face_" + joeFace);
        }
        else
        {
            GameObject.Find("newcam/camera/dialog/dialogBoxContainer/joe").GetComponent<Renderer>().material.mainTexture = (Texture)Resources.Load("face_joe");
        }
        

	}

    /// <summary>
    /// No header is parsed here, but callers still start at index 1, so message[0] is never shown.
    /// </summary>
    private void ActivateMonolog()
	{
        containerMonolog.SetActiveRecursively(true);
        nextButton = GameObject.Find("newcam/camera/dialog/monologBoxContainer/next");
        messageType = MessageType.MONOLOG;
	}

	/// <summary>
	/// More than one '@' page makes the comment MULTIPAGE.
	/// </summary>
	private void ActivateSimple() 
	{
        containerComments.SetActiveRecursively(true);
		if (message.Length > 1)
		{
			messageType = MessageType.MULTIPAGE;
		}
		else 
		{
			messageType = MessageType.SIMPLE;
		}
	}

    /// <summary>
    /// Returns the text between the first '[' and the next ']', e.g. 'x[give key]y' gives 'give
    /// key'. With no '[' or no closing ']', the input comes back unchanged.
    /// </summary>
    private string RemoveBrackets(string stringWithBrackets)
    {
        if (stringWithBrackets.IndexOf("[") > -1)
        {
            int openBracketIndex = stringWithBrackets.IndexOf("[") + 1;
            int closeBracketIndex = stringWithBrackets.IndexOf("]", openBracketIndex);

            if (closeBracketIndex != -1)
            {
                return stringWithBrackets.Substring(openBracketIndex, closeBracketIndex - openBracketIndex);
            }
        }

        return stringWithBrackets;
        

    }

    private void CheckSavedDialogMessage()
    {
        if (checkedSavedState)
        {
            return;
        }

        messageObjName = PersistentData.GetString(PersistentData.DIALOG_CONTROLLER_MESSAGE_OBJ);

        // An empty saved name means nothing was open when SaveState last ran.
        if (messageObjName != string.Empty)
        {
            CommentsParser comments = FindObjectOfType(typeof(CommentsParser)) as CommentsParser;

            // Returning before checkedSavedState is set lets a later call try the restore again.
            if(comments == null)
                return;  // they're switching scenes; target monolog/dialog message objects won't yet be there

            inventoryItem = PersistentData.GetString(PersistentData.DIALOG_CONTROLLER_MESSAGE_INV_OBJ);
            messageIdx = PersistentData.GetInt(PersistentData.DIALOG_CONTROLLER_MESSAGE_IDX);
            nextVoiceIdx = PersistentData.GetInt(PersistentData.DIALOG_CONTROLLER_VOICE_IDX);
            lastVoiceFilename = PersistentData.GetString(PersistentData.DIALOG_CONTROLLER_VOICE_FILENAME);
            lastVoiceDelay = PersistentData.GetFloat(PersistentData.DIALOG_CONTROLLER_VOICE_DELAY);
            messageType = (MessageType)PersistentData.GetInt(PersistentData.DIALOG_CONTROLLER_MESSAGE_TYPE);

            textID = PersistentData.GetInt(PersistentData.DIALOG_COMMENTS_INDEX);
            // Puts the parser back on the saved text variant before the text is fetched.
            comments.SetTextId(textID);

            GameObject foundGameObject = GameObject.Find(messageObjName);

            if (foundGameObject)
            {
                messageObj = foundGameObject.GetComponent<ClickableObject>();
                // Tells the object which comment index it was on.
                messageObj.SetCommentIndex(messageIdx);
            }

            
            // Windows are split on '\n' first, and each piece is split again on '@'. Comments are
            // split on '@', which the second pass leaves unchanged.
            message = comments.GetText(messageObjName, inventoryItem, textID).Trim().Split(messageType == MessageType.DIALOG || messageType == MessageType.MONOLOG ? '\n' : '@');

            List<string> newMessages = new List<string>();

            for (int i = 0; i < message.Length; ++i)
            {
                string[] messages = message[i].Split('@');
                foreach(string m in messages)
                {
                    newMessages.Add(m);
                }
            }

            message = newMessages.ToArray();
            afterCommands = PersistentData.GetString(PersistentData.DIALOG_CONTROLLER_SAVED_COMMANDS);

            if (messageType == MessageType.DIALOG)
            {
                // Removes the tag's length from the front of the header page before ActivateDialog
                // parses it.
                message[0] = message[0].Substring("[dialogue]".Length);
                // The following Next(true) shows the page at the saved messageIdx again without
                // rerunning its commands.
                ActivateDialog();

                //show previous comment in current dialog
                Next(true);
            }

            else if (messageType == MessageType.MONOLOG)
            {
                message[0] = message[0].Substring("[monologue]".Length);
                ActivateMonolog();

                //show previous comment in current monolog
                Next(true);
            }

            else
            {
                ActivateSimple();
                Next(true);

            }

            
        }

        checkedSavedState = true;
    }

    /// <summary>
    /// Writes the whole position to PersistentData after each page and on reset. With no message it
    /// stores an empty object name, which CheckSavedDialogMessage reads as nothing to restore.
    /// </summary>
    private void SaveState() 
    {
        if (message != null)
        {
            PersistentData.SetString(PersistentData.DIALOG_CONTROLLER_MESSAGE_OBJ, messageObjName);
            PersistentData.SetString(PersistentData.DIALOG_CONTROLLER_MESSAGE_INV_OBJ, inventoryItem);
        }
        else 
        {
            PersistentData.SetString(PersistentData.DIALOG_CONTROLLER_MESSAGE_OBJ, string.Empty);
            PersistentData.SetString(PersistentData.DIALOG_CONTROLLER_MESSAGE_INV_OBJ, "none");
        }

        PersistentData.SetInt(PersistentData.DIALOG_COMMENTS_INDEX, textID);
        PersistentData.SetInt(PersistentData.DIALOG_CONTROLLER_MESSAGE_IDX, messageIdx);
        PersistentData.SetInt(PersistentData.DIALOG_CONTROLLER_VOICE_IDX, nextVoiceIdx);
        PersistentData.SetString(PersistentData.DIALOG_CONTROLLER_VOICE_FILENAME, lastVoiceFilename);
        PersistentData.SetFloat(PersistentData.DIALOG_CONTROLLER_VOICE_DELAY, lastVoiceDelay);
        PersistentData.SetInt(PersistentData.DIALOG_CONTROLLER_MESSAGE_TYPE, (int)messageType);
        PersistentData.SetString(PersistentData.DIALOG_CONTROLLER_SAVED_COMMANDS, afterCommands);
        
    }
	
	/// <summary>
	/// Hides all three containers, clears all progress and runs the done callback once. It then
	/// saves, so a restore sees the cleared state.
	/// </summary>
	private void DialogReset()
    {
		containerDialog.SetActiveRecursively(false);
        containerMonolog.SetActiveRecursively(false);
        containerComments.SetActiveRecursively(false);
		nextButton = null;
		message = null;
		messageIdx = 0;
		nextVoiceIdx = 0;
		shouldDoActionOnMessageGone = true;
		shouldReset = false;
        isWaitingOnVoiceFile = false;
		messageTimeLeft = 0;
		messageType = MessageType.NONE;
		messageObjName = string.Empty;
        inventoryItem = string.Empty;
		containerTargetPos = 0;
		lastVoiceFilename = string.Empty;
		if (dialogDoneCallback != null)
		{
			dialogDoneCallback();
		}
		
		dialogDoneCallback = null;
        SaveState();
    }

    /// <summary>
    /// Wraps text to the mode's width, where width = base × (1 / fontMultiplier) × (1 /
    /// HD_FONT_CHARACTER_SIZE), then × CHAR_TO_SCREEN_TRANSLATION for LineSplit. E.g. a dialogue
    /// with both multipliers at 1 gives 1.8 × 580 = 1044.
    /// </summary>
    private void SetText(string textToSet)
    {
        TextMesh txtMesh = null;
        // Check message type and set necessary TextMesh, line formatting and container size
        float linesWidth = 0;
        int lineCount = 0;
        
        if (messageType == MessageType.DIALOG)
        {
            txtMesh = dialogBox.GetComponent<TextMesh>();
            linesWidth = MAX_DIALOG_WIDTH * (1f / Game.GetSelectedLanguageInfo().fontMultiplier) * (1f / Game.HD_FONT_CHARACTER_SIZE);
            textToSet = HelperFuncs.LineSplit(textToSet, txtMesh, linesWidth * CHAR_TO_SCREEN_TRANSLATION, out lineCount);
        }
        else if (messageType == MessageType.MONOLOG)
        {   
            txtMesh = monologBox.GetComponent<TextMesh>();
            linesWidth = MAX_MONOLOG_WIDTH * (1f / Game.GetSelectedLanguageInfo().fontMultiplier) * (1f / Game.HD_FONT_CHARACTER_SIZE);
            textToSet = HelperFuncs.LineSplit(textToSet, txtMesh, linesWidth * CHAR_TO_SCREEN_TRANSLATION, out lineCount);
        }
        else
        {
            txtMesh = commentBox.GetComponent<TextMesh>();
            // Comment width follows the current screen edge, so it changes with aspect ratio.
            linesWidth = (edge - BORDER_OFFSET_X + PAUSE_BUTTON_ADJUST) * (1f / Game.GetSelectedLanguageInfo().fontMultiplier) * (1f / Game.HD_FONT_CHARACTER_SIZE);
            textToSet = HelperFuncs.LineSplit(textToSet, txtMesh, linesWidth * CHAR_TO_SCREEN_TRANSLATION, out lineCount);
            // Slide distance grows with the line count; portrait with 2 lines gives 0.7 + 2 × 2.87
            // = 6.44.
            containerTargetPos = SPACING_ABOVE_COMMENT;
            containerTargetPos += lineCount * LINE_HEIGHT;
        }

        // Both window backgrounds are resized whatever the mode. Depth is lineCount × LINE_HEIGHT
        // / 10 + SPACING_BELOW_DIALOG with a floor of 1, e.g. 5 × 2.05 / 10 + 0.18 = 1.205.
        backgroundDialog.transform.localScale = new Vector3(backgroundDialog.transform.localScale.x, backgroundDialog.transform.localScale.y,
                                                            Mathf.Max(lineCount * LINE_HEIGHT / 10 + SPACING_BELOW_DIALOG, 1));
        // Shifts the background by half its growth beyond 1, times 10, so the extra depth extends
        // one way only; for 1.205 the offset is -1.025.
        backgroundDialog.transform.localPosition = new Vector3(backgroundDialog.transform.localPosition.x,
                                                               -(backgroundDialog.transform.localScale.z - 1)*10 / 2,
                                                               backgroundDialog.transform.localPosition.z);
        backgroundMonolog.transform.localScale = new Vector3(backgroundMonolog.transform.localScale.x, backgroundMonolog.transform.localScale.y,
                                                            Mathf.Max(lineCount * LINE_HEIGHT / 10 + SPACING_BELOW_DIALOG, 1));
        backgroundMonolog.transform.localPosition = new Vector3(backgroundMonolog.transform.localPosition.x,
                                                               -(backgroundMonolog.transform.localScale.z - 1) * 10 / 2,
                                                               backgroundMonolog.transform.localPosition.z);

        // Setting the message
        if (textToSet == string.Empty) // guard against an empty comment
        {
            // An empty page keeps the mesh's previous text and only slides the container back.
            containerTargetPos = 0;
        }
        else
        {
            txtMesh.text = textToSet;    
        }
    }

    /// <summary>
    /// Shows exactly one head: the "joe" renderer for that face name, and the NPC renderer for any
    /// other.
    /// </summary>
    private void SetDialogHead(string toShow) 
	{
		if (toShow == "joe") 
		{
			GameObject.Find("newcam/camera/dialog/dialogBoxContainer/joe").GetComponent<Renderer>().enabled = true;
			GameObject.Find("newcam/camera/dialog/dialogBoxContainer/npc").GetComponent<Renderer>().enabled = false;
		}
		else 
		{
			GameObject.Find("newcam/camera/dialog/dialogBoxContainer/joe").GetComponent<Renderer>().enabled = false;
			GameObject.Find("newcam/camera/dialog/dialogBoxContainer/npc").GetComponent<Renderer>().enabled = true;
		}
    }

    /// <summary>
    /// Unlocks an achievement when a listed object's comment reaches a given index; other names or
    /// indices do nothing.
    /// </summary>
    public static void CheckDialogAchievementHack(string objName, int commentIndex)
    {
        // NOTE: This should be more generic, but since it's a singular instance for a release, this will do for now.
        switch (objName)
        {
            case "wanted_posters":
                if (commentIndex == 7) AchievementsController.Unlock(Achievement.CHAP02_SUSPECT_ZERO);
                break;
            case "trash_can_empty":
                if (commentIndex == 2) AchievementsController.Unlock(Achievement.CHAP04_HOBO);
                break;
            case "shelves_future":
                if (commentIndex == 3) AchievementsController.Unlock(Achievement.CHAP07_DEAR_DIARY);
                break;
            case "burnt_office_inventory":
                if (commentIndex == 2) AchievementsController.Unlock(Achievement.CHAP08_EVIDENCE_TAMPERING);
                break;
            case "file_drawers":
                if (commentIndex == 2) AchievementsController.Unlock(Achievement.CHAP09_HOST_OF_THE_AIR);
                break;
        }
    }

    /// <summary>
    /// Unlocks an achievement when the window that just ended has one of the listed names. Next
    /// calls it right after DialogReset.
    /// </summary>
    public static void CheckDialogAchievementHack()
    {
        // NOTE: This should be more generic, but since it's a singular instance for a release, this will do for now.
		CommentsParser comments = UnityEngine.GameObject.FindObjectOfType<CommentsParser>();
		if(comments)
		{
			string dialogMonologName = comments.GetDialogOrMonologName();
			switch(dialogMonologName)
			{
				case "dialogue_boss_01":
					AchievementsController.Unlock(Achievement.CHAP01_WORKING_FOR_THE_MAN);
					break;
				case "dialogue_bartender_15":
					AchievementsController.Unlock(Achievement.CHAP08_MIXOLOGY);
					break;
				case "dialogue_lambert_04":
					AchievementsController.Unlock(Achievement.CHAP09_DEJA_VU);
					break;
			}
		}
    }
	
	/// <summary>
	/// Step to next message in message chain.
	/// </summary>
	public void Next(bool isLoading = false)
	{
        if (Game.DEBUG_BUILD)
        {
            Debug.Log("(" + GetType() + ") - Next("+isLoading+")");
        }

        // Commands stored by the previous window page run before the next page is shown; they are
        // not run while loading.
        if (afterCommands != string.Empty && !isLoading)
        {
            afterCommands = RemoveBrackets(afterCommands);
            ClickableObject.ExecuteCommands(afterCommands);
            afterCommands = string.Empty;
        }

		// Past the last page, windows stop the voice, reset and check achievements. Timed comments
		// only expire their timer, so Update resets them after they slide out.
		if (message == null || messageIdx >= message.Length)
		{
            isWaitingOnVoiceFile = false;
			if (messageType == MessageType.DIALOG || messageType == MessageType.MONOLOG) 
			{
				// Stop any existing dialog sound
				VoiceController.Stop();
				DialogReset();
                CheckDialogAchievementHack();
			}
			else 
			{
                shouldDoActionOnMessageGone = true;
                messageTimeLeft = 0;
			}
			return;
        }


        // If diag message is the last in the queue, hide the 'next' button.
        if (messageType != MessageType.DIALOG && messageType != MessageType.MONOLOG && nextButton != null && messageIdx >= message.Length - 1)
        {
            nextButton.SetActive(false);
        }

        string msg = message[messageIdx];
        string commandsAfter = string.Empty;
        lastVoiceDelay = 0f;
        lastVoiceFilename = string.Empty;
		
        if (messageType == MessageType.DIALOG)
        {
            // A dialogue page is 'face;text;commands;afterCommands;voiceDelay', and missing fields
            // default to empty. E.g. 'npc;Hello;;;1,5' shows the NPC head and the text 'Hello'
            // with a 1.5 s voice delay.
            string[] splitted = message[messageIdx].Trim().Split(';');
            string face = splitted[0 % splitted.Length];
            SetDialogHead(face);
            msg = splitted.Length > 1 ? splitted[1] : string.Empty;
            commandsAfter = splitted.Length > 2 ? splitted[2] : string.Empty;
            afterCommands = splitted.Length > 3 ? splitted[3] : string.Empty;
			string unparsedLastVoiceDelay = splitted.Length > 4 ? splitted[4] : string.Empty;
			// Accepts a decimal comma as well. The parse itself does not follow the current culture.
			unparsedLastVoiceDelay = unparsedLastVoiceDelay.Replace(',', '.');
			float parsedLastVoiceDelay;
			// Parsing uses the invariant culture; a failed parse leaves the 0 set above.
			if (float.TryParse(unparsedLastVoiceDelay, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out parsedLastVoiceDelay)) 
			{
				lastVoiceDelay = parsedLastVoiceDelay;
			}
        }
        if (messageType == MessageType.MONOLOG)
        {
            // Monologue pages use the same field layout, but the face field is ignored.
            string[] splitted = message[messageIdx].Trim().Split(';');
            msg = splitted.Length > 1 ? splitted[1] : string.Empty;
            commandsAfter = splitted.Length > 2 ? splitted[2] : string.Empty;
            afterCommands = splitted.Length > 3 ? splitted[3] : string.Empty;
			string unparsedLastVoiceDelay = splitted.Length > 4 ? splitted[4] : string.Empty;
			unparsedLastVoiceDelay = unparsedLastVoiceDelay.Replace(',', '.');
			float parsedLastVoiceDelay;
			if (float.TryParse(unparsedLastVoiceDelay, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out parsedLastVoiceDelay)) 
			{
				lastVoiceDelay = parsedLastVoiceDelay;
			}
        }

        //replace our [ ] command to just text in message, if there are any
        if (msg.IndexOf("[") > -1)
        {
            int openBracketIndex = msg.IndexOf("[") + 1;
            int closeBracketIndex = msg.IndexOf("]", openBracketIndex);

            if (closeBracketIndex != -1)
            {
                string bracketText = msg.Substring(openBracketIndex, closeBracketIndex - openBracketIndex);

                // Bracket commands run only for live pages, not during a restore.
                if(!isLoading)
                {
                    ClickableObject.ExecuteCommands(bracketText);
                }
                
                // Removes the brackets together with their content, e.g. 'Hi [x] there' becomes
                // 'Hi  there'. Only the first bracket pair is handled.
                msg = msg.Remove(openBracketIndex - 1, (closeBracketIndex - openBracketIndex) + 2);
            }

        }

        //run any other commands pass after pipe in Comments.txt
        if (commandsAfter != "")
        {
            // Runs the third ';' field's bracket content, again only when not loading.
            commandsAfter = RemoveBrackets(commandsAfter);

            if (isLoading == false)
            {
                ClickableObject.ExecuteCommands(commandsAfter);
            }
        }



		// Without a parser, no voice is started and the voice flags keep their previous values.
		CommentsParser comments = UnityEngine.GameObject.FindObjectOfType<CommentsParser>();
		if(comments)
		{
			bool isDialogueWindow = (messageType == MessageType.DIALOG) || (messageType == MessageType.MONOLOG);

			// Play voices if there are any Is there a sound to play?
			if (msg != string.Empty) 
			{
				// Builds 'voice.en.chapter<level>.<name>.<NN>', where name is the window name,
				// 'item.object' or the object name. If GetLevelNumber gives 3, object 'desk' at
				// index 4 yields 'voice.en.chapter3.desk.04'.
				lastVoiceFilename = "voice.en";
				lastVoiceFilename = lastVoiceFilename + ".chapter" + comments.GetLevelNumber();
				if (isDialogueWindow)
				{
					lastVoiceFilename = lastVoiceFilename + "." + comments.GetDialogOrMonologName();
				}
				else if (inventoryItem != "none")
				{
					lastVoiceFilename = lastVoiceFilename + "." + inventoryItem + "." + messageObjName;
				}
				else 
				{
					lastVoiceFilename = lastVoiceFilename + "." + messageObjName;
				}
				lastVoiceFilename = lastVoiceFilename + "." + (nextVoiceIdx<10?"0" : string.Empty) + nextVoiceIdx;
				
				if(!Game.DISABLE_VOICE_SOUNDS)	
				{
					
					// Windows, and comments with no clicked object, use a 2D voice; other comments
					// play at the object's position. The return value becomes
					// isWaitingOnVoiceFile, and Next is the completion callback.
					if (isDialogueWindow || !messageObj) 
					{
						wasLastVoice2D = true;
						isWaitingOnVoiceFile = VoiceController.Play2DSound(lastVoiceFilename, lastVoiceDelay, Next);
					}
					else if (messageObj) 
					{
						wasLastVoice2D = false;
						isWaitingOnVoiceFile = VoiceController.Play3DSound(lastVoiceFilename, messageObj.transform.position, lastVoiceDelay, Next);
					}
				} else {
                    // no sound
                    shouldDoActionOnMessageGone = true;
                    isWaitingOnVoiceFile = false;
                }
			}
			else 
			{
				// No voice, so show messages with no repsect to voices
                shouldDoActionOnMessageGone = true;
                isWaitingOnVoiceFile = false;
			}
		}
		
		SetText(msg.Trim());
		// Duration is based on the untrimmed page length.
		messageTime = INIT_MSG_TIME + Game.GetSelectedLanguageInfo().charTime * msg.Length;
		messageTimeLeft = messageTime;
		// Saved before messageIdx++, so the stored index is the page on screen and a restore shows
		// it again.
		SaveState();
		messageIdx++;
		if (msg != string.Empty) 
		{
			nextVoiceIdx++;
		}


	}
	
	/// <summary>
	/// Sets the action message (small gray comment in action bar).
	/// </summary>
	/// <param name="msg">Message (text).</param>
	public void SetActionMessage(string msg)
	{
		// Video recording builds show no action caption.
		if(Game.VIDEO_RECORDING_BUILD)
			return;
		actionBox.GetComponent<TextMesh>().text = msg;
		actionTimeLeft = ACTION_TIME;
	}
	
	/// <summary>
	/// Starts dialog in <see cref="DialogController"/>.
	/// </summary>
	/// <param name="msg">Message (might be marked with [monologue] or [dialogue])</param>
	public void SetDialogMessage(ClickableObject obj, string msg, string invItem, DialogDone callback = null)
	{
		dialogDoneCallback = callback;
		if (dialogDoneCallback != null) 
		{
			dialogDoneCallback();
			dialogDoneCallback = null;
		}
		// DialogReset clears the previous chain and saves that empty state before the new text is
		// loaded.
		DialogReset();
		VoiceController.Stop();
		
		messageObj= obj;
        messageObjName = obj.name;
		inventoryItem = invItem;
		// '@' separates pages. A '[dialogue]' or '[monologue]' chain uses only its first '@'
		// piece, split into lines with the header first.
		message = msg.Trim().Split('@');
		// Every message keeps the text index it was read with, which SaveState stores.
		CommentsParser comments = UnityEngine.GameObject.FindObjectOfType<CommentsParser>();
		// A CommentsParser must exist in the scene at this point.
		textID = comments.GetTextId();
		if (message[0].StartsWith("[dialogue]")) 
		{
			message = message[0].Substring("[dialogue]".Length).Split('\n');
			// Index 0 is the header line, so both the page counter and the voice counter start at
			// 1.
			messageIdx = 1;
			nextVoiceIdx = 1;
			ActivateDialog();
			Next(false);
		}
		else if (message[0].StartsWith("[monologue]")) 
		{
			message = message[0].Substring("[monologue]".Length).Split('\n');
			messageIdx = 1;
			nextVoiceIdx = 1;
			ActivateMonolog();
			Next(false);
		}
		else 
		{
			// Simple comments number voices from the text index, so variant 2 starts at voice file
			// .02.
			nextVoiceIdx = this.textID;
			// In video recording builds the state is set but no comment is shown or advanced.
			if(!Game.VIDEO_RECORDING_BUILD)
			{
				ActivateSimple();
				Next(false);
			}
		}
	}
	
}
