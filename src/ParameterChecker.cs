/*
 * Runs a one-time check in Awake on a chosen build or progress condition. If that condition holds,
 * it performs one configured action, such as destroying its object, loading a scene, toggling its
 * renderer or simulating a click. Awake evaluates parameterToCheck into a flag through the switch,
 * and it calls TakeAction only when that flag is true. For scene changes, TakeAction needs a
 * MenuLevelManager on the main camera or a LevelManager somewhere in the scene. goToScene and
 * objToClick are read only by the actions that use them.
 */
using UnityEngine;

public class ParameterChecker : MonoBehaviour {

	/// <summary>
	/// Action run once when the checked condition holds; only GO_TO_SCENE and
	/// GO_TO_SCENE_LEVEL_MANAGER read goToScene, and only CLICK_OBJECT reads objToClick.
	/// </summary>
	private enum ActionOptions{
		DESTROY_GAMEOBJECT,
		GO_TO_EPISODE_SCENE,
		GO_TO_EP_TWO_TITLE,
		GO_TO_EP_TWO_MONTAGE,
		ENABLE_RENDERER,
		DISABLE_RENDERER,
		GO_TO_SCENE,
		GO_TO_SCENE_LEVEL_MANAGER,
		CLICK_OBJECT
	}
	
	/// <summary>
	/// Each option names the condition under which the action runs; for example, ON_PC runs it when
	/// Game.VERSION is PC. Most options come in pairs where the second is the negation of the
	/// first.
	/// </summary>
	private enum ParameterOption{
		ON_EPISODE_TWO_LOCKED,
		ON_EPISODE_TWO_UNLOCKED,
		ON_DOLBY_AVAILABLE,
		ON_DOLBY_UNAVAILABLE,
		ON_PC,
		NOT_ON_PC,
		EPISODIC_GAME,
		FULL_GAME,
		CHAPTER_SELECT_MOBILE,
		CHAPTER_SELECT_PC,
		CHAPTER_SELECT_MERGED,
		NOT_CHAPTER_SELECT_MOBILE,
		NOT_CHAPTER_SELECT_PC,
		NOT_CHAPTER_SELECT_MERGED,
		ON_CONSOLE,
		NOT_ON_CONSOLE,
		RENRINEX_SPLASH,
		NOT_RENRINEX_SPLASH,
		RENRINEX_MERIDIAN_SPLASH,
		NOT_RENRINEX_MERIDIAN_SPLASH,
		RENRINEX_MERIDIAN_PELLARA_SPLASH,
		NOT_RENRINEX_MERIDIAN_PELLARA_SPLASH,
		IS_SOLRONIA,
		IS_NOT_SOLRONIA,
		IS_DORROTIX,
		IS_NOT_DORROTIX,
		IS_APPLE_TV,
		IS_NOT_APPLE_TV
	}
	
	[SerializeField]
	private ParameterOption parameterToCheck;
	[SerializeField]
	private ActionOptions actionToTake;
	[SerializeField]
	private string goToScene;
	[SerializeField]
	private ClickableObject objToClick;

	private void Awake () {
		// A component left disabled in the scene removes itself here, so none of its checks or
		// actions ever run.
		if(!enabled){
			Object.Destroy(this);
			return;
		}

		// True means the selected condition holds and the action must run; each case sets it from
		// global game state.
		bool hasError = false;
		
		switch(parameterToCheck){
		case ParameterOption.ON_EPISODE_TWO_UNLOCKED:
			hasError = Game.episodes[Episode.EPISODE_TWO].unlocked;
			break;
		case ParameterOption.ON_EPISODE_TWO_LOCKED:
			hasError = !Game.episodes[Episode.EPISODE_TWO].unlocked;
			break;
		// The Dolby options are fixed: ON_DOLBY_AVAILABLE never triggers the action and
		// ON_DOLBY_UNAVAILABLE always does.
		case ParameterOption.ON_DOLBY_AVAILABLE:
			break;
		case ParameterOption.ON_DOLBY_UNAVAILABLE:
			hasError = true;
			break;
		case ParameterOption.ON_PC:
			hasError = Game.VERSION == VersionType.PC;
			break;
		case ParameterOption.NOT_ON_PC:
			hasError = Game.VERSION != VersionType.PC;
			break;
		case ParameterOption.EPISODIC_GAME:
			hasError = Game.GAME_TYPE == GameType.EPISODIC;
			break;
		case ParameterOption.FULL_GAME:
			hasError = Game.GAME_TYPE == GameType.FULL_GAME;
			break;
		case ParameterOption.CHAPTER_SELECT_MOBILE:
			hasError = Game.CHAPTER_SELECTION_TYPE == ChapterSelectionType.MOBILE;
			break;
		case ParameterOption.CHAPTER_SELECT_PC:
			hasError = Game.CHAPTER_SELECTION_TYPE == ChapterSelectionType.PC;
			break;
		case ParameterOption.CHAPTER_SELECT_MERGED:
			hasError = Game.CHAPTER_SELECTION_TYPE == ChapterSelectionType.MERGED;
			break;
		case ParameterOption.NOT_CHAPTER_SELECT_MOBILE:
			hasError = Game.CHAPTER_SELECTION_TYPE != ChapterSelectionType.MOBILE;
			break;
		case ParameterOption.NOT_CHAPTER_SELECT_PC:
			hasError = Game.CHAPTER_SELECTION_TYPE != ChapterSelectionType.PC;
			break;
		case ParameterOption.NOT_CHAPTER_SELECT_MERGED:
			hasError = Game.CHAPTER_SELECTION_TYPE != ChapterSelectionType.MERGED;
			break;
		// Console means XBOX, PLAYSTATION or OUYA; any other version, including APPLE_TV and
		// SOLRONIA, counts as not on console.
		case ParameterOption.ON_CONSOLE:
			hasError = (Game.VERSION == VersionType.XBOX) ||
			  (Game.VERSION == VersionType.PLAYSTATION) ||
			  (Game.VERSION == VersionType.OUYA);
			break;
		case ParameterOption.NOT_ON_CONSOLE:
			hasError = !((Game.VERSION == VersionType.XBOX) ||
			  (Game.VERSION == VersionType.PLAYSTATION) ||
			  (Game.VERSION == VersionType.OUYA));
			break;
		case ParameterOption.RENRINEX_SPLASH:
			hasError = Game.SPLASH_TYPE == SplashScreens.RENRINEX;
			break;
		case ParameterOption.NOT_RENRINEX_SPLASH:
			hasError = Game.SPLASH_TYPE != SplashScreens.RENRINEX;
			break;
		case ParameterOption.RENRINEX_MERIDIAN_SPLASH:
			hasError = Game.SPLASH_TYPE == SplashScreens.RENRINEX_MERIDIAN;
			break;
		case ParameterOption.NOT_RENRINEX_MERIDIAN_SPLASH:
			hasError = Game.SPLASH_TYPE != SplashScreens.RENRINEX_MERIDIAN;
			break;
		case ParameterOption.RENRINEX_MERIDIAN_PELLARA_SPLASH:
			hasError = Game.SPLASH_TYPE == SplashScreens.PELLARA_RENRINEX_MERIDIAN;
			break;
		case ParameterOption.NOT_RENRINEX_MERIDIAN_PELLARA_SPLASH:
			hasError = Game.SPLASH_TYPE != SplashScreens.PELLARA_RENRINEX_MERIDIAN;
			break;
		case ParameterOption.IS_SOLRONIA:
			hasError = Game.VERSION == VersionType.SOLRONIA;
			break;
		case ParameterOption.IS_NOT_SOLRONIA:
			hasError = Game.VERSION != VersionType.SOLRONIA;
			break;
		case ParameterOption.IS_APPLE_TV:
			hasError = Game.VERSION == VersionType.APPLE_TV;
			break;
		case ParameterOption.IS_NOT_APPLE_TV:
			hasError = Game.VERSION != VersionType.APPLE_TV;
			break;
		// Both options fall straight to the break, so they never trigger the action.
		case ParameterOption.IS_DORROTIX:
		case ParameterOption.IS_NOT_DORROTIX:
			// Deprecated
			break;
		default:
			// Reached only for a value outside the enum, such as an out-of-range serialized
			// integer; passing the game object as log context lets the message select it in the
			// editor.
			Debug.LogError("("+this.GetType()+") - Error: Unknown event: \""+parameterToCheck.ToString()+"\" on object \""+this.name+"\"", this.gameObject);
			break;
			
		}
		
		if(hasError)
			TakeAction();
	}
	
	private void TakeAction(){
		// Looked up from the main camera on each call; when no camera is tagged main or it lacks a
		// MenuLevelManager, menu stays null and the scene-loading actions below do nothing.
		MenuLevelManager menu = null;
		if(Camera.main != null){
			menu = Camera.main.GetComponent<MenuLevelManager>();
		}

		switch(actionToTake){
		case ActionOptions.DESTROY_GAMEOBJECT:
			Object.Destroy(this.gameObject);
			break;
		case ActionOptions.GO_TO_EPISODE_SCENE:
			if(menu){
				menu.LoadNewLevel(Game.EPISODES_SCENE);
			}
			break;
		case ActionOptions.GO_TO_EP_TWO_TITLE:
			if(menu){
				menu.LoadNewLevel(Game.episodes[Episode.EPISODE_TWO].titleScene);
			}
			break;
		case ActionOptions.GO_TO_EP_TWO_MONTAGE:
			if(menu){
				menu.LoadNewLevel(Game.episodes[Episode.EPISODE_TWO].montageScene);
			}
			break;
		case ActionOptions.GO_TO_SCENE:
			if(menu){
				menu.LoadNewLevel(goToScene);
			}
			break;
		case ActionOptions.GO_TO_SCENE_LEVEL_MANAGER:
			// Unlike the other scene actions, this one searches the whole scene for a LevelManager
			// instead of using the camera's MenuLevelManager, and does nothing if none exists.
			LevelManager levelManager = (LevelManager)FindObjectOfType(typeof(LevelManager));
			if(levelManager){
				levelManager.LoadNewLevel(goToScene);
			}
			break;
		case ActionOptions.ENABLE_RENDERER:
			// Does nothing when this object has no Renderer.
			if(this.GetComponent<Renderer>() != null){
				this.GetComponent<Renderer>().enabled = true;
			}
			break;
		case ActionOptions.DISABLE_RENDERER:
			if(this.GetComponent<Renderer>() != null){
				this.GetComponent<Renderer>().enabled = false;
			}
			break;
		case ActionOptions.CLICK_OBJECT:
			if(objToClick != null){
				// The click is issued as a command string built from the target's object name; for
				// example, an object named door gives click=door.
				ClickableObject.ExecuteCommands("click="+objToClick.name);
			}
			break;
		default:
			Debug.LogError("Error: Unknown event: \""+parameterToCheck.ToString()+"\" ("+this.GetType()+")");
			break;
		}
	}
}
