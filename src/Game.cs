/*
 * Holds the game's build-wide settings and shared static state, and runs the startup that picks
 * input, screen layout, unlocks and the saved language. A single Game object's Awake sets the
 * analytics and store keys, the interaction type and LAYOUT from VERSION and the screen. Start
 * then seeds chapter and episode unlocks in PersistentData and restores the language. Chapters are
 * numbered across all episodes: UnlockEpisode, UnlockChapter, GetEpisode and GetUnlockedChapters
 * map a global chapter number to one per-episode PersistentData key. Each UnlockChapter call is
 * passed on to the iCloud and Steam cloud controllers, and each stored change raises
 * onUnlockedChaptersChange.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public enum GameType {
	FULL_GAME,
	EPISODIC
}

public enum ChapterSelectionType {
	MERGED,
	MERGED_NUMBERS,
	PC,
	MOBILE,
	SEPERATED
}

/// <summary>
/// Lives on one persistent scene object for its Unity callbacks; almost all state is static, so the
/// rest of the game reads it without a reference to this component.
/// </summary>
public class Game : MonoBehaviour {
	/// <summary>
	/// Static description of one episode. prevChapters and chapters give its slice of the global
	/// chapter numbers, prevChapters+1 through prevChapters+chapters, so Episode Two's 5 and 5
	/// cover chapters 6 to 10. In this class only UnlockEpisode changes unlocked.
	/// </summary>
	public class EpisodeInfo {
		public string sku;
		public string name;
		public string description;

		public int episodeNumber;
		public int chapters;
		public int prevChapters;

		public bool unlocked;

		public string titleScene;
		public string montageScene;
		public string chaptersScene;
	}

	/// <summary>
	/// Serializable so Unity can serialize it. GetSelectedLanguageInfo looks entries up by the
	/// lowercased GameLanguage name, so each key in languages must equal its enum member's name in
	/// lower case.
	/// </summary>
	[Serializable]
	public class LanguageInfo {
		public string name;
		public GameLanguage language;
		public string code;

		public string font;
		public float fontMultiplier;
		public string material;

		public float chapterTitleCharacterSize;

		public string chapterTitleFont;
		public string chapterTitleMaterial;

		public float chapterTitleNumberCharacterSize;
		
		public string chapterTitleNumberFont;
		public string chapterTitleNumberMaterial;

		public float lineSpacing;
		public float charTime;
	}

	/// <summary>
	/// Raised by UnlockChapter with the episode whose stored chapter count it just wrote. Being
	/// static, it would keep its subscribers across scenes, which is why OnDestroy sets it to null.
	/// </summary>
	public static event Action<Episode> onUnlockedChaptersChange;
	
	public static readonly EncryptionMode ENCRYPTION_MODE = EncryptionMode.AES; // The encryption mode to use in the game data files.

	public static readonly VersionType VERSION = VersionType.PC; // The store that the build is built for.
	public static readonly GameType GAME_TYPE = GameType.FULL_GAME;
	public static ChapterSelectionType CHAPTER_SELECTION_TYPE = ChapterSelectionType.PC;

	public static SplashScreens SPLASH_TYPE;

	public static readonly bool DEBUG_BUILD = false; // Whether or not this is a debug build.
	public static readonly bool STEAM_BUILD = false; // Whether or not this is a Steam build.
	public static readonly bool DISABLE_SAVING = false; // Whether or not saving in the game is disabled.
	public static bool DISABLE_VOICE_SOUNDS = false; // Whether or not to disable voice sounds.
	public static readonly bool DISABLE_VOICE_SOUNDS_BUTTON = false; // Whether or not to disable the voice sounds button
	public static readonly bool DISABLE_EMOTION_SOUNDS = false; // Whether or not to disable the emotion sound controller.
	public static readonly bool CLEAR_PLAYERPREFS_AT_START = false; //Whether or not to clear the PlayerPrefs when starting the game.
	public static readonly bool UNLOCK_ALL_CHAPTERS_AND_EPISODES = false; // Whether or not to unlock all chapters and episodes at startup.
	public static bool VIDEO_RECORDING_BUILD = false; // When on disables a couple of UI elements in the game for video recording purposes.

	public static readonly uint STEAM_APP_ID = 0; // The steam app ID to use for the build.
	public static readonly float HD_FONT_CHARACTER_SIZE = 0.3333f; // The font character size in the game.
	public static readonly string PC_TITLE_SCENE = "pc_title";
	public static readonly string PC_CHAPTERS_SCENE = "pc_chapters";
	public static readonly string MERGED_TITLE_SCENE = "merged_title";
	public static readonly string MERGED_CHAPTERS_SCENE = "merged_chapters";
	public static readonly string EPISODES_SCENE = "episodes";
	public static readonly string TOMATO = "REPLACE_WITH_32_CHAR_SECRET_KEY!"; //The shared secret for encryption.
	public static readonly string MORE_GAMES_URL = "http://moregames.example/cross/ajax.php";
	public static readonly string PREORDER_SKU = "tsa_e2_preorder"; // The product SKU for the preorder bonus.
	public static readonly string GAME_ROOT_SCENE_NAME = "game_level_root"; // The scene in the game scenes that is the root.
	public static readonly string PC_PREFIX = "pc_";

	/// <summary>
	/// Compared in Awake against Screen.height / Screen.dpi. A 1080 pixel tall screen at 440 dpi is
	/// about 2.45 inches, which is under 5 and does not count as a tablet.
	/// </summary>
	private static readonly float TABLET_THRESHOLD = 5; // Sets the threshold for when the game decides its on a tablet in inch.
	/// <summary>
	/// Compared in Awake against width / height. A 2048x1536 screen gives 1.33, which is below 1.5,
	/// so it is laid out as a tablet before its physical size is even checked.
	/// </summary>
	private static readonly float TABLET_PHONE_ASPECT_THRESHOLD = 1.5f; // Sets the threshold for the aspect that tells us whether the game is on a tablet or phone.

	public static readonly string bundleID = "dk.lorvario.win.thesilentage";
	public static readonly string bundleIDScriptPath = "Assets/scripts/GameBundleID.cs";
	public static readonly string bundleVersionScriptPath = "Assets/scripts/GameBundleVersion.cs";
	public static readonly string androidBundleID = "dk.lorvario.android.thesilentage";
	public static readonly string androidThumbstarBundleID = "dk.lorvario.android.thumbstar.thesilentage";
	public static readonly string amazonBundleID = "dk.lorvario.amazon.thesilentage";
	public static readonly string blackberryBundleID = "dk.lorvario.blackberry.thesilentage";
	public static readonly string iosBundleID = "dk.lorvario.ios.thesilentage";
	public static readonly string tvosBundleID = "dk.lorvario.tvos.thesilentage";
	public static readonly string wp8BundleID = "dk.lorvario.wp8.thesilentage";
	public static readonly string winStoreBundleID = "dk.lorvario.winstore.thesilentage";
	public static readonly string webBundleID = "dk.lorvario.web.thesilentage";
	public static readonly string osxBundleID = "dk.lorvario.osx.thesilentage";
	public static readonly string linuxBundleID = "dk.lorvario.linux.thesilentage";
	public static readonly string windowsBundleID = "dk.lorvario.win.thesilentage";
	public static readonly string bundleVersion = "2.1";
	
	/// <summary>
	/// Assigned only in Awake from VERSION, and left null on versions whose case there sets no key.
	/// STORE_KEY below is set only for ANDROID.
	/// </summary>
	public static string FLURRY_KEY { get; private set; }

	public static string STORE_KEY { get; private set; }

	/// <summary>
	/// Set once in Awake. Code that reads it before this component's Awake gets the LayoutType
	/// default value.
	/// </summary>
	public static LayoutType LAYOUT { get; private set; }

	// Returns true if this is the PC version of the game.
	public static bool IsAPCVersion {
		get { return VERSION == VersionType.PC; }
	}

	// Returns true if this is a console version of the game.
	public static bool IsAConsoleVersion {
		// OUYA counts here as a console version, while Awake starts it with TOUCH interaction. So
		// this property and CurrentUserInteraction can disagree for that build.
		get { return VERSION == VersionType.XBOX || VERSION == VersionType.PLAYSTATION || VERSION == VersionType.OUYA; }
	}

	// The episodes that are available in the game.
	public static Dictionary<Episode,EpisodeInfo> episodes = new Dictionary<Episode, EpisodeInfo>() {
		{Episode.EPISODE_ONE, new EpisodeInfo()
			{
				sku = string.Empty,
				name = "Episode One",
				description = string.Empty,
				episodeNumber = 1,
				chapters = 5,
				prevChapters = 0,
				unlocked = true,
				titleScene = "ep1_title",
				montageScene = string.Empty,
				chaptersScene = "ep1_chapters"
			}
		},
		{Episode.EPISODE_TWO, new EpisodeInfo()
			{
				sku = "tsa_e2_purchase",
				name = "Episode Two",
				description = "The second and final chapter of Joe's adventure",
				episodeNumber = 2,
				chapters = 5,
				prevChapters = 5,
				unlocked = false,
				titleScene = "ep2_title",
				montageScene = "ep2_montage",
				chaptersScene = "ep2_chapters"
			}
		}
	};
	
	// The languages available in the game.
	private static Dictionary<string, LanguageInfo> languages = new Dictionary<string, LanguageInfo>() {
		{"english", new LanguageInfo()
			{
				language = GameLanguage.ENGLISH,
				name = "English",
				code = "en",
				font = "font_helvetica_bold_large",
				material = "mat_helvetica_bold_large",
				chapterTitleCharacterSize = 0.3333f,
				chapterTitleFont = "font_mat_silentage_large",
				chapterTitleMaterial = "mat_silentage_large",
				chapterTitleNumberCharacterSize = 0.3333f,
				chapterTitleNumberFont = "font_mat_silentage_large",
				chapterTitleNumberMaterial = "mat_silentage_large",
				fontMultiplier = 1.0f,
				charTime = 0.05f,
				lineSpacing = 1.1f
			}
		},
		{"spanish", new LanguageInfo()
			{
				language = GameLanguage.SPANISH,
				name = "Spanish",
				code = "es",
				font = "font_helvetica_bold_large",
				material = "mat_helvetica_bold_large",
				chapterTitleCharacterSize = 0.3333f,
				chapterTitleFont = "font_helvetica_heavy",
				chapterTitleMaterial = "mat_helvetica_heavy",
				chapterTitleNumberCharacterSize = 0.7f,
				chapterTitleNumberFont = "font_helvetica_bold_large",
				chapterTitleNumberMaterial = "mat_helvetica_bold_large",
				fontMultiplier = 1.0f,
				charTime = 0.05f,
				lineSpacing = 1.1f
			}
		},
		{"german", new LanguageInfo() 
			{
				language = GameLanguage.GERMAN,
				name = "German",
				code = "de",
				font = "font_helvetica_bold_large",
				material = "mat_helvetica_bold_large",
				chapterTitleCharacterSize = 0.3333f,
				chapterTitleFont = "font_helvetica_heavy",
				chapterTitleMaterial = "mat_helvetica_heavy",
				chapterTitleNumberCharacterSize = 0.7f,
				chapterTitleNumberFont = "font_helvetica_bold_large",
				chapterTitleNumberMaterial = "mat_helvetica_bold_large",
				fontMultiplier = 1.0f,
				charTime = 0.05f,
				lineSpacing = 1.1f
			}
		},
		{"russian", new LanguageInfo() 
			{
				language = GameLanguage.RUSSIAN,
				name = "Russian",
				code = "ru",
				font = "font_helvetica_bold_large",
				material = "mat_helvetica_bold_large",
				chapterTitleCharacterSize = 0.9f,
				chapterTitleFont = "Roboto-Bold",
				chapterTitleMaterial = "mat_Roboto-Bold",
				chapterTitleNumberCharacterSize = 0.8f,
				chapterTitleNumberFont = "Roboto-Bold",
				chapterTitleNumberMaterial = "mat_Roboto-Bold",
				fontMultiplier = 1.0f,
				charTime = 0.05f,
				lineSpacing = 1.1f
			}
		},
		{"ukranian", new LanguageInfo() 
			{
				language = GameLanguage.UKRANIAN,
				name = "Ukranian",
				code = "uk",
				font = "font_helvetica_bold_large",
				material = "mat_helvetica_bold_large",
				chapterTitleCharacterSize = 0.9f,
				chapterTitleFont = "Roboto-Bold",
				chapterTitleMaterial = "mat_Roboto-Bold",
				chapterTitleNumberCharacterSize = 0.8f,
				chapterTitleNumberFont = "Roboto-Bold",
				chapterTitleNumberMaterial = "mat_Roboto-Bold",
				fontMultiplier = 1.0f,
				charTime = 0.05f,
				lineSpacing = 1.1f
			}
		},
		{"italian", new LanguageInfo() 
			{
				language = GameLanguage.ITALIAN,
				name = "Italian",
				code = "it",
				font = "font_helvetica_bold_large",
				material = "mat_helvetica_bold_large",
				chapterTitleCharacterSize = 0.3333f,
				chapterTitleFont = "font_mat_silentage_large",
				chapterTitleMaterial = "mat_silentage_large",
				chapterTitleNumberCharacterSize = 0.3333f,
				chapterTitleNumberFont = "font_mat_silentage_large",
				chapterTitleNumberMaterial = "mat_silentage_large",
				fontMultiplier = 1.0f,
				charTime = 0.05f,
				lineSpacing = 1.1f
			}
		},
		{"portuguese", new LanguageInfo() 
			{
				language = GameLanguage.PORTUGUESE,
				name = "Portuguese",
				code = "pt",
				font = "font_helvetica_bold_large",
				material = "mat_helvetica_bold_large",
				chapterTitleCharacterSize = 0.3333f,
				chapterTitleFont = "font_helvetica_heavy",
				chapterTitleMaterial = "mat_helvetica_heavy",
				chapterTitleNumberCharacterSize = 0.7f,
				chapterTitleNumberFont = "font_helvetica_bold_large",
				chapterTitleNumberMaterial = "mat_helvetica_bold_large",
				fontMultiplier = 1.0f,
				charTime = 0.05f,
				lineSpacing = 1.1f
			}
		},
		{"french", new LanguageInfo() 
			{
				language = GameLanguage.FRENCH,
				name = "French",
				code = "fr",
				font = "font_helvetica_bold_large",
				material = "mat_helvetica_bold_large",
				chapterTitleCharacterSize = 0.3333f,
				chapterTitleFont = "font_helvetica_heavy",
				chapterTitleMaterial = "mat_helvetica_heavy",
				chapterTitleNumberCharacterSize = 0.7f,
				chapterTitleNumberFont = "font_helvetica_bold_large",
				chapterTitleNumberMaterial = "mat_helvetica_bold_large",
				fontMultiplier = 1.0f,
				charTime = 0.05f,
				lineSpacing = 1.1f
			}
		},
		{"japanese", new LanguageInfo() 
			{
				language = GameLanguage.JAPANESE,
				name = "Japanese",
				code = "jp",
				font = "font_helvetica_bold_large",
				material = "mat_helvetica_bold_large",
				chapterTitleCharacterSize = 0.3333f,
				chapterTitleFont = "font_mat_silentage_large",
				chapterTitleMaterial = "mat_silentage_large",
				chapterTitleNumberCharacterSize = 0.3333f,
				chapterTitleNumberFont = "font_mat_silentage_large",
				chapterTitleNumberMaterial = "mat_silentage_large",
				fontMultiplier = 1.0f,
				charTime = 0.05f,
				lineSpacing = 1.1f
			}
		},
		{"turkish", new LanguageInfo() 
			{
				language = GameLanguage.TURKISH,
				name = "Turkish",
				code = "tr",
				font = "font_helvetica_bold_large",
				material = "mat_helvetica_bold_large",
				chapterTitleCharacterSize = 0.3333f,
				chapterTitleFont = "font_mat_silentage_large",
				chapterTitleMaterial = "mat_silentage_large",
				chapterTitleNumberCharacterSize = 0.3333f,
				chapterTitleNumberFont = "font_mat_silentage_large",
				chapterTitleNumberMaterial = "mat_silentage_large",
				fontMultiplier = 1.0f,
				charTime = 0.05f,
				lineSpacing = 1.1f
			}
		},
		{"catalan", new LanguageInfo() 
			{
				language = GameLanguage.CATALAN,
				name = "Catalan",
				code = "ca",
				font = "font_helvetica_bold_large",
				material = "mat_helvetica_bold_large",
				chapterTitleCharacterSize = 0.3333f,
				chapterTitleFont = "font_mat_silentage_large",
				chapterTitleMaterial = "mat_silentage_large",
				chapterTitleNumberCharacterSize = 0.3333f,
				chapterTitleNumberFont = "font_mat_silentage_large",
				chapterTitleNumberMaterial = "mat_silentage_large",
				fontMultiplier = 1.0f,
				charTime = 0.05f,
				lineSpacing = 1.1f
			}
		},
		{"brazilian", new LanguageInfo() 
			{
				language = GameLanguage.BRAZILIAN,
				name = "Brazilian",
				code = "br",
				font = "font_helvetica_bold_large",
				material = "mat_helvetica_bold_large",
				chapterTitleCharacterSize = 0.3333f,
				chapterTitleFont = "font_mat_silentage_large",
				chapterTitleMaterial = "mat_silentage_large",
				chapterTitleNumberCharacterSize = 0.3333f,
				chapterTitleNumberFont = "font_mat_silentage_large",
				chapterTitleNumberMaterial = "mat_silentage_large",
				fontMultiplier = 1.0f,
				charTime = 0.05f,
				lineSpacing = 1.1f
			}
		}
	};

	public static HeroController Hero { get; set; } // The currently active hero in the game.
	/// <summary>
	/// Unity's bool conversion on Hero treats a destroyed hero like null, so menu mode also holds
	/// once the hero object is gone. A chapter hero also counts as menu mode.
	/// </summary>
	public static bool IsInMenuMode { get { return !Hero || Hero.IsChapterHero;}} // Determines whether the game is in menu mode or not.

	// Returns true if the game is in cursor mode.
	public static bool IsUsingMouse { 
		get { return currentInteractionType == UserInteractionType.MOUSE; }
	}

	// Returns true if the game is in controller mode.
	public static bool IsUsingConsole { 
		get { return currentInteractionType == UserInteractionType.CONSOLE; }
	}

	// Returns true if the game is in touch mode.
	public static bool IsUsingTouch {
		get { return currentInteractionType == UserInteractionType.TOUCH; }
	}

	// Returns trus if the game is using mouse or a console interaction scheme.
	public static bool IsUsingMouseOrConsole {
		// Touch is the only scheme this returns false for.
		get { return IsUsingMouse || IsUsingConsole; }
	}

	// Returns the currently active user interact type.
	public static UserInteractionType CurrentUserInteraction { 
		get { return currentInteractionType; }
		set {
			// Returning here also skips the button rescale and the ConsoleController update below,
			// so those only run on a real change.
			if(currentInteractionType == value) return; // No need to do anything if the interaction type hasen't changed.
			// When a two-in-one device reports tablet mode, a mouse request is turned into TOUCH.
			// The second equality check stops the rest of the setter from running when the device
			// is already in touch mode.
			if(value == UserInteractionType.MOUSE) { // Make sure it doesn't register a mouse interaction when on a tablet.
				TwoInOneUtil.TwoInOneMode? mode = TwoInOneUtil.Mode;
				if(mode == TwoInOneUtil.TwoInOneMode.Tablet && mode != null) {
					value = UserInteractionType.TOUCH;
					if(currentInteractionType == value) return;
				}
			}
			currentInteractionType = value;
			
			// Every active UserInteractionScaleScript resizes its button for the new scheme.
			// Objects in scenes loaded later are not reached by this call.
			UserInteractionScaleScript[] scripts = FindObjectsOfType<UserInteractionScaleScript>();
			foreach(UserInteractionScaleScript script in scripts) {
				script.UpdateButtonSize(false);
			}
			
			// Keeps ConsoleController's mode in step with the new scheme. It is switched on for
			// CONSOLE and off for MOUSE and TOUCH, and only touched when an instance exists.
			switch(currentInteractionType) {
				case UserInteractionType.CONSOLE:
					if(ConsoleController.Instance) {
						ConsoleController.Instance.IsInConsoleMode = true;
					}
					break;
				case UserInteractionType.MOUSE:
					if(ConsoleController.Instance && ConsoleController.Instance.IsInConsoleMode) {
						ConsoleController.Instance.IsInConsoleMode = false;
					}
					break;
				case UserInteractionType.TOUCH:
					if(ConsoleController.Instance && ConsoleController.Instance.IsInConsoleMode) {
						ConsoleController.Instance.IsInConsoleMode = false;
					}
					break;
				default:
					Debug.LogError("(Game) - Error: Unknown value: " + currentInteractionType.ToString());
					break;
			}
		}
	}

	/// <summary>
	/// Starts at the enum's default member. If Awake requests that same member, the setter's early
	/// return skips the rescale and console update on startup.
	/// </summary>
	private static UserInteractionType currentInteractionType;

	/// <summary>
	/// Until Start reads a saved value or SetSelectedLanguage is called, this holds GameLanguage's
	/// first member. GetSelectedLanguageInfo still looks that member up in languages.
	/// </summary>
	private static GameLanguage LANGUAGE;
	/// <summary>
	/// Set by Start when the saved string names a GameLanguage, and by SetSelectedLanguage.
	/// </summary>
	private static bool hasSelectedALanguage = false;
	
	private void Awake() {
		// Keeps this object, with its Update and OnDestroy, alive across scene loads.
		DontDestroyOnLoad(this.gameObject);

		// Each store build gets its analytics key, and ANDROID also gets its store key. The
		// starting interaction type goes through the CurrentUserInteraction setter, so a
		// two-in-one in tablet mode can still turn a PC's MOUSE into TOUCH.
		switch(VERSION) {
			case VersionType.AMAZON:
				FLURRY_KEY = "FLURRY_API_KEY_AMAZON";
				CurrentUserInteraction = UserInteractionType.TOUCH;
				break;
			case VersionType.ANDROID:
				FLURRY_KEY = "FLURRY_API_KEY_ANDROID";
				STORE_KEY = "GOOGLE_PLAY_LICENSE_KEY";
				CurrentUserInteraction = UserInteractionType.TOUCH;
				break;
			case VersionType.BLACKBERRY:
				FLURRY_KEY = "FLURRY_API_KEY_BLACKBERRY";
				CurrentUserInteraction = UserInteractionType.TOUCH;
				break;
			case VersionType.IOS:
				FLURRY_KEY = "FLURRY_API_KEY_IOS";
				CurrentUserInteraction = UserInteractionType.TOUCH;
				break;
			case VersionType.OUYA:
				CurrentUserInteraction = UserInteractionType.TOUCH;
				break;
			case VersionType.PC:
				CurrentUserInteraction = UserInteractionType.MOUSE;
				break;
			case VersionType.PLAYSTATION:
				CurrentUserInteraction = UserInteractionType.CONSOLE;
				break;
			case VersionType.WP8_PHONE:
				CurrentUserInteraction = UserInteractionType.TOUCH;
				break;
			case VersionType.WP8_STORE:
				CurrentUserInteraction = UserInteractionType.TOUCH;
				break;
			case VersionType.XBOX:
				CurrentUserInteraction = UserInteractionType.CONSOLE;
				break;
			case VersionType.THUMBSTAR:
				FLURRY_KEY = "FLURRY_API_KEY_THUMBSTAR";
				CurrentUserInteraction = UserInteractionType.TOUCH;
				break;
			default:
			FLURRY_KEY = string.Empty;
				CurrentUserInteraction = UserInteractionType.TOUCH;
				break;
		}

		// Width over height, so a portrait screen gives a value below 1 and always passes the
		// aspect test below.
		float aspect = (float)Screen.width/(float)Screen.height;
		float physicalHeight = Screen.height/Screen.dpi;
		// PC builds, the editor and screens that report 0 dpi all use the tablet layout and hide
		// the cursor. The 0 dpi case is caught here, before physicalHeight, which would be
		// infinite, is used.
		if(VERSION == VersionType.PC || Application.isEditor || Screen.dpi == 0.0f) {
			LAYOUT = LayoutType.TABLET;
			Cursor.visible = false;
		} else if(aspect < TABLET_PHONE_ASPECT_THRESHOLD) {
			LAYOUT = LayoutType.TABLET;
		} else if(physicalHeight > TABLET_THRESHOLD) {
			LAYOUT = LayoutType.TABLET;
		} else {
			LAYOUT = LayoutType.PHONE;
		}
		if(DEBUG_BUILD) {
			Debug.Log("(Game) - CHOOSING MODE...\n  Version: " + VERSION.ToString() + "\n  Layout: " + LAYOUT.ToString() + "\n  DPI: " + Screen.dpi + "\n  Height: " + Screen.height + "\n  Aspect: " + aspect + "\n  PhysicalHeight: " + physicalHeight + "\n  PhoneAspectThreshold: " + aspect + " > " + TABLET_PHONE_ASPECT_THRESHOLD + " (" + (aspect > TABLET_PHONE_ASPECT_THRESHOLD) + ")\n  HeightThreshold: " + physicalHeight + " > " + TABLET_THRESHOLD + " (" + (physicalHeight > TABLET_THRESHOLD) + ")");
		}
	}

	/// <summary>
	/// Order matters: prefs are cleared before any unlock reads them, and unlocks are seeded before
	/// the language is restored and the tracker session starts.
	/// </summary>
	public void Start() {
		if(CLEAR_PLAYERPREFS_AT_START) {
			PlayerPrefs.DeleteAll();
		}

		if(UNLOCK_ALL_CHAPTERS_AND_EPISODES) {
			foreach(KeyValuePair<Episode, EpisodeInfo> pair in episodes) {
				// The last global chapter of each episode is unlocked, 0+5 = 5 for Episode One and
				// 5+5 = 10 for Episode Two, then Episode Two itself.
				UnlockChapter(pair.Value.chapters + pair.Value.prevChapters, false);
			}
			UnlockEpisode(Episode.EPISODE_TWO);
		} else {
			// Asks for each episode's first chapter, 1 and 6. UnlockChapter writes only if the
			// stored count is lower, so on a fresh save Episode Two's key becomes 6 while Episode
			// One's stays unwritten, since GetUnlockedChapters already reports 1.
			foreach(KeyValuePair<Episode, EpisodeInfo> pair in episodes) {
				UnlockChapter(pair.Value.prevChapters + 1, false);
			}
			// Restores the Episode Two purchase from the saved flag. Without it the push
			// notification controller is told that nothing was bought.
			if(PersistentData.GetInt(PersistentData.EPISODE_TWO_UNLOCKED) == 1) {
				UnlockEpisode(Episode.EPISODE_TWO);
			} else {
				PushNotificationsController.SendPurchaseStatus(false);
			}
		}


		// The saved name is uppercased because Enum.IsDefined matches names case-sensitively. An
		// empty or unknown string leaves hasSelectedALanguage false and LANGUAGE unchanged.
		string lang = PersistentData.GetString(PersistentData.LANGUAGE);
		lang = lang.ToUpper();
		hasSelectedALanguage = Enum.IsDefined(typeof(GameLanguage), lang);
		if(hasSelectedALanguage) {
			LANGUAGE = (GameLanguage)Enum.Parse(typeof(GameLanguage), lang);
		} else {
			if(DEBUG_BUILD) Debug.Log("(Game) - User has not selected a language.");
		}

		Tracker.StartSession();
	}

	// Handles key input.
	protected void Update () {
		// Debug builds only: Space toggles VIDEO_RECORDING_BUILD, and the cursor is hidden when
		// the toggle is turned on.
		if(Game.DEBUG_BUILD) {
			if(Input.GetKeyUp(KeyCode.Space)) {
				if(!VIDEO_RECORDING_BUILD) {
					if(CursorController.Instance) {
						CursorController.Instance.SwitchCursor(CursorType.HIDDEN);
					}
				}
				VIDEO_RECORDING_BUILD = !VIDEO_RECORDING_BUILD;
			}
		}
	}

	// Called when this gameobject is destroyed.
	protected void OnDestroy() {
		// Drops every subscriber of the static event, since its handlers could belong to objects
		// that no longer exist.
		onUnlockedChaptersChange = null;
	}

	// Unlocks the episode that is suplied in the given parameters.
	public static void UnlockEpisode(Episode episodeToUnlock) {
		string key = string.Empty;
		switch(episodeToUnlock) {
			// Episode One is always available, so nothing is stored or synced for it.
			case Episode.EPISODE_ONE:
				return;
			case Episode.EPISODE_TWO:
				key = PersistentData.EPISODE_TWO_UNLOCKED;
				break;
			default:
				Debug.LogError("(Game) - Error: Unknown episode: " + episodeToUnlock.ToString() + ".");
				return;
		}

		if(DEBUG_BUILD) {
			Debug.Log("(Game) - Unlocking episode " + episodeToUnlock.ToString() + " in PlayerPrefs.");
		}
		// Saved right away so a purchase is kept even if the game stops before another save.
		PersistentData.SetInt(key, 1);
		PersistentData.Save();

		// The in-memory flag is what IsEpisodeUnlocked and UnlockedChapters read for the rest of
		// this session.
		episodes[episodeToUnlock].unlocked = true;
		iCloudController.GetInstance().UnlockEpisode(episodeToUnlock);
		SteamCloudController.UnlockEpisode(episodeToUnlock);

		PushNotificationsController.SendPurchaseStatus(true);

		// Unlocks the last chapter of the previous episode.
		List<Episode> episodesList = HelperFuncs.EnumToList<Episode>();
		// Relies on Episode's declaration order. For Episode Two, Episode One's last chapter (0+5
		// = 5) is unlocked, then Episode Two's first chapter (5+1 = 6), so both chapter selections
		// open at once.
		foreach(Episode episode in episodesList) {
			if(episode < episodeToUnlock) {
				UnlockChapter(episodes[episode].prevChapters + episodes[episode].chapters);
			}
		}
		UnlockChapter(episodes[episodeToUnlock].prevChapters + 1);
	}

	// Unlocks the chapter given in the parameters.
	public static void UnlockChapter(int chapterToUnlock, bool alwaysSave = false) {
		if(DEBUG_BUILD) {
			Debug.Log("(Game) - UnlockChapter("+chapterToUnlock+", "+alwaysSave+")");
		}
		// A number past the last chapter of all episodes is capped to it and forces a write, so 12
		// becomes 10 and is stored even if already reached.
		if(chapterToUnlock > MaxNumberOfChapters) {
			alwaysSave = true;
			chapterToUnlock = MaxNumberOfChapters;
		}

		// The stored count never goes down unless alwaysSave is set. With 8 stored, asking for 7
		// writes nothing and still passes 8 to the cloud controllers, while alwaysSave writes 7 as
		// given.
		Episode episode = GetEpisode(chapterToUnlock);
		int unlockedChapters = GetUnlockedChapters(episode);
		bool shouldWrite = alwaysSave || chapterToUnlock > unlockedChapters;
		if(!alwaysSave) {
			chapterToUnlock = Mathf.Max(chapterToUnlock, unlockedChapters);
		}
		if(shouldWrite) {
			string key = string.Empty;
			switch(episode) {
				case Episode.EPISODE_ONE:
					key = PersistentData.EP_ONE_UNLOCKED_CHAPTERS;
					break;
				case Episode.EPISODE_TWO:
					key = PersistentData.EP_TWO_UNLOCKED_CHAPTERS;
					break;
				default:
					Debug.LogError("Game - Error: Unknown Episode: " + episode.ToString() + ".");
					return;
			}

			if(DEBUG_BUILD) {
				Debug.Log("(Game) - Unlocking chapter " + chapterToUnlock + " in " + episode.ToString() + " (Prev value:" + unlockedChapters + ") in PlayerPrefs.");
			}
			// The value stored is the global chapter number, so Episode Two's key holds values
			// from 6 to 10, not 1 to 5.
			PersistentData.SetInt(key, chapterToUnlock);
			PersistentData.Save();
			Tracker.LogEvent("unlock", "chapter", ""+chapterToUnlock);
			if(onUnlockedChaptersChange != null) onUnlockedChaptersChange(episode);
		}

		// The cloud controllers are called even when nothing was written locally, each getting the
		// resulting chapter and the alwaysSave flag.
		iCloudController.GetInstance().UnlockChapter(episode, chapterToUnlock, alwaysSave);
		SteamCloudController.UnlockChapter(episode, chapterToUnlock, alwaysSave);
	}

	// Returns true if the given episode is unlocked.
	public static bool IsEpisodeUnlocked(Episode episodeToCheck) {
		// Episodes missing from the table report locked instead of throwing.
		if(!episodes.ContainsKey(episodeToCheck)) {
			return false;
		}
		return episodes[episodeToCheck].unlocked;
	}

	// Returns the amount of unlocked chapters in the given episode.
	public static int GetUnlockedChapters(Episode episode) {
		string key = string.Empty;
		switch(episode) {
			case Episode.EPISODE_ONE:
				key = PersistentData.EP_ONE_UNLOCKED_CHAPTERS;
				break;
			case Episode.EPISODE_TWO:
				key = PersistentData.EP_TWO_UNLOCKED_CHAPTERS;
				break;
			default:
				Debug.LogError("(Game) - Error: Unknown Episode: " + episode.ToString() + ".");
				return 0;
		}
		int unlocked = PersistentData.GetInt(key);
		// A stored 0 is treated as 1, so the first chapter always counts as unlocked. This also
		// keeps Start's first-chapter calls for Episode One from writing anything.
		return unlocked == 0 ? 1 : unlocked;
	}

	// Returns the Episode type from the chapter number given as a parameter.
	public static Episode GetEpisode(int chapterNumber) {
		foreach(KeyValuePair<Episode, EpisodeInfo> pair in episodes) {
			// Finds the episode whose range (prevChapters, prevChapters+chapters] holds the
			// number: 7 gives Episode Two because 5 < 7 <= 10.
			if(chapterNumber > pair.Value.prevChapters && chapterNumber <= pair.Value.chapters + pair.Value.prevChapters) {
				return pair.Key;
			}
		}
		// Numbers outside every range, such as 0 or 11, are logged and treated as Episode One.
		Debug.LogError("(Game) - Error: Unable to find the episode number for chapter: " + chapterNumber + ".");
		return Episode.EPISODE_ONE;
	}

	/**
	* Returns true if the persitent data has a saved language.
	**/
	public static bool HasSelectedALanguage() {
		return hasSelectedALanguage;
	}

	/**
	* Returns all the languages in the game, including unsupported ones.
	**/
	public static List<LanguageInfo> GetAllLanguages() {
		// Builds a new list on each call, in the dictionary's enumeration order.
		List<LanguageInfo> languageList = new List<LanguageInfo>();
		foreach(KeyValuePair<string, LanguageInfo> pair in languages) {
			languageList.Add(pair.Value);
		}
		return languageList;
	}

	/**
	* Sets the currently selected langugae for the game.
	* @lang - The language to switch to.
	**/
	public static void SetSelectedLanguage(GameLanguage lang) {
		LANGUAGE = lang;
		hasSelectedALanguage = true;
		// Stored uppercased so that Start's case-sensitive Enum.IsDefined check recognizes it on
		// the next launch.
		PersistentData.SetString(PersistentData.LANGUAGE, lang.ToString().ToUpper());
		// CommentsParser is reset after the new language is set.
		CommentsParser.Reset();
	}

	/**
	* Returns the currently selected language info in the game.
	**/
	public static LanguageInfo GetSelectedLanguageInfo() {
		// GameLanguage.RUSSIAN becomes the key "russian". Any member without a matching lowercase
		// key makes the indexer throw.
		return languages[LANGUAGE.ToString().ToLower()];
	}

	/**
	* Returns the currently selected language in the game.
	**/
	public static GameLanguage GetSelectedLanguage() {
		return LANGUAGE;
	}

	/* STATIC GETTERS */
	public static bool HasPlayedBefore {
		// Reads PlayerPrefs directly with a default of -1, not through PersistentData, so a player
		// counts as having played once any current chapter has been saved.
		get { return PlayerPrefs.GetInt(PersistentData.CURRENT_CHAPTER, -1) != -1; }
	}

	/**
	* Returns the amount of chapters the player has unlocked.
	**/
	public static int UnlockedChapters {
		get {
			// Reads Episode Two's key once that episode is unlocked, giving a global number such
			// as 6 to 10, and Episode One's key otherwise. A missing value still counts as 1.
			string key = IsEpisodeUnlocked(Episode.EPISODE_TWO) ? PersistentData.EP_TWO_UNLOCKED_CHAPTERS : PersistentData.EP_ONE_UNLOCKED_CHAPTERS;
			int unlocked = Mathf.Max(1, PersistentData.GetInt(key));
			return unlocked;
		}
	}

	/**
	* Returns the players current chapter.
	**/
	public static int CurrentChapter {
		get {
			// A saved chapter of 0 becomes 1, and one above the unlocked count is pulled down to
			// it. With 7 saved and 6 unlocked, the result is 6.
			return Mathf.Clamp(PersistentData.GetInt(PersistentData.CURRENT_CHAPTER), 1, UnlockedChapters);
		}
	}

	/// <summary>
	/// Sums every episode's chapter count, 5 + 5 = 10 here. It is recomputed on each read, and
	/// UnlockChapter uses it as the upper cap.
	/// </summary>
	public static int MaxNumberOfChapters {
		get {
			int chapters = 0;
			foreach(EpisodeInfo info in episodes.Values) {
				chapters += info.chapters;
			}
			return chapters;
		}
	}
}
