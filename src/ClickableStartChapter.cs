/*
 * Drives a chapter-select button. Selecting it either starts the chapter at once or opens a yes/no
 * confirm window whose buttons call back into OnYesClick or OnNoClick. Start finds the PC or
 * non-PC chapter selector according to Game.CHAPTER_SELECTION_TYPE, and the later branches check
 * the same setting to pick which selector to use. Select must run before either handler: it saves
 * the console's highlighted button and menu button list and clears them from the controller. The
 * handlers then unhook the window callbacks, give the saved buttons back to the controller and
 * restore the highlight.
 */
using UnityEngine;
using System.Collections.Generic;

public class ClickableStartChapter : ClickableObject
{
	// Chapter that this button will load
	public int chapterNumber;	// Given us the chance to keep the transforms instead of the levelNames
	/// <summary>
	/// Stored as CURRENT_LEVEL on the non-PC path; the PC path never reads it.
	/// </summary>
	public string levelName = string.Empty;	// Level that this button should load!
	/// <summary>
	/// Saved under GAME_TIME as its integer enum value.
	/// </summary>
	public WarpController.GameTime gameTime;
	/// <summary>
	/// Instanced under this button's parent on the non-PC path; when it is null there, Select
	/// starts the chapter without asking.
	/// </summary>
	public Transform confirmWindowPrefab;
	/// <summary>
	/// Parented to the scene object named "level" rather than to this button.
	/// </summary>
	public Transform confirmWindowPrefabPC;

	/// <summary>
	/// The open confirm window, or null when none is open; ConsoleUpdate sends a cancel press to
	/// OnNoClick only while it is set.
	/// </summary>
	private Transform confirmWindow;
	private Transform noButton;
	private Transform yesButton;
	/// <summary>
	/// Console highlight saved in Select and restored after the window closes.
	/// </summary>
	private ConsoleButton lastMenuButton;

	private ChapterSelector chapterSelect;
	private ChapterSelectorPC chapterSelectPC;
	private ClickableGenericButton noButtonScript;
	private ClickableGenericButton yesButtonScript;

	/// <summary>
	/// Console menu buttons taken from the controller in Select; they are registered again and the
	/// list is cleared when the window closes.
	/// </summary>
	private List<ConsoleButton> menuButtons;


	protected override void Start()
	{
		if (Game.CHAPTER_SELECTION_TYPE == ChapterSelectionType.PC)
		{
			chapterSelectPC = FindObjectOfType<ChapterSelectorPC>();
			HelperFuncs.Assert(this, chapterSelectPC != null, "chapterSelectPC is null");
		}
		else
		{
			chapterSelect = FindObjectOfType<ChapterSelector>();
			HelperFuncs.Assert(this, chapterSelect != null, "chapterSelect is null");
		}
	}


	public override void OnDestroy()
	{
		base.OnDestroy();
	}


	protected override void ConsoleUpdate()
	{
		if (ConsoleController.Instance && ConsoleController.Instance.Rewired.CancelUp)
		{
			if (confirmWindow != null)
				OnNoClick();
		}
	}


	public void OnYesClick()
	{
		// Unhooking first means the window's buttons can no longer call either handler.
		ClearButtonListeners();
		
		if (Game.CHAPTER_SELECTION_TYPE == ChapterSelectionType.PC)
		{
			// RESET OF THE GAME!!!!
			if (confirmWindow != null)
				Destroy (confirmWindow.gameObject);

			if (ConsoleController.Instance)
			{
				foreach (ConsoleButton menuButton in menuButtons)
					menuButton.RegisterToController();
				menuButtons.Clear();
			}

			// On the PC path the selector does the reset and load; this button's chapter, level
			// and time fields are not passed to it.
			chapterSelectPC.OnResetAndLoadChapter();
			
			if (Game.IsAConsoleVersion && ConsoleController.Instance)
				ConsoleController.Instance.HighlightMenuButton(lastMenuButton);
		}
		else
		{
			// Reset the game!!
			chapterSelect.IsLoadingChapter = true;
			PersistentData.ResetGame();
			
			// Store the current widget selections in the persistent data
			PersistentData.SetInt(PersistentData.CURRENT_CHAPTER, chapterNumber);
			PersistentData.SetString(PersistentData.CURRENT_LEVEL, levelName);
			PersistentData.SetInt(PersistentData.GAME_TIME, (int)gameTime);
			// Requires a MenuLevelManager on Camera.main; the game root scene is loaded rather
			// than levelName directly.
			Camera.main.GetComponent<MenuLevelManager>().LoadNewLevel(Game.GAME_ROOT_SCENE_NAME, false);
		}
	}

	public void OnNoClick()
	{
		ClearButtonListeners();
		// confirmWindow is null when Select started the chapter directly, so the destroy is
		// guarded.
		if (confirmWindow != null)
			Destroy(confirmWindow.gameObject);

		if (Game.CHAPTER_SELECTION_TYPE == ChapterSelectionType.PC)
		{
			chapterSelectPC.IsEnabled = true;
		}
		else
		{
			// Undoes Select's hiding: renderers and colliders under the parent come back on, and
			// so does the swipe collider.
			SetActive(true, transform.parent);
			SetSwipingActive(true);
		}

		if (ConsoleController.Instance)
		{
			// Clearing after registering keeps the same buttons from being registered again on a
			// later close.
			foreach (ConsoleButton menuButton in menuButtons)
				menuButton.RegisterToController();
			menuButtons.Clear();
			
			if (Game.IsUsingConsole && ConsoleController.Instance)
				ConsoleController.Instance.HighlightMenuButton(lastMenuButton);
		}
	}


	/// <summary>
	/// Recursively sets every Renderer and Collider under t, at any depth, but not those on t
	/// itself; the GameObjects themselves stay active.
	/// </summary>
	private void SetActive(bool active, Transform t)
	{
		foreach (Transform child in t)
		{
			if (child.GetComponent<Renderer>() != null)
				child.GetComponent<Renderer>().enabled = active;

			if (child.GetComponent<Collider>() != null)
				child.GetComponent<Collider>().enabled = active;

			if (child.childCount > 0)
				SetActive(active, child);
		}
	}


	/// <summary>
	/// Drops the handlers and references for each side; a side whose script was never found is
	/// skipped.
	/// </summary>
	private void ClearButtonListeners()
	{
		if (yesButtonScript != null)
		{
			yesButtonScript.onClickedCallback -= OnYesClick;
			yesButtonScript = null;
			yesButton = null;
		}

		if (noButtonScript != null)
		{
			noButtonScript.onClickedCallback -= OnNoClick;
			noButtonScript = null;
			noButton = null;
		}
	}

	/// <summary>
	/// Acts on the collider of the grandparent, not the parent; nothing happens when it has none.
	/// </summary>
	private void SetSwipingActive(bool active)
	{
		Collider buttonCollider = transform.parent.parent.GetComponent<Collider>();
		if (buttonCollider != null)
			buttonCollider.enabled = active;
	}


	public override bool Select()
	{
		if (ConsoleController.Instance)
		{
			// NOTE! This block of code needs to come before transform.parent.Find!!
			lastMenuButton = ConsoleController.Instance.SelectedMenuButton;
			menuButtons = ConsoleController.Instance.MenuButtons;
			ConsoleController.Instance.ClearMenuButtons();
		}

		// No need for confirm window on playpen mode
		if (PersistentData.GetInt(PersistentData.CURRENT_CHAPTER) == 0)
		{
			OnYesClick();
		}
		else if (Game.CHAPTER_SELECTION_TYPE == ChapterSelectionType.PC)
		{
			// Refuses with false while the PC selector is disabled; it is disabled just below and
			// re-enabled by OnNoClick.
			if (chapterSelectPC.IsEnabled == false)
				return false;
				
			chapterSelectPC.IsEnabled = false;
			HelperFuncs.Assert(this, confirmWindowPrefabPC != null, "confirmWindowPrefabPC is null");
			confirmWindow = Instantiate(confirmWindowPrefabPC);

			GameObject level = GameObject.Find ("level");
			HelperFuncs.Assert(this, level != null, "level gameobject is null");
			confirmWindow.parent = level.transform;

			noButton = confirmWindow.FindChild("button_no");
			if (noButton != null)
			{
				noButtonScript = noButton.GetComponent<ClickableGenericButton>();
				if (noButtonScript != null)
					noButtonScript.onClickedCallback += OnNoClick;

				ButtonAutoScale noButtonAutoScaler = noButton.GetComponent<ButtonAutoScale>();
				if (noButtonAutoScaler != null)
					noButtonAutoScaler.ReScaleOnStart();
			}
		
			yesButton = confirmWindow.FindChild("button_yes");
			if (yesButton != null)
			{
				yesButtonScript = yesButton.GetComponent<ClickableGenericButton>();
				if (yesButtonScript != null)
					yesButtonScript.onClickedCallback += OnYesClick;

				ConsoleButton yesButtonConsoleScript = yesButton.GetComponent<ConsoleButton>();
				// On the PC path the highlight only moves to Yes in console mode; the non-PC path
				// below moves it whenever a controller exists.
				if (ConsoleController.Instance && ConsoleController.Instance.IsInConsoleMode && yesButtonConsoleScript != null)
					ConsoleController.Instance.HighlightMenuButton(yesButtonConsoleScript);

				ButtonAutoScale yesButtonAutoScaler = yesButton.GetComponent<ButtonAutoScale>();
				if (yesButtonAutoScaler != null)
					yesButtonAutoScaler.ReScaleOnStart();
			}
		}
		else if (confirmWindowPrefab != null)
		{
			// Just deactivate the chapter selector
			SetActive(false, transform.parent);
			// OnNoClick turns this collider and the hidden children back on.
			SetSwipingActive(false);

			HelperFuncs.Assert(this, confirmWindowPrefab != null, "confirmWindowPrefab is null");
			confirmWindow = Instantiate(confirmWindowPrefab);
			// Placed at the parent's origin, over the chapter visuals hidden just above.
			confirmWindow.parent = transform.parent;
			confirmWindow.localPosition = Vector3.zero;

			noButton = confirmWindow.FindChild("button_no");
			if (noButton != null)
			{
				noButtonScript = noButton.GetComponent<ClickableGenericButton>();
				if (noButtonScript != null)
					noButtonScript.onClickedCallback += OnNoClick;

				ButtonAutoScale noButtonAutoScaler = noButton.GetComponent<ButtonAutoScale>();
				if (noButtonAutoScaler != null)
					noButtonAutoScaler.ReScaleOnStart();
			}
			
			yesButton = confirmWindow.FindChild("button_yes");
			if (yesButton != null)
			{
				yesButtonScript = yesButton.GetComponent<ClickableGenericButton>();
				if (yesButtonScript != null)
					yesButtonScript.onClickedCallback += OnYesClick;

				ConsoleButton yesButtonConsoleScript = yesButton.GetComponent<ConsoleButton>();
				if (ConsoleController.Instance && yesButtonConsoleScript != null)
					ConsoleController.Instance.HighlightMenuButton(yesButtonConsoleScript);

				ButtonAutoScale yesButtonAutoScaler = yesButton.GetComponent<ButtonAutoScale>();
				if (yesButtonAutoScaler != null)
					yesButtonAutoScaler.ReScaleOnStart();
			}

			// The confirm window reuses the material of the chapter's own image.
			Renderer confirmWindowRenderer = confirmWindow.FindChild("image").GetComponent<Renderer>();
			Renderer parentWindowRenderer = transform.parent.FindChild("image").GetComponent<Renderer>();
			if (confirmWindowRenderer != null && parentWindowRenderer != null)
				confirmWindowRenderer.material = parentWindowRenderer.material;
		}
		else
			OnYesClick();

		// Every path returns true except the refused PC case.
		return true;
	}

	public override void Scroll(Vector2 fingerPos)
	{
	}
}
