using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Carousel of chapter cards laid out along local x. Card i sits at (i + curPos) * SPACING, so
/// curPos runs from 0 down to -(count - 1) and -curPos is the centred card index.
/// </summary>
public class ChapterSelector : ClickableObject 
{
    public GameObject chapterPrefab;
	public GameObject chapterEpisodePrefab;
	public GameObject chapterStartButtonPrefab;
	public GameObject chapterRestartButtonPrefab;
	public GameObject chapterContinueButtonPrefab;
	public Episode episode;
	public bool allEpisodes;
	public GameObject consoleConfirmPrefab;

    private List<GameObject> chapters;
    private int curIdx;
    private int numberOfCards;
    private int numberOfChapters;

	public bool IsLoadingChapter { get; set; }

	private static float MAX_WIDTH = 0.96f;
	private float SPACING = -4.06f;
	
	// Measured in screen widths per second
    private const float SCROLL_ELASTIC_SPEED = 8;
    private const float MAX_SCROLL_VEL = 1;
	private const float VEL_ATTENUATION = 0.92f;
	private float CARD_SCALE = 1.0f;

    private bool isScrolling;
    private float curPos, curVel;
    private float oldPos;

	private const float CONSOLE_VELOCITY_CHANGE = 1;
	
	const float MIN_HORIZONTAL_MOVEMENT = 0.5f;
	const float CHAR_TO_SCREEN_TRANSLATION = 580.0f;
 
	/// <summary>
	/// Indexed by card index, with a fixed size of 20. A selector holding more than 20 cards would
	/// index past the end in CreateChapterCards and CreateEpisodeCard.
	/// </summary>
	private List<ConsoleButton> [] consoleButtons = new List<ConsoleButton>[20];
	private ConsoleButton buttonToHighlight;
	
	protected override void Awake()
	{
		base.Awake();
		IsLoadingChapter = false;
	}

	protected override void OnEnable () 
	{
		Game.onUnlockedChaptersChange += Reset;
	}

	protected override void Start ()
    {
		Reset(episode);
		if (ConsoleController.Instance)
		{
			ConsoleController.Instance.OnMenuButtonSelected += OnMenuButtonSelected;
		}
	}

	public void FixedUpdate()
	{
		if (isScrolling)
		{
			// The velocity is half the previous value and half the drag speed since the last
			// physics step. This smooths jitter from single touch samples.
			curVel = curVel*0.5f + (curPos-oldPos)/Time.fixedDeltaTime*0.5f;
        	oldPos = curPos;
			
			// Clamped to one card per second so a fast flick cannot overshoot far past the
			// neighbouring cards.
			curVel = Mathf.Clamp(curVel, -MAX_SCROLL_VEL, MAX_SCROLL_VEL);
		}
		else
		{
			// With no finger down the velocity decays by 8% per fixed step. After ten steps it has
			// fallen to about 0.43 of where it started.
			curVel *= VEL_ATTENUATION;
		}
	}

    protected override void Update () 
	{
		// Calculate card spacing using orthographic screen size, total screen width and card size so that it always fits whole card perfectly. Also, it doesn't require a _TEMP text plane to work, so it can be all done in 1 frame, and the scaling can be removed.
		SPACING = Mathf.Min (-CARD_SCALE/2.0f*1.05f, -((Camera.main.orthographicSize * Camera.main.aspect / (transform.localScale.x/2.0f) - CARD_SCALE/2.0f)/2.0f + CARD_SCALE/2.0f - CARD_SCALE/2.0f*0.07f));
		
		base.Update();

      	// While dragging, curPos follows the finger directly. After release it eases toward the
      	// nearest whole card, with the remaining velocity adding momentum.
      	if(!isScrolling) 
		{
			// Perform elastic interpolation toward a whole number		
			float target = Mathf.Clamp(Mathf.Round(curPos + curVel), -(chapters.Count - 1), 0);
			int newIdx = (int)(-target);
			// Play menu change effect if it just passed a new chapter card AND we are in console mode
			if(newIdx != curIdx && ConsoleController.Instance != null && 
			   Game.CurrentUserInteraction != UserInteractionType.CONSOLE && consoleButtons.Length > newIdx)
			{   
				// Buttons are highlighted only when they are active. With two buttons (restart and
				// continue), the second one is preferred.
				if (consoleButtons[newIdx].Count == 1 && consoleButtons[newIdx][0].gameObject.activeInHierarchy)
				{
					ConsoleController.Instance.HighlightMenuButton(consoleButtons[newIdx][0]);
				}
				else if (consoleButtons[newIdx].Count > 1 && consoleButtons[newIdx][1].gameObject.activeInHierarchy)
				{
					ConsoleController.Instance.HighlightMenuButton(consoleButtons[newIdx][1]);
				}
			
			}
			curIdx = newIdx;
			curPos = iTween.FloatUpdate(curPos, target, SCROLL_ELASTIC_SPEED);
		}
		
        for(int i = 0; i < chapters.Count; ++i)
		{
			if(chapters[i] == null)
				continue;
			chapters[i].gameObject.transform.localPosition = new Vector3((i + curPos) * SPACING, 0, 0);
        }
    }

	protected void OnDisable()
	{
		Game.onUnlockedChaptersChange -= Reset;
	}

	public override void OnDestroy() 
	{
		base.OnDestroy();
		chapterPrefab = null;
		chapters.Clear();
		chapters = null;
	}

	protected void OnMenuButtonSelected(ConsoleButton button, ConsoleDirections directionMoved)
	{
		int cardIndex = -1;
		// Finds which card owns the selected button. The search only goes up to numberOfCards, so
		// every entry below that must already be built.
		for(int j = 0; j < numberOfCards; ++j)
		{
			foreach(ConsoleButton cardButton in consoleButtons[j])
			{
				if(button == cardButton)
				{
					cardIndex = j;
				}
			}
		}
		// Only reacts when the focus moved onto a different card. Up and down keep the focus on
		// the centred card, while left and right nudge the scroll by one card's worth of velocity.
		if(cardIndex != curIdx && cardIndex != -1)
		{
			if(directionMoved == ConsoleDirections.DOWN || directionMoved == ConsoleDirections.UP)
			{
				List<ConsoleButton> buttons = consoleButtons[curIdx];
				if(buttons.Count == 0)
				{
					return;
				}
				if(buttons.Count == 1)
				{
					ConsoleController.Instance.HighlightMenuButton(buttons[0]);
				}
				else if(buttons.Count == 2)
				{
					// The continue button is preferred. If it is not first in the list it is
					// assumed to be second, and when it is hidden the other button is used instead.
					int uiOffset = (buttons[0].name == "button_continue") ? 0 : 1;
					if(buttons[uiOffset].gameObject.activeInHierarchy)
					{
						ConsoleController.Instance.HighlightMenuButton(buttons[uiOffset]);
					}
					else
					{
						ConsoleController.Instance.HighlightMenuButton(buttons[1-uiOffset]);
					}
				}
			}
			else if(directionMoved == ConsoleDirections.LEFT)
			{
				curVel = CONSOLE_VELOCITY_CHANGE;
			}
			else if(directionMoved == ConsoleDirections.RIGHT)
			{
				curVel = -CONSOLE_VELOCITY_CHANGE;
			}
		}
	}

	public void Reset(Episode selectedEpisode)
	{
		// The card set is not rebuilt while a chapter is loading. This stops unlock events from
		// tearing down cards that are in use.
		if (IsLoadingChapter)
		{
			return;
		}

		int currentChapter = Game.CurrentChapter;
		int currentEpisode = Game.episodes[selectedEpisode].episodeNumber;
		int firstChapterIndex = 0;
		int lastChapterIndex = 0;

		#region Figure out the number of chapters and the range of chapter indexes
		if (allEpisodes)
		{
			numberOfCards = Game.UnlockedChapters;
			numberOfChapters = numberOfCards;
			firstChapterIndex = 0;
			lastChapterIndex = numberOfCards-1;	// Card indexes
		}
		else
		{
			if (selectedEpisode != episode)
			{
				// Don't need to do anything since this episode's chapter selector does not need to be updated.
				// This shouldn't happen though, since events are fired separately for each episode.
				// This happens from time to time when we want to update all episodes, but only listen for 1 of the events,
				// so we end up unnecessarily updating some of the episodes.
				return;
			}

			numberOfChapters = (Game.GetUnlockedChapters(selectedEpisode) - Game.episodes[selectedEpisode].prevChapters);
			// EDGE CASE: Limit the number of chapter cards created for the current episode (which is also unlocked) to this episode's number of chapters.
			// If this limit isn't there, and there are more chapters unlocked in this episode than the number of chapters in this episode,
			// then the chapter selection will be off, and it'll crash on episode selection screen once the selected episode's playable chapters are unlocked.
			// The episode selection screen accesses the game cards by index number of cards - 1 (the episode selection card index), which in this case would be 1 (extra chapter card)
			// higher than how many cards there are.
			numberOfChapters = Mathf.Min(numberOfChapters, Game.episodes[selectedEpisode].chapters);
			// Example: for a middle episode with 3 unlocked chapters, the count is 3 + 2 = 5
			// cards, namely the previous-episode card, the 3 chapters and the next-episode card.
			numberOfCards = numberOfChapters + ((currentEpisode > 1 && currentEpisode < Game.episodes.Count) ? 2 : 1); // add one for first episode card, and 1 more for episode 1 only (no episode 0 card)
			
			firstChapterIndex = Game.episodes[selectedEpisode].prevChapters;
			lastChapterIndex = firstChapterIndex + Game.episodes[selectedEpisode].chapters - 1;
		}
		#endregion

		/// Create prefabs for each chapter
		if(chapters != null)
		{
			// If the card count is unchanged, the existing cards are kept. A change in content
			// alone does not cause a rebuild.
			if(numberOfCards == chapters.Count)
			{
				return;
			}
			foreach(GameObject card in chapters)
			{
				Destroy(card);
			}
		}

		TextAsset chaptersText;
		if (!GetChaptersTextFile(out chaptersText))
		{
			return;
		}

		// The episode card must be inserted before the chapter cards because they are placed at
		// startIndex onward, and list inserts need contiguous indexes.
		chapters = new List<GameObject>(numberOfChapters);
		int startIndex = 0;
		if (currentEpisode > 1)
		{
			// Add one (the first) extra card that says which episode.
			// Episode 1 does not have the first card.
			CreateEpisodeCard(startIndex, currentEpisode-1);
			++startIndex;
		}

		CreateChapterCards(chaptersText, firstChapterIndex, startIndex);

		if(allEpisodes)
		{
			// Chapter numbers start at 1 and card indexes start at 0.
			curIdx = Mathf.Clamp(currentChapter - 1, 0, lastChapterIndex);
		}
		else
		{
			if (selectedEpisode != Game.GetEpisode(currentChapter))
			{
				// If player selected an episode that doesn't fall into the Game.CurrentChapter's episode, and if this is not the first episode (which doesn't have an episode card),
				// select the episode card on the game chapter card.
				curIdx = (currentEpisode < Game.episodes.Count) ? chapters.Count : 1;
			}
			else
			{
				curIdx = (currentChapter - firstChapterIndex - 1) + startIndex;
			}

			// Add the last (end episode) card, unless this is the last episode
			if (currentEpisode < Game.episodes.Count)
			{
				CreateEpisodeCard(chapters.Count, currentEpisode+1);
			}
		}

		// The second clamp is a no-op after the first one, which keeps the index on a card.
		curIdx = Mathf.Clamp(curIdx, 0, chapters.Count - 1);
		curIdx = Mathf.Clamp(curIdx, 0, curIdx);
		// oldPos is synced with curPos so the next FixedUpdate does not read the jump as a
		// velocity.
		curPos = oldPos = -curIdx;
		
		if( Game.CurrentUserInteraction == UserInteractionType.CONSOLE )
		{
			if( ConsoleController.Instance != null )
			{
				if ( buttonToHighlight == null )
				{
					buttonToHighlight = chapters[curIdx].transform.GetComponentInChildren<ConsoleButton>();
				}
                ConsoleController.Instance.HighlightMenuButton(buttonToHighlight);
			}
		}
	}

	private void CreateChapterCards(TextAsset chaptersText, int firstChapterIndex, int startIndex)
	{
		ConsoleButton playButton = null;
		ConsoleButton continueGameButton = null;
		bool hasPlayedGameBefore = Game.HasPlayedBefore;
		string[] chapterLines = chaptersText.text.Split('\n');

		// i is the card index and j is the zero-based line in the chapters file. They differ by
		// startIndex and firstChapterIndex.
		for(int i = startIndex, j = firstChapterIndex; i < numberOfChapters + startIndex; ++i, j++)
		{
			// Split the chapter data into number i
			string[] data = chapterLines[j].Trim().Split(';');
			
			if(data.Length < 5)
			{
				// An empty slot keeps the card indexes; Update skips it.
				chapters.Insert(i, null);
				consoleButtons[i] = new List<ConsoleButton>();
				continue;
			}
			chapters.Insert(i, Instantiate(chapterPrefab));
			chapters[i].transform.parent = transform;
			chapters[i].transform.localPosition = new Vector3((i + curPos) * SPACING, 0, 0);
			
			consoleButtons[i] = new List<ConsoleButton>();
			
			foreach(Transform child in chapters[i].gameObject.transform)
			{
				if(child.gameObject.name == "image")
				{
					child.GetComponent<Renderer>().material.mainTexture = (Texture2D) Resources.Load(data[1]); 
				}
				else if(child.gameObject.name == "card")
				{
					// The card width is captured here for the SPACING calculation in Update.
					this.CARD_SCALE = child.transform.localScale.x;
				}
				else if(child.gameObject.name == "title")
				{
					child.GetComponent<TextMesh>().text = data[0];
				}
				else if (child.gameObject.name == "description")
				{
					TextMesh description = child.GetComponent<TextMesh> ();
					if (description)
					{
						description.text = data [4];

						float fontScale = MAX_WIDTH * (1.0f / Game.GetSelectedLanguageInfo().fontMultiplier) * (1.0f / Game.HD_FONT_CHARACTER_SIZE);
						description.text = HelperFuncs.LineSplit (description.text, description, fontScale * CHAR_TO_SCREEN_TRANSLATION);
					}
				}
			}

			// On the player's current chapter, a restart button and a continue button are placed
			// instead of a single start button. The continue button becomes the default console
			// highlight.
			if(hasPlayedGameBefore && Game.CurrentChapter == j + 1)
			{
				GameObject restartButton = Instantiate(chapterRestartButtonPrefab);
				restartButton.transform.parent =  chapters[i].gameObject.transform;
				restartButton.transform.localPosition = chapterRestartButtonPrefab.transform.localPosition;
				ClickableStartChapter restartChapter = restartButton.gameObject.GetComponent<ClickableStartChapter>();
				restartChapter.levelName = data[2];
				restartChapter.gameTime = (data[3] == "past") ? WarpController.GameTime.PAST : WarpController.GameTime.FUTURE;
				restartChapter.chapterNumber = j+1;
				ConsoleButton cb = restartButton.GetComponent<ConsoleButton>();
				HelperFuncs.Assert(this, cb != null, "Missing ConsoleButton script on a start button!");
                consoleButtons[i].Add(cb);
                playButton = cb;
                restartButton.gameObject.name = "button_restart";
				
				GameObject continueButton = Instantiate(chapterContinueButtonPrefab);
				continueButton.transform.parent = chapters[i].gameObject.transform;
				continueButton.transform.localPosition = chapterContinueButtonPrefab.transform.localPosition;
				continueGameButton = continueButton.GetComponent<ConsoleButton>();
				HelperFuncs.Assert(this, continueGameButton != null, "Missing ConsoleButton script on continue button!");
				consoleButtons[i].Add(continueGameButton);
				continueButton.gameObject.name = "button_continue";
			}
			else
			{
				GameObject playButtonGO = Instantiate(chapterStartButtonPrefab);
				playButtonGO.transform.parent = chapters[i].gameObject.transform;
				playButtonGO.transform.localPosition = chapterStartButtonPrefab.transform.localPosition;
				ClickableStartChapter startChapter = playButtonGO.gameObject.GetComponent<ClickableStartChapter>();
				startChapter.levelName = data[2];
				startChapter.gameTime = (data[3] == "past") ? WarpController.GameTime.PAST : WarpController.GameTime.FUTURE;
                startChapter.chapterNumber = j+1;
                ConsoleButton cb = playButtonGO.GetComponent<ConsoleButton>();

                HelperFuncs.Assert(this, cb != null, "Missing ConsoleButton script on a start button!");
				consoleButtons[i].Add(cb);
				playButtonGO.gameObject.name = "button_start";
			}
		}
		
		buttonToHighlight = (continueGameButton != null) ? continueGameButton : playButton;
	}

	private void CreateEpisodeCard(int index, int episodeNumber)
	{
		Episode episode;
		// Convert episode number into an Episode enum value
		if (System.Enum.IsDefined(typeof(Episode), episodeNumber))
		{
			episode = (Episode)System.Enum.ToObject(typeof(Episode), episodeNumber);
		}
		else
		{
			Debug.LogError("Error: Unable to find episode nr." + episodeNumber + ". (" + GetType() + ")");
			return;
		}

		chapters.Insert(index, Instantiate(chapterEpisodePrefab));
		chapters[index].transform.parent = transform;
		chapters[index].transform.localPosition = new Vector3((index + curPos) * SPACING, 0, 0);
		
		consoleButtons[index] = new List<ConsoleButton>();

		foreach (Transform child in chapters[index].gameObject.transform)
		{
			if (child.gameObject.name == "title")
			{
				child.GetComponent<TextMesh>().text = Game.episodes[episode].name;
			}
			else if (child.gameObject.name == "description")
			{
				string description = "Tap 'Go' to play " + Game.episodes[episode].name + ".";
				TextMesh descriptionTM = child.GetComponent<TextMesh> ();
				if (descriptionTM)
				{
					float fontScale = MAX_WIDTH * (1.0f / Game.GetSelectedLanguageInfo().fontMultiplier) * (1.0f / Game.HD_FONT_CHARACTER_SIZE);
					descriptionTM.text = HelperFuncs.LineSplit (description, descriptionTM, fontScale * CHAR_TO_SCREEN_TRANSLATION);
				}
			}
			else if(child.gameObject.name == "button_episode_card")
			{
				ConsoleButton cb = child.gameObject.AddComponent<ConsoleButton>();
				HelperFuncs.Assert(this, cb != null, "Missing ConsoleButton script on button_episode_card button!");
				consoleButtons[index].Add(cb);
			}
		}

		ClickableEpisodeSelect clickableEpisode = chapters[index].GetComponentInChildren<ClickableEpisodeSelect>();
		HelperFuncs.Assert(this, clickableEpisode != null, "Unable to find retrieve ClickableEpisodeSelect");
		if (clickableEpisode)
		{
			clickableEpisode.episodeToLoad = episode;
		}
	}

	/// <summary>
	/// Gets the button to highlight.
	/// This is called when this chapter selection is opened. It returns a button, so 
	/// that on console it can highlight it. 
	/// This is helpful on first episode, where (besides previous chapter) there's a 
	/// "continue" button in front of us, and even though console left-right buttons
	/// change the "selection", we don't know with which button it matches. 
	/// So, to determine the button to match, we first determine if this chapter selection is for all episodes
	/// or a specific episode. Then, we check if it's the same as the current chapter, and if so, it must
	/// be the "continue" button. If not, it's different, so we take the appropriate "start chapter" button,
	/// depending on the episode we're currently in. 
	/// </summary>
	/// <returns>The button to highlight.</returns>
	public ConsoleButton GetButtonToHighlight()
	{
		string buttonName = string.Empty;
		// If we're on the current chapter, highlight continue button (a card after the first
		// episode's starts with the previous episode's card)
		if (Game.HasPlayedBefore && (allEpisodes && curIdx == Game.CurrentChapter - 1 ||
			curIdx + Game.episodes[episode].prevChapters - (Game.episodes[episode].episodeNumber > 1 ? 1 : 0) == Game.CurrentChapter - 1))
		{
			buttonName = "button_continue";
		}
		// If we're currently in all episodes view, highlight the start chapter button.
		else if (allEpisodes)
		{
			buttonName = "button_start";
		}
		// If we're in Episode view, and the current selected card is 
		// not the current chapter, highlight the corresponding "start chapter" button with the...
		// EDGE CASE: Episode 1 highlights start chapter unless it's the last card (extra for starting 2nd episode)
		// EDGE CASE: Episode 2 highlights start chapter button unless it's the first card (extra for return to 1st episode)
		else if (episode == Episode.EPISODE_ONE && curIdx < numberOfCards - 1 ||
				 episode == Episode.EPISODE_TWO && curIdx != 0)
		{
			buttonName = "button_start";
		}
		// Else, means we're at the first or last card, in which case 
		// highlight the button_episode_card button, which will move us to the appropriate episode card
		else
		{
			buttonName = "button_episode_card";
		}

		// Throws if no child has the chosen name, because the asserts do not stop execution on the
		// next line.
		Transform buttonTransform = chapters[curIdx].transform.FindChild(buttonName);
		HelperFuncs.Assert(this, buttonTransform != null, "Unable to find a button to highlight");
		ConsoleButton button = buttonTransform.GetComponent<ConsoleButton>();
		HelperFuncs.Assert(this, button != null, "Unable to find a ConsoleButton script on the button to highlight");
		return button;
	}

	private bool GetChaptersTextFile(out TextAsset chaptersText)
	{
		string chaptersTextPath = "chapters_" + Game.GetSelectedLanguageInfo().code;
		// The chapter data is picked by the language code, for example "chapters_en". A missing
		// file disables this whole selector.
		chaptersText = Resources.Load(chaptersTextPath) as TextAsset;
		if(chaptersText == null)
		{
			Debug.LogError("Error: Unable to locate the \"" + chaptersTextPath + "\" file. (" + GetType() + ")");
			gameObject.SetActive(false);
			
			return false;
		}

		return true;
	}

    public override bool Select()
    {
        return true;
    }
    
	public override void Scroll(Vector2 fingerPos)
	{
		isScrolling = true;
		float screenWidth = Camera.main.pixelRect.width;
		
		float halfWidthScreenSpace = Camera.main.orthographicSize*Camera.main.aspect/2.0f;
		// Converts finger pixels to card units. It uses half the visible world width per screen
		// width, corrected for this object's scale, with a 10% boost.
		float normalizationFactor = halfWidthScreenSpace / screenWidth / transform.localScale.x;
		curPos += fingerPos.x*normalizationFactor*1.1f;
    }
	
	public override void Release()
	{
		isScrolling = false;
	}
	
	// Debug draw function
	public void OnDrawGizmos()
	{
		// Draw target position
		Gizmos.color = Color.green;
		Gizmos.DrawLine(new Vector3(0,-4,30), new Vector3(0, -6, 30));
		
		// Draw direction vector
		Gizmos.DrawLine(new Vector3(0, -5, 30), new Vector3(curVel*10, -5, 30));
	}
}
