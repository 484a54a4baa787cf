/*
 * Central store of PlayerPrefs key names plus thin wrappers that read and write saved values. Save
 * and every setter do nothing while Game.DISABLE_SAVING is set, but the getters always read
 * PlayerPrefs, so earlier saved data still comes back. Colors are kept as comma-separated 0–255
 * text under the object name with COLOR appended. ResetGame wipes all preferences while carrying
 * over language, chapter unlocks, current level, voice setting, last promotion id and the episode
 * two unlock.
 */
using System;
using UnityEngine;

public class PersistentData{
	/// <summary>
	/// The numeric values are what PlayerPrefs actually holds, so changing them would misread
	/// states already saved.
	/// </summary>
	public enum State{
		/* All items are being spawned */
		ENABLED = 1,
		/* No items will be spawned */
		DISABLED = -1,
		/* All default items will be spawned */
		DEFAULT = 0
	}
	
	/// <summary>
	/// These strings are the literal PlayerPrefs keys; renaming a value leaves data saved under the
	/// old key unreachable.
	/// </summary>
	public static readonly string EP_ONE_UNLOCKED_CHAPTERS = "UnlockedChapters";
	public static readonly string EP_TWO_UNLOCKED_CHAPTERS = "UnlockedChaptersEPTwo";
	
	public static readonly string CURRENT_CHAPTER = "CurrentChapter";
	public static readonly string CURRENT_LEVEL   = "CurrentLevel";
	public static readonly string GAME_TIME       = "gameTime";
	public static readonly string EPISODE_TWO_UNLOCKED = "tsa_e2_unlocked";
	
	public static readonly string LANGUAGE 		  = "language";
    
	
	public static readonly string CLICKED_OBJECT  = "clickedObject";

	public static readonly string PLAYER_POS      = "PlayerPos";
	public static readonly string PLAYER_HEIGHT   = "PlayerHeight";
	public static readonly string PLAYER_IS_FACING_RIGHT = "PlayerIsFacingRight";

	public static readonly string HERO_SICK_STATUS     = "heroSick";
	public static readonly string HERO_IS_RUNNING      = "heroRunning";
	public static readonly string HERO_HAS_SAVED_DESTINATION = "heroHasSavedDestination";
	public static readonly string HERO_LAST_DESTINATION      = "heroLastDestination";
	public static readonly string HERO_SICK_IS_TRANSITIONING = "heroSickIsTransitioning";
	public static readonly string HERO_SICK_TRANSITIONING_DURATION = "heroSickTransitioningDuration";
	public static readonly string HERO_SICK_TARGET     = "heroSickTarget";
	public static readonly string HERO_LAST_ANIMATION  = "heroLastAnimation";

	public static readonly string TEXTURE_MAP          = "TextureMap";
	/// <summary>
	/// Appended to an object name to form its color key, so an object named lamp stores its color
	/// under lampColor.
	/// </summary>
	public static readonly string COLOR                = "Color";

	public static readonly string CHARACTERS_LAST_SINGLE_ANIMATION = "CharactersLastSingleAnimation";
	public static readonly string CHARACTERS_LAST_LOOP_ANIMATION   = "CharactersLastLoopAnimation";

	public static readonly string DIALOG_CONTROLLER_MESSAGE_OBJ 		  = "DialogControllerMessageObj";
	public static readonly string DIALOG_CONTROLLER_MESSAGE_INV_OBJ 		  = "DialogControllerMessageInvObj";
	public static readonly string DIALOG_CONTROLLER_MESSAGE_IDX 		  = "DialogControllerMessageIdx";
	public static readonly string DIALOG_CONTROLLER_VOICE_IDX 		  	  = "DialogControllerVoiceIdx";
	public static readonly string DIALOG_CONTROLLER_VOICE_FILENAME 		  = "DialogControllerVoiceFilename";
	public static readonly string DIALOG_CONTROLLER_VOICE_DELAY 		  = "DialogControllerVoiceDelay";
	public static readonly string DIALOG_CONTROLLER_MESSAGE_TYPE 		  = "DialogControllerMessageType";
	public static readonly string DIALOG_CONTROLLER_SAVED_COMMANDS        = "DialogControllerSavedCommands";

	public static readonly string DIALOG_COMMENTS_INDEX        = "DialogCommentsParserTextID";
	public static readonly string DIALOG_COMMENTS_LENGTH       = "DialogCommentsParserTextLength";

	public static readonly string INVENTORY_ITEMS 			   = "InventoryItems";

	public static readonly string VOICE_SOUNDS_DISABLED		   = "VoiceSoundsDisabled";

	public static readonly string PROMOTION_LAST_ID			   = "PromotionLastID";
	
	public static void Save(){
		// Flushes pending PlayerPrefs writes to storage; skipped while saving is disabled.
		if(!Game.DISABLE_SAVING){
			PlayerPrefs.Save();
		}
	}

	public static void SetState(string objName, State state){
		if(!Game.DISABLE_SAVING){
			PlayerPrefs.SetInt(objName, (int)state);
		}
	}
	
	public static void SetColor(string objName, Color c){
		if(!Game.DISABLE_SAVING){
			// Each channel in 0–1 is scaled to 0–255 and rounded by Convert.ToInt16; for example,
			// r = 0.5 gives 127.5, which rounds to the even value 128.
			int r = Convert.ToInt16(c.r * 255);
			int g = Convert.ToInt16(c.g * 255);
			int b = Convert.ToInt16(c.b * 255);
			int a = Convert.ToInt16(c.a * 255);
			
			// Stored as text such as 255,128,0,255 in r,g,b,a order; GetColor parses exactly this
			// layout.
			PlayerPrefs.SetString(objName + COLOR, (r+","+g+","+b+","+a));
		}
	}
	
	public static void SetInt(string name, int value){
		if(!Game.DISABLE_SAVING){
			PlayerPrefs.SetInt(name, value);
		}
	}
	
	public static void SetFloat(string name, float value){
		if(!Game.DISABLE_SAVING){
			PlayerPrefs.SetFloat(name, value);
		}
	}

	public static void SetString(string name, string value){
		if(!Game.DISABLE_SAVING){
			PlayerPrefs.SetString(name, value);
		}
	}
	
	/// <summary>
	/// PlayerPrefs.GetInt returns 0 for a missing key, so an object with no saved state reads back
	/// as DEFAULT.
	/// </summary>
	public static State GetState(string objName){
		return (State)PlayerPrefs.GetInt(objName);
	}

	public static bool HasColor(string objName){
		// PlayerPrefs.GetString returns an empty string for an unset key, so this is false for
		// objects whose color was never saved.
		return PlayerPrefs.GetString(objName + COLOR) != string.Empty;
	}
	
	public static Color GetColor(string objName){
		// White is returned when no color has been saved.
		Color c = Color.white;
		string color = PlayerPrefs.GetString(objName + COLOR);
		if(color != string.Empty){
			// Splits the text back into four channels; 255,128,0,255 becomes r 1, g about 0.502, b
			// 0, a 1.
			string[] values = color.Split(new char[]{','});
			c.r = (Convert.ToInt16(values[0]) / 255f);
			c.g = (Convert.ToInt16(values[1]) / 255f);
			c.b = (Convert.ToInt16(values[2]) / 255f);
			c.a = (Convert.ToInt16(values[3]) / 255f);
		}
		return c;
	}
	
	public static int GetInt(string name){
		return PlayerPrefs.GetInt(name);
	}
	
	public static float GetFloat(string name){
		return PlayerPrefs.GetFloat(name);
	}

	public static string GetString(string name){
		return PlayerPrefs.GetString(name);
	}

	public static bool HasKey(string name){
		return PlayerPrefs.HasKey(name);
	}

	public static void ResetGame(){
		if(!Game.DISABLE_SAVING){
			if(Game.DEBUG_BUILD)
				Debug.Log("PersistendData - ResetGame()");
			
			// Everything to keep is read before DeleteAll, because afterwards these keys no longer
			// exist.
			GameLanguage lang = Game.GetSelectedLanguage();
			int unlockedE1 = Game.GetUnlockedChapters(Episode.EPISODE_ONE);
			int unlockedE2 = Game.GetUnlockedChapters(Episode.EPISODE_TWO);
			bool episodeTwoUnlocked = Game.episodes[Episode.EPISODE_TWO].unlocked;
			string currentLevel = GetString(CURRENT_LEVEL);
			int voiceSounds = GetInt(VOICE_SOUNDS_DISABLED);
			string lastPromotion = GetString(PROMOTION_LAST_ID);
			
			// Clears every key, including positions, dialog state, inventory and per-object states
			// saved through the keys above.
			PlayerPrefs.DeleteAll();
			Game.SetSelectedLanguage(lang);
			Game.UnlockChapter(unlockedE1,false);
			Game.UnlockChapter(unlockedE2,false);
			// SetString and SetInt pass the same DISABLE_SAVING check that this block has already
			// passed, so the kept values are written back.
			SetString(CURRENT_LEVEL, currentLevel);
			SetInt(VOICE_SOUNDS_DISABLED, voiceSounds);
			SetString(PROMOTION_LAST_ID, lastPromotion);
			
			// The episode two unlock is reapplied only if it was unlocked before the wipe.
			if(episodeTwoUnlocked){
				Game.UnlockEpisode(Episode.EPISODE_TWO);
			}
		}
	}
}
