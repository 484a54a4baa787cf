using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ClickableObject is the superclass for all objects that can be clicked.
/// </summary>
public class ClickableObject : MonoBehaviour
{
	//---------------------------------
	// CONSTANTS
	//---------------------------------
	// speed to switch to a highlighted state
	protected const float HIGHLIGHT_SPEED = 0.15f;
	// speed to switch away from highlighted state
	protected const float REMOVE_HIGHLIGHT_SPEED = 0.15f;
	// speed to switch to select state
	protected const float SWITCH_TO_SELECTED_SPEED = 0.25f;

	protected const float HIGHLIGHT_Z_POS = 1.5f;
	protected const float SELECTED_Z_POS = 2.0f;

	//---------------------------------
	// Members
	//---------------------------------
	[HideInInspector]
	public bool disabled;

	// This is used to identify the fade properties for this object.
	// If an entity is in this list, it will also fade out when it
	// is deactivated.
	public enum Fade {
		INSTANT		= 0,
		VERY_FAST	= 300,
		FAST		= 600,
		SLOW		= 1400,
		VERY_SLOW	= 3000
	};

	// This is the type of object that we're handling
	public enum ClickableType {
		basic,
		watch,
		door,
		pickup,
		inventoryItem,
		interactiveObj,
		button,
		wall,
		trigger,
		timer,
		spawnPoint,
		chapterText
	};

	// static array of clickable objects
	public static ClickableObject[] allObjects;

	[HideInInspector]
	public ConsoleHighlightDistances consoleHighlightDistance;

	// static callback for object state changes
	public static Action<string> OnObjectChange = null;

	// public members available in inspector for tweaking
	public bool showWalkToMessage = true; // show the walk to message when clicked.  disable it for individual objects.
	public Fade fade = Fade.FAST; // the fade value to use for this object
	public Vector2 consoleOffset = Vector2.zero;

	// non-public members
	protected ClickableType type;
	protected string displayName = "<missing>";
	protected CommentsParser comments;		// the comments entity
	protected int numComments;
	protected int currentCommentIndex;
	protected int currentCommentLength;

	protected Collider[] cols;

	protected bool origRenderer;			// initial state of the renderer
	protected bool origBox;					// initial state of the box collider
	protected bool origSphere;				// initial state of the sphere collider
	protected float origAlpha = 1.0f;		// original transparency from object's material

	protected bool inBothGameTimes;			// is in the eternal timeline
	protected bool inPast;					// is in the past
	protected bool inFuture;				// is in the future

	protected float fadeAlpha;				// the alpha to set this object
	
	protected WarpController warp;			// the warp controller instance
	
	// Console List members
	protected bool isHighlighted;
	
	protected float rangeToUse;
	protected float highlightRange;
	protected float distanceToHero;
	
	protected ConsoleObjectHighlight highlightObj;
	
	protected ConsoleWalkDirection lastWalkDir;
	protected ConsoleWalkDirection walkDir;

	protected ConsoleWalkDirection joeToObjDir;
	
	public Vector3 ConsolePosition
	{
		// Only x and y are offset; z stays at the object's own depth.
		get { return transform.position + (Vector3)consoleOffset; }
	}
	
	public Vector2 ConsolePosition2D
	{
		get { return (Vector2)transform.position + consoleOffset; }
	}

	// is this clickable in the current timeline?
	public bool IsInCurrentGameTime
	{
		get
		{
			if (!warp) return false;
			
			WarpController.GameTime warpTime = warp.GetGameTime();
			return (inBothGameTimes || (inPast && warpTime == WarpController.GameTime.PAST) ||
			         (inFuture && warpTime == WarpController.GameTime.FUTURE));
		}
	}

	public static void Refresh()
	{
		// Only active objects are found; objects activated later are missed until Refresh runs
		// again.
		allObjects = FindObjectsOfType(typeof(ClickableObject)) as ClickableObject[];
	}

	public static void ExecuteCommands(string commands)
	{
		// Commands are separated by '|', and each command takes the form name=param1,param2. A
		// command with no '=' leaves paramArr null, so any case that loops over or indexes the
		// parameters throws on such input.
		string[] commandsArr = commands.Split('|');
		foreach(string command in commandsArr)
		{
			if (Game.DEBUG_BUILD)
				Debug.Log("(ClickableObject) - Command: " + command.Trim());
			// split up each command from option|command
			
			string[] cArr = command.Split('=');
			string name = cArr[0].Trim();
			string[] paramArr = null;
			if (cArr.Length > 1)
			{
				paramArr = cArr[1].Split(',');
				for(int i = 0; i < paramArr.Length; ++i)
				{
					paramArr[i] = paramArr[i].Trim();
				}
			}

			// Command names are matched case-insensitively, but parameters keep their case.
			switch (name.ToLower())
			{
			case "onesignalregister":
				PushNotificationsController.RegisterForPushNotifications();
				break;
			case "show":								// show an entity. param is the entity name
				foreach (string p in paramArr)
				{
					// process inventory items differently
					if (p.StartsWith("inv_"))
					{
						GameObject buttons = GameObject.Find("newcam/camera/buttons");
						buttons.GetComponent<ButtonsController>().AddItem(p);
					}
					else
					{
						// allObjects is the snapshot taken by Refresh; objects created after the
						// last Refresh are not found, and destroyed ones show up as null here.
						foreach (ClickableObject obj in allObjects)
						{
							if (obj != null)
							{
								GameObject go = obj.gameObject;
								if(go.name == p)
								{
									ClickableObject c = go.GetComponent<ClickableObject>();
									if(c!=null)
									{
										c.Activate();
									}
								}
							}
						}
					}
				}
				break;
			case "create":								// change the persistent data to enabled. param is the entity name
				foreach (string p in paramArr)
				{
					// process inventory items differently
					if (p.StartsWith("inv_"))
					{
						GameObject buttons = GameObject.Find("newcam/camera/buttons");
						buttons.GetComponent<ButtonsController>().AddItem(p);
					}
					else
					{
						// The state is written before activation, so the object comes back enabled
						// after a reload even if it is not in the current scene.
						PersistentData.SetState(p, PersistentData.State.ENABLED);
						
						foreach (ClickableObject obj in allObjects)
						{
							if (obj != null)
							{
								GameObject go = obj.gameObject;
								if(go.name == p)
								{
									ClickableObject c = go.GetComponent<ClickableObject>();
									if(c!=null)
									{
										c.Activate();
									}
								}
							}
						}
					}
					
					// fire static callback for change
					if (OnObjectChange != null) OnObjectChange(p);
				}
				break;
			case "hide":								// hide an entity. param is the entity name
				foreach (string p in paramArr)
				{
					// process inventory items differently
					if (p.StartsWith("inv_"))
					{
						GameObject buttons = GameObject.Find("newcam/camera/buttons");
						buttons.GetComponent<ButtonsController>().RemoveItem(p);
					}
					else
					{
						foreach (ClickableObject obj in allObjects)
						{
							if (obj != null)
							{
								GameObject go = obj.gameObject;
								if(go.name == p)
								{
									ClickableObject c = go.GetComponent<ClickableObject>();
									if(c!=null)
									{
										c.Deactivate();
									}
								}
							}
						}
					}
				}
				break;
			case "remove":								// change the persistent data to disabled. param is the entity name
				foreach (string p in paramArr)
				{
					// process inventory items differently
					if (p.StartsWith("inv_"))
					{
						Tracker.LogEvent("puzzle", "name", p + " removed");
						GameObject buttons = GameObject.Find("newcam/camera/buttons");
						buttons.GetComponent<ButtonsController>().RemoveItem(p);
					}
					else
					{
						PersistentData.SetState(p, PersistentData.State.DISABLED);
						
						foreach (ClickableObject obj in allObjects)
						{
							if (obj != null)
							{
								GameObject go = obj.gameObject;
								if(go.name == p)
								{
									ClickableObject c = go.GetComponent<ClickableObject>();
									if(c!=null)
									{
										c.Deactivate();
									}
								}
							}
						}
					}
					
					// fire static callback for change
					if (OnObjectChange != null) OnObjectChange(p);
				}
				break;
			case "doubleclick":							// runs Select()
				GameObject hero_ = GameObject.Find("hero");
				if(hero_!=null)
				{
					HeroController controller_ = hero_.GetComponent<HeroController>();
					if(controller_!=null)
					{
						controller_.SetRunning(true);
						controller_.SaveRunState();
					}
				}

				// deselect inventory items
				GameObject.Find("newcam/camera/buttons").GetComponent<ButtonsController>().Select(string.Empty);
				foreach (string p in paramArr)
				{
					GameObject doubleClick = GameObject.Find(p);
					if (doubleClick != null)
					{
						ClickableObject c = doubleClick.GetComponent<ClickableObject>();
						if(c != null)
						{
							// Records the object being selected before Select runs, so the click
							// handlers can read which object was clicked.
							PersistentData.SetString(PersistentData.CLICKED_OBJECT, doubleClick.name);
							c.Select();
						}
					}
				}
				break;
			case "click":								// runs Select()
				// Flags the console controller to clear its current selection; "doubleclick" does
				// not do this.
				if(ConsoleController.Instance)
					ConsoleController.Instance.RequireRemove = true;
				
				GameObject hero = GameObject.Find("hero");
				if(hero!=null)
				{
					HeroController controller = hero.GetComponent<HeroController>();
					if(controller!=null)
					{
						controller.SetRunning(false);
						controller.SaveRunState();
					}
				}
				
				// deselect inventory items
				ButtonsController buttonsController = GameObject.Find("newcam/camera/buttons").GetComponent<ButtonsController>();
				// The deselect goes through a null check here, but GameObject.Find returning null
				// would still throw on GetComponent before reaching it.
				if(buttonsController)
				{
					buttonsController.Select(string.Empty);
				}
				else
				{
					Debug.LogError("(ClickableObject) - Error: unable to find buttonscontroller");
				}
				
				foreach (string p in paramArr)
				{
					GameObject clickObj = GameObject.Find(p);
					if (clickObj != null)
					{
						ClickableObject c = clickObj.GetComponent<ClickableObject>();
						if(c != null)
						{
							PersistentData.SetString(PersistentData.CLICKED_OBJECT, clickObj.name);
							c.Select();
						}
					}
				}
				break;
			case "level":								// load the level. param is the level name
				Tracker.LogEvent("puzzle", "name", "load " + paramArr[0]);
				LevelManager levelManager = Camera.main.GetComponent<LevelManager>();
				if (levelManager != null)
				{
					levelManager.LoadNewLevel(paramArr[0], true);
				}
				else
				{
					MenuLevelManager menuLevelManager = Camera.main.GetComponent<MenuLevelManager>();
					if (menuLevelManager != null)
					{
						menuLevelManager.LoadNewLevel(paramArr[0], true);
					}
				}
				break;
			case "unlock":								// unlock a chapter
				Game.UnlockChapter(Convert.ToInt32(paramArr[0]), alwaysSave: false);
				break;
			case "unlockepisode":
				Episode episode = (Episode)Convert.ToInt32(paramArr[0]);
				Game.UnlockEpisode(episode);
				break;
			case "fullgameunlockepisode":
				if (Game.GAME_TYPE == GameType.FULL_GAME)
				{
					Episode episode2 = (Episode)Convert.ToInt32(paramArr[0]);
					Game.UnlockEpisode(episode2);
				}
				break;
			case "enable":								// enable a button. param is the entity name
				foreach (string p in paramArr)
				{
					GameObject.Find("newcam/camera/buttons").GetComponent<ButtonsController>().Enable(p, true);
				}
				break;
			case "disable":								// disable a button. param is the entity name
				foreach (string p in paramArr)
				{
					GameObject.Find("newcam/camera/buttons").GetComponent<ButtonsController>().Enable(p, false);
				}
				break;
			case "pulsate":
				foreach (string p in paramArr)
				{
					GameObject.Find("newcam/camera/buttons").GetComponent<ButtonsController>().Pulsate(p);
				}
				break;
			case "setcolor":							// change the color of an object. param0 is the entity name, param1-3 is the r,g,b value, 4 is the alpha
				if (paramArr.Length >= 4)
				{
					GameObject obj = GameObject.Find(paramArr[0]);
					if (obj)
					{
						// Colour channels are given as 0-255 integers; e.g. 128 becomes about
						// 0.502.
						float r = Convert.ToInt32(paramArr[1]) / 255.0f;
						float g = Convert.ToInt32(paramArr[2]) / 255.0f;
						float b = Convert.ToInt32(paramArr[3]) / 255.0f;
						float a;
						
						if (paramArr.Length > 4)
						{
							a = Convert.ToInt32(paramArr[4]) / 255.0f;
						}
						else if (obj && obj.GetComponent<Renderer>())
						{
							Color currentColor = obj.GetComponent<Renderer>().material.color;
							a = currentColor.a;
						}
						else
						{
							a = 1.0f;
						}
						
						Color c = new Color(r, g, b, a);
						
						// store the new color in persistent data
						PersistentData.SetColor(paramArr[0], c);
						
						if (obj.GetComponent<Renderer>())
						{
							// Writes to sharedMaterial, which changes every object using that
							// material, not just this one.
							obj.GetComponent<Renderer>().sharedMaterial.color = c;
						}
						foreach (Renderer childRenderer in obj.GetComponentsInChildren(typeof(Renderer)))
						{
							// Children named "shadow" keep their own colour.
							if (childRenderer.name != "shadow")
							{
								childRenderer.sharedMaterial.color = c;
							}
						}
					}
				}
				break;
			case "settexturemap":						// change the texture map of an object. param0 is the entity name, param 2 is the name of the material to load
				if (paramArr.Length >= 2)
				{
					GameObject obj = GameObject.Find(paramArr[0]);
					Material matToSet = Resources.Load(paramArr[1], typeof(Material)) as Material;	// load the new material for the object
					
					if (obj && matToSet)
					{
						SetTextureMap(obj, matToSet);
					}
				}
				break;
			case "setherotexture":						// change the texture map of the hero character.  param is an animator asset name (without extension)
				GameObject hero_gameobject = GameObject.Find("hero");
				if (hero_gameobject != null)
				{
					Texture newTexture = Resources.Load(paramArr[0], typeof(Texture)) as Texture;
					if (newTexture != null)
					{
						HeroController heroC = hero_gameobject.GetComponent<HeroController>();
						if (heroC)
						{
							heroC.SetTextureMap(newTexture);
						}
					}
				}
				break;
			case "play":								// plays a music clip. param is the music clip name
				foreach (string p in paramArr)
				{
					Camera.main.GetComponent<MusicController>().PlaySound(p);
				}
				break;
			case "stopsound":							// stops all sounds
				Camera.main.GetComponent<MusicController>().StopSound();
				break;
			case "playsfx":								// plays a sfx. param0 is the sound clip name, param1 is the chance (0...1) to hit, param2 is the max random delay, param3 is the max random frequency, param4 is the volume
				if (paramArr.Length == 1)
				{
					if (paramArr[0] == "randompianonote")
					{
						int notePicker = UnityEngine.Random.Range(0, 4);
						switch (notePicker)
						{
							case 0:
								Camera.main.GetComponent<MusicController>().PlaySfx("piano_note_A-tsa", 1f, 0.0f, 0.0f, 1.0f);
								break;
							case 1:
								Camera.main.GetComponent<MusicController>().PlaySfx("piano_note_Csharp-tsa", 1f, 0.0f, 0.0f, 1.0f);
								break;
							case 2:
								Camera.main.GetComponent<MusicController>().PlaySfx("piano_note_E-tsa", 1f, 0.0f, 0.0f, 1.0f);
								break;
							case 3:
								Camera.main.GetComponent<MusicController>().PlaySfx("piano_note_Gsharp-tsa", 1f, 0.0f, 0.0f, 1.0f);
								break;
						}
					}
					else
					{
						Camera.main.GetComponent<MusicController>().PlaySfx(paramArr[0], 0.5f, 0.0f, 0.0f, 1.0f);
					}
				}
				else if (paramArr.Length == 2)
				{
					Camera.main.GetComponent<MusicController>().PlaySfx(paramArr[0], Convert.ToSingle(paramArr[1]), 0.0f, 0.0f, 1.0f);
				}
				else if (paramArr.Length == 3)
				{
					Camera.main.GetComponent<MusicController>().PlaySfx(paramArr[0], Convert.ToSingle(paramArr[1]), Convert.ToSingle(paramArr[2]), 0.0f, 1.0f);
				}
				else if (paramArr.Length == 4)
				{
					Camera.main.GetComponent<MusicController>().PlaySfx(paramArr[0], Convert.ToSingle(paramArr[1]), Convert.ToSingle(paramArr[2]), Convert.ToSingle(paramArr[3]), 1.0f);
				}
				else if (paramArr.Length == 5)
				{
					Camera.main.GetComponent<MusicController>().PlaySfx(paramArr[0], Convert.ToSingle(paramArr[1]), Convert.ToSingle(paramArr[2]), Convert.ToSingle(paramArr[3]), Convert.ToSingle(paramArr[4]));
				}
				else if (Game.DEBUG_BUILD)
				{
					Debug.Log("(ClickableObject) - Failed command. Wrong number of parameters: " + command);
				}
				break;
			case "playmusic":							// fades in a background music clip. param0 is the music clip name, param1 is the volume, param2 is fade in time
				if (paramArr.Length == 2)
				{
					// Volume is given as a percentage and fade time in milliseconds, e.g. 80,1500
					// becomes volume 0.8 and 1.5 seconds.
					Camera.main.GetComponent<MusicController>().PlayMusic(paramArr[0], Convert.ToInt32(paramArr[1]) / 100.0f, 0.0f);
				}
				else if (paramArr.Length >= 3)
				{
					Camera.main.GetComponent<MusicController>().PlayMusic(paramArr[0], Convert.ToInt32(paramArr[1]) / 100.0f, Convert.ToInt32(paramArr[2]) / 1000.0f);
				}
				else if (Game.DEBUG_BUILD)
				{
					Debug.Log("(ClickableObject) - Failed command. Wrong number of parameters: " + command);
				}
				break;
			case "stopmusic":							// stops a background sound. param are the clip names to stop, delimited by comma.  if not present, stop all background sounds
				// With no '=' the parameters are null, and that stops every background sound.
				if (paramArr == null)
				{
					Camera.main.GetComponent<MusicController>().StopMusic(string.Empty);
				}
				else
				{
					foreach (string p in paramArr)
					{
						Camera.main.GetComponent<MusicController>().StopMusic(p);
					}
				}
				break;
			
			case "setchapter":
				PersistentData.SetInt(PersistentData.CURRENT_CHAPTER, Convert.ToInt32(paramArr[0]));
				break;
			
			case "playdeviceanim":										// play the animation specific to PHONE.
				if (Game.LAYOUT == LayoutType.PHONE)
				{
					// On phone layouts paramArr[1] must exist; with only an entity name this
					// indexing throws before "playanim" runs.
					paramArr[1] += "_phone";
					if (paramArr.Length > 2)
					{
						paramArr[2] += "_phone";
					}
				}
				// Falls through into "playanim" with the "_phone" suffix already appended to the
				// animation names, so both cases share one parameter layout: entity, animation,
				// optional queued animation.
				goto case "playanim"; // Vs. continuing with playanim below.
			
			case "playanim":											// play an animation. param is the entity name, inparam0 is the animation name, param1 is the animation name to queue up (optional) (or an anim group)
				GameObject animObj = GameObject.Find(paramArr[0]);
				if (animObj != null)
				{
					Animation anim = animObj.GetComponent<Animation>();
					if (anim != null)
					{
						CharacterAnimations animScript = animObj.GetComponent<CharacterAnimations>();
						if (animScript != null)
						{
							if (paramArr.Length > 2)
							{
								animScript.PlayAnimation(paramArr[1], paramArr[2]);
							}
							else
							{
								animScript.PlayAnimation(paramArr[1], null);
							}
						}
						else
						{
							float crossFadeTime = 0.3f;
							anim.CrossFade(paramArr[1], crossFadeTime);
							if (paramArr.Length > 2)
							{
								anim.CrossFadeQueued(paramArr[2], crossFadeTime, QueueMode.CompleteOthers);
							}
						}
					}
				}
				break;
			case "playheroanim":										// play an animation to the hero
				GameObject heroChar = GameObject.Find("hero");
				if (heroChar != null)
				{
					
					HeroAnimation heroAnimationController = heroChar.GetComponent<HeroAnimation>();
					if (paramArr.Length == 2)
					{
						heroAnimationController.SetAnimation(paramArr[0], (float)Convert.ToDouble(paramArr[1]));
					}
					else
					{
						heroAnimationController.SetAnimation(paramArr[0], 0);
					}
				}
				break;
			case "showanimrenderer":						// show the SkinnedMeshRenderer components on all an object's children
				GameObject animShowRendererObj = GameObject.Find(paramArr[0]);
				if (animShowRendererObj != null)
				{
					foreach (Transform t in animShowRendererObj.transform)
					{
						SkinnedMeshRenderer r = t.GetComponent<SkinnedMeshRenderer>();
						if (r != null)
						{
							r.enabled = true;
						}
					}
				}
				break;
			case "hideanimrenderer":						// hide the SkinnedMeshRenderer components on all an object's children
				GameObject animHideRendererObj = GameObject.Find(paramArr[0]);
				if (animHideRendererObj != null)
				{
					foreach (Transform t in animHideRendererObj.transform)
					{
						SkinnedMeshRenderer r = t.GetComponent<SkinnedMeshRenderer>();
						if (r != null)
						{
							r.enabled = false;
						}
					}
				}
				break;
			case "clearprogress":													// nukes user progress
				PersistentData.ResetGame();
				break;
			case "screenkeepalive":
				PersistentData.SetInt("ScreenKeepAlive", Convert.ToInt32(paramArr[0]));
				// Reads the value back from persistent data so the applied setting always matches
				// what is saved; any non-zero value keeps the screen awake.
				ScreenKeepAlive(PersistentData.GetInt("ScreenKeepAlive") != 0);
				break;
			case "trackevent":														// tracks a puzzle event. param0 is the category, param1 is the name, param2 is the value
				Tracker.LogEvent(paramArr[0], paramArr[1], paramArr[2]);
				break;
			case "changecameraspeed":												// Triggers a change to the camera speed in the current chapter
				Camera.main.GetComponent<CameraController>().ChangeMaxSpeedForCurrentChapter((float)Convert.ToDouble(paramArr[0]));
				break;
			
			case "settintcolor":													// changes color of markers on the Hero model
				HeroTinter[] allHeros = FindObjectsOfType<HeroTinter>();
				int layer = -1;
				switch(paramArr[0])
				{
					case "past":
						layer = 8;
						break;
					
					case "future":
						layer = 9;
						break;
				}
				// An unknown timeline name ends ExecuteCommands entirely, so any commands after
				// this one in the same string are skipped.
				if(layer == -1) return;
				
				string nodeName = paramArr[1];
				// Colour channels are 0-255 integers scaled to 0..1; alpha is optional and
				// defaults to opaque. At least five parameters are needed or indexing throws.
				Color newColor = new Color((Convert.ToInt32(paramArr[2]) / 255.0f), (Convert.ToInt32(paramArr[3]) / 255.0f), (Convert.ToInt32(paramArr[4]) / 255.0f), ((paramArr.Length > 5) ? Convert.ToInt32(paramArr[5]) / 255.0f : 1f));
				
				foreach(HeroTinter heroTinter in allHeros)
				{
					if(heroTinter.gameObject.layer == layer)
					{
						heroTinter.SetMarkerColor(nodeName, newColor);
					}
				}
				break;
			
			case "attach":															// permanently attach an object to another.
				if (paramArr.Length <= 1)
				{
					if (Game.DEBUG_BUILD) Debug.LogError("(ClickableObject) - Not enough parameters given for 'attach' command");
					// Returns from ExecuteCommands, not just this case, so the remaining piped
					// commands are dropped when attach fails.
					return;
				}
		
				GameObject childObj = GameObject.Find(paramArr[0]);
				if (!childObj)
				{
					if (Game.DEBUG_BUILD) Debug.LogWarning("(ClickableObject) - Attach: Unable to locate '" + paramArr[0] + "' GameObject. Aborting.");
					return;
				}
				
				GameObject parentObj = GameObject.Find(paramArr[1]);
				// An optional third parameter names a descendant of the parent to attach to;
				// "none" means attach to the parent itself. If the name is not found, parentObj
				// becomes null and the error below is logged.
				if (parentObj && paramArr.Length > 2 && paramArr[2] != "none")
				{
					var searchRoot = parentObj;
					parentObj = null;
					foreach (var t in searchRoot.GetComponentsInChildren<Transform>())
					{
						if (t.name == paramArr[2])
						{
							parentObj = t.gameObject;
							break;
						}
					}
				}
				if (!parentObj)
				{
					if (Game.DEBUG_BUILD) Debug.LogError("(ClickableObject) - Unable to locate '" + paramArr[1] + "' GameObject");
					return;
				}
				childObj.transform.parent = parentObj.transform;
				float paramX = 0f;
				float paramY = 0f;
				float paramZ = 0f;
				// Position, rotation and scale are each applied only when all three of their
				// values are given: 6, 9 or 12 parameters. Partial triples are ignored.
				if (paramArr.Length >= 6)
				{
					paramX = (float)Convert.ToDouble(paramArr[3]);
					paramY = (float)Convert.ToDouble(paramArr[4]);
					paramZ = (float)Convert.ToDouble(paramArr[5]);
					childObj.transform.localPosition = new Vector3(paramX, paramY, paramZ);
				}
				if (paramArr.Length >= 9)
				{
					paramX = (float)Convert.ToDouble(paramArr[6]);
					paramY = (float)Convert.ToDouble(paramArr[7]);
					paramZ = (float)Convert.ToDouble(paramArr[8]);
					childObj.transform.localEulerAngles = new Vector3(paramX, paramY, paramZ);
				}
				if (paramArr.Length >= 12)
				{
					paramX = (float)Convert.ToDouble(paramArr[9]);
					paramY = (float)Convert.ToDouble(paramArr[10]);
					paramZ = (float)Convert.ToDouble(paramArr[11]);
					childObj.transform.localScale = new Vector3(paramX, paramY, paramZ);
				}
				break;
			
			case "setsickness":														// changes the persistent sickness values
				if (paramArr.Length != 2) {
					if (Game.DEBUG_BUILD) Debug.LogError("(ClickableObject) - " + paramArr.Length + " parameters given but should be 2 for \"setsickness\"");
					// Returns out of ExecuteCommands, so later commands in the string do not run.
					return;
				}
				
				GameObject heroObj = GameObject.Find("hero");
				if (heroObj) {
					HeroController heroController = heroObj.GetComponent<HeroController>();
					if (heroController) {
						float future = (float)Convert.ToDouble(paramArr[0]);
						float past = (float)Convert.ToDouble(paramArr[1]);
						heroController.SetHeroSickness(future, past);
					}
				}
				break;
			
			// unlock an achievement
			case "achievement":
				if (paramArr.Length == 1) {
					try {
						Achievement achievement = (Achievement)Enum.Parse(typeof(Achievement), paramArr[0].Trim().ToUpper());
						
						AchievementsController.Unlock(achievement);
					}
					catch (ArgumentException) {
						if (Game.DEBUG_BUILD) Debug.LogError("(ClickableObject) -  - Unknown achievement name: \"" + paramArr[0] + "\"!");
					}
				} else {
					if (Game.DEBUG_BUILD) Debug.LogError("(ClickableObject) -  - " + paramArr.Length + " parameters given but should be 1 for \"achievement\"");
				}
				break;
			
			case "emotion":
			{
				// Expects exactly three parameters: tree, node and an integer value.
				if (paramArr.Length != 3) {
					if(Game.DEBUG_BUILD)
						Debug.LogError("(ClickableObject) - " + paramArr.Length + " parameters given but should be 2 for \"emotion\"");
					break;
				}
				
				string emotionTree = paramArr [0];
				string emotionNodeName = paramArr [1];
				int emotionValue = Int32.Parse (paramArr [2]);
				VoiceController.PlayEmotion(emotionTree, emotionNodeName, emotionValue);

				break;
			}
			
			case "freezecontroller":
				if(ConsoleController.Instance)
				{
					ConsoleController.Instance.IsScriptFrozen = true;
				}
				break;
			
			case "unfreezecontroller":
				if(ConsoleController.Instance)
				{
					ConsoleController.Instance.IsScriptFrozen = false;
				}
				break;
			
			default:
				// An empty name, such as one left by a trailing '|', is ignored without a warning.
				if (name != string.Empty && Game.DEBUG_BUILD)
					Debug.LogWarning("(ClickableObject) - Unknown command '" + name.ToLower() + "'");
				break;
			}
		}
	}
	
	// set the texture map on the given object renderer to the material given
	protected static void SetTextureMap(GameObject obj, Material materialToSet)
	{
		if (!obj || !materialToSet) return;
		
		// store this information so we can reload the texture when appropriate
		PersistentData.SetString(obj.name + PersistentData.TEXTURE_MAP, materialToSet.name);
		
		// set the texture map on the material
		if (obj.GetComponent<Renderer>())
		{
			obj.GetComponent<Renderer>().material = materialToSet;
		}
	}

	// play an animation queued to happen after the current one finishes.
	protected static void PlayQueuedAnim(Animation component, string animationToPlay)
	{
		float crossFadeTime = 0.3f;
		component.CrossFade(animationToPlay, crossFadeTime);
	}

	public static void ScreenKeepAlive(bool keepAlive)
	{
		if (keepAlive)
		{
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}
		else
		{
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
		}
	}

	/// <summary>
	/// Called when ClickableObject is first created
	/// </summary>
	protected virtual void Awake()
	{
		// find all colliders
		cols = GetComponents<Collider>();

		// ensure that we have a camera setup, with a WarpController component attached
		HelperFuncs.Assert(this, Camera.main != null, "Missing Camera");
		// warp may still be null if the assert does not stop execution; IsInCurrentGameTime then
		// returns false rather than throwing.
		warp = Camera.main.GetComponent<WarpController>();
		HelperFuncs.Assert(this, warp != null, "Missing WarpController");

		// set the time the entity is in
		inBothGameTimes = gameObject.layer == 0;	// if sharing
		// Layers 8 and 12 put the object in the past timeline, 9 and 13 in the future, and layer 0
		// in both; an object on any other layer is in neither, so IsInCurrentGameTime is false for
		// it.
		inPast = gameObject.layer == 8 || gameObject.layer == 12;		// if in the past
		inFuture = gameObject.layer == 9 || gameObject.layer == 13;	// if in the future
	}
	
	protected virtual void OnEnable()
	{
		// ConsoleController's dynamic nature requires objects to subscribe themselves
		if(consoleHighlightDistance != ConsoleHighlightDistances.NEVER && ConsoleController.Instance)
		{
			ConsoleController.Instance.OnConsoleModeActivated += ActivateHighlights;
			ConsoleController.Instance.OnConsoleModeDeactivated += DeactivateHighlights;
		}
	}

	/// <summary>
	/// Called at startup
	/// </summary>
	protected virtual void Start()
	{
		// get initial tweening settings
		origRenderer = GetComponent<Renderer>() != null && GetComponent<Renderer>().enabled == true;
		origBox = GetComponent<BoxCollider>() != null && GetComponent<BoxCollider>().enabled == true;
		origSphere = GetComponent<SphereCollider>() != null && GetComponent<SphereCollider>().enabled == true;

		if (GetComponent<Renderer>() != null && GetComponent<Renderer>().material != null && GetComponent<Renderer>().material.HasProperty("_Color"))
		{
			origAlpha = GetComponent<Renderer>().material.color.a;
		}

		// if it's not an inventory item, load the persistent data state
		if (type != ClickableType.inventoryItem)
		{
			switch (PersistentData.GetState(name))
			{
			case PersistentData.State.ENABLED:
				// isLoading snaps alpha to full and reapplies the saved colour and material
				// instead of fading in.
				Activate(true);
				break;
			case PersistentData.State.DISABLED:
				Deactivate(true);
				break;
			case PersistentData.State.DEFAULT:
				if (disabled)
				{
					Deactivate(true);
				}
				else
				{
					Activate(true);
				}
				break;
			}
		}

		// Runs after the state restore, so displayName is "<missing>" until this point.
		GetComments();
	}

	/// <summary>
	/// Called during Update. Handles fading opacity of objects.
	/// </summary>
	protected virtual void Update()
	{
		if (disabled)
		{
			if (fade == Fade.INSTANT)
			{
				fadeAlpha = 0.0f;
			}
			else if (fadeAlpha != 0.0f)
			{
				// Alpha drops at a rate that takes the fade's millisecond value to go from 1 to 0,
				// e.g. FAST = 600 gives deltaTime / 0.6, so a full fade lasts 0.6 seconds at any
				// frame rate.
				fadeAlpha -= Time.deltaTime / ((float)fade / 1000.0f);
				// DeactivateDone runs only on the frame alpha crosses zero; afterwards the
				// fadeAlpha != 0 check stops it from running again each frame.
				if (fadeAlpha <= 0.0f)
				{
					DeactivateDone();
				}
			}
		}
		else
		{
			if (fade == Fade.INSTANT)
			{
				fadeAlpha = origAlpha;
			}
			else
			{
				fadeAlpha += Time.deltaTime / ((float)fade / 1000.0f);
			}
		}

		// The clamp keeps alpha between 0 and the material's starting alpha, so a fade-in never
		// overshoots a semi-transparent material and a fade-out never goes negative.
		fadeAlpha = Mathf.Clamp(fadeAlpha, 0.0f, origAlpha);

		if (GetComponent<Renderer>() != null && GetComponent<Renderer>().enabled == true)
		{
			GetComponent<Renderer>().material.SetFloat("_Opacity", fadeAlpha);
			if (GetComponent<Renderer>().material.HasProperty("_Color"))
			{
				Color c = GetComponent<Renderer>().material.color;
				GetComponent<Renderer>().material.color = new Color(c.r, c.g, c.b, fadeAlpha);
			}

			// Once fully faded the renderer is switched off, which also stops the opacity writes
			// above on later frames until Activate turns it back on.
			if (fadeAlpha == 0.0f)
			{
				GetComponent<Renderer>().enabled = false;
			}
		}

		// ConsoleController update
		if(ConsoleController.Instance && consoleHighlightDistance != ConsoleHighlightDistances.NEVER)
		{
			if(IsInCurrentGameTime)
				ConsoleUpdate();
			else
			{
				if (isHighlighted)
					RemoveConsoleHighlight();
			}
		}
	}
	
	public virtual void OnDestroy()
	{
		comments = null;
	}
	
	protected virtual void ActivateHighlights()
	{
		if(isHighlighted)
			CreateConsoleHighlight();
	}
	
	protected virtual void DeactivateHighlights()
	{
		if(isHighlighted)
			RemoveConsoleHighlight();
	}

	/// <summary>
	/// Gets the comments entity that contains all the object's comments
	/// </summary>
	protected void GetComments()
	{
		GameObject commentObj = GameObject.FindWithTag("COMMENT_PARSER");
		if (commentObj != null)
		{
			comments = commentObj.GetComponent<CommentsParser>();
			if (comments)
			{
				// get display name from comments
				
				displayName = comments.GetDisplayName(name);
			}

			if (displayName == string.Empty)
			{
				// The object name is used as the display name when the parser has none. With no
				// COMMENT_PARSER object at all, "<missing>" remains.
				displayName = name;
			}
		}
	}

	/// <summary>
	/// Called when the deactivation animation has completed
	/// </summary>
	protected virtual void DeactivateDone()
	{
		ClickableAnimation clickableAnim = GetComponent<ClickableAnimation>();
		if (clickableAnim != null)
		{
			clickableAnim.Stop();	// if it's not done already
		}

		if (GetComponent<Animation>() != null)
		{
			GetComponent<Animation>().Stop();
		}

		if (GetComponent<ParticleSystem>() != null)
		{
			GetComponent<ParticleSystem>().Stop();
		}
		
		AudioController clickableAudio = GetComponent<AudioController>();
		if (clickableAudio != null)
		{
			clickableAudio.Stop();
		}
	}

	protected virtual bool HasEnabledCollider()
	{
		foreach(Collider obj in cols)
		{
			if(obj.enabled)
			{
				return true;
			}
		}
		
		return false;
	}

	protected virtual void ConsoleUpdate()
	{
		if (!(consoleHighlightDistance != ConsoleHighlightDistances.NEVER &&
			ConsoleController.Instance &&
			ConsoleController.Instance.IsInConsoleMode &&
			Game.Hero &&
			ConsoleController.Instance.IsObjectHighlighting))
		{
			return;
		}
			
		walkDir = ConsoleController.Instance.GetWalkDirection();
		
		// Only the horizontal offset matters; an object exactly level with the hero on x counts as
		// being to the right.
		joeToObjDir = (transform.position.x - ConsoleController.Instance.HeroXPos < 0f) ? ConsoleWalkDirection.LEFT : ConsoleWalkDirection.RIGHT;
		
		highlightRange = ConsoleController.Instance.HighlightDistances[consoleHighlightDistance];
		distanceToHero = Mathf.Abs(transform.position.x - ConsoleController.Instance.HeroXPos);
		
		if (walkDir != ConsoleWalkDirection.STOP)
		{
			// Objects ahead of the hero in the walk direction highlight at full range and those
			// behind at half, e.g. a range of 4 highlights 4 units ahead but only 2 behind.
			rangeToUse = highlightRange * ((walkDir == joeToObjDir) ? 1f : .5f);
		}
		else
		{
			// While stopped, the last non-STOP direction decides which side gets the full range,
			// so highlights do not jump when the hero halts.
			rangeToUse = highlightRange * ((lastWalkDir == joeToObjDir) ? 1f : .5f);
		}
		
		if (distanceToHero <= rangeToUse)
		{
			if (!isHighlighted)
			{
				CreateConsoleHighlight();
			}
		}
		else
		{
			if (isHighlighted)
			{
				RemoveConsoleHighlight();
			}
		}
		
		// STOP is never stored, so lastWalkDir always holds the most recent real direction.
		if (walkDir != ConsoleWalkDirection.STOP)
			lastWalkDir = walkDir;
	}
	
	public virtual int GetCommentIndex()
	{
		return currentCommentIndex;
	}

	public virtual int GetLength()
	{
		return currentCommentLength;
	}

	public virtual void SetLength(int newLength)
	{
		currentCommentLength = newLength;
	}
	
	public virtual void SetCommentIndex(int index)
	{
		currentCommentIndex = index;
	}
	
	public virtual void CreateConsoleHighlight()
	{
		// Objects that are hidden, or whose colliders are all disabled, are never offered for
		// console selection.
		if (!ConsoleController.Instance || disabled || !HasEnabledCollider()) return;

		isHighlighted = true;
		
		GameObject objHighlight = Instantiate(ConsoleController.Instance.GetHighlightingPrefab());
		highlightObj = objHighlight.GetComponent<ConsoleObjectHighlight>();
		// The highlight is parented to the object, so it moves with it; it sits in front by
		// HIGHLIGHT_Z_POS on z.
		highlightObj.transform.parent = transform;
		highlightObj.transform.position = ConsolePosition + new Vector3(0f, 0f, HIGHLIGHT_Z_POS);

		ConsoleController.Instance.AddSelectableObject(this);
	}

	public virtual void RemoveConsoleHighlight()
	{
		// Skipped when there is no highlight object, so isHighlighted can remain true when
		// ConsoleController is absent.
		if (!ConsoleController.Instance || !highlightObj) return;

		ConsoleController.Instance.RemoveSelectableObject(this);
		
		isHighlighted = false;
		
		highlightObj.Hide(null);
		highlightObj = null;
	}
	
	public virtual void ConsoleDeselect()
	{
		if(highlightObj)
			highlightObj.Show(false);
	}
	
	public virtual void ConsoleSelect()
	{
		if (!ConsoleController.Instance || !highlightObj) return;
		
		highlightObj.Show(true);
	}
	
	/// <summary>
	/// Activates the game object and shows it.
	/// </summary>
	public virtual void Activate(bool isLoading = false)
	{
		// enable the box collider
		if (origBox == true)
		{
			GetComponent<BoxCollider>().enabled = true;
		}
		
		// enable the sphere collider
		if (origSphere == true)
		{
			GetComponent<SphereCollider>().enabled = true;
		}

		if (isLoading)
		{
			// When loading, alpha starts at 1 so the object appears at once instead of fading in
			// from 0; Update then clamps it to origAlpha.
			fadeAlpha = 1.0f;
		}
		
		// enable the renderer
		if (origRenderer == true)
		{
			GetComponent<Renderer>().enabled = true;

			if (isLoading)
			{
				GetComponent<Renderer>().material.SetFloat("_Opacity", fadeAlpha);

				// if this object has a new color stored in persistent data, load the material with it
				if (PersistentData.HasColor(name))
				{
					GetComponent<Renderer>().material.color = PersistentData.GetColor(name);
				}

				if (PersistentData.HasKey(name + PersistentData.TEXTURE_MAP))
				{
					string materialName = PersistentData.GetString(name + PersistentData.TEXTURE_MAP);
					Material matToSet = Resources.Load(materialName, typeof(Material)) as Material;
					SetTextureMap(gameObject, matToSet);
				}
			}
		}

		ParticleSystem ptc = GetComponent<ParticleSystem>();
		if (ptc)
		{
			ptc.enableEmission = true;
		}

		foreach(Renderer r in GetComponentsInChildren(typeof(Renderer)))
		{
			// Children are compared by name, so a child that shares the parent's name is left
			// untouched.
			if(name != r.name)
			{
				ptc = r.GetComponent<ParticleSystem>();
				if (ptc)
				{
					ptc.enableEmission = true;
				}
				r.enabled = true;
			}
		}

		var clickableAnim = GetComponent<ClickableAnimation>();
		if (clickableAnim != null)
		{
			clickableAnim.Play();
		}

		if (GetComponent<Animation>() != null)
		{
			GetComponent<Animation>().Play();
		}

		if (GetComponent<ParticleSystem>() != null)
		{
			// a particle system will not play without updating it using the Simulate(...) function
			// here we update it for 10 seconds
			GetComponent<ParticleSystem>().Simulate(10.0f, false);
			GetComponent<ParticleSystem>().Play();
		}

		AudioController clickableAudio = GetComponent<AudioController>();
		if (clickableAudio != null)
		{
			clickableAudio.Play(isLoading);
		}

		// Cleared last; Update then fades alpha up from its current value unless fade is INSTANT.
		disabled = false;
	}

	public virtual void ActivateWithChildren(bool isLoading = false)
	{
		// enable the box collider
		if (origBox == true)
		{
			GetComponent<BoxCollider>().enabled = true;
		}
		
		// enable the sphere collider
		if (origSphere == true)
		{
			GetComponent<SphereCollider>().enabled = true;
		}
		
		if (isLoading)
		{
			fadeAlpha = 1.0f;
		}
		
		// enable the renderer
		if (origRenderer == true)
		{
			GetComponent<Renderer>().enabled = true;
			
			if (isLoading)
			{
				GetComponent<Renderer>().material.SetFloat("_Opacity", fadeAlpha);
				
				// if this object has a new color stored in persistent data, load the material with it
				if (PersistentData.HasColor(name))
				{
					GetComponent<Renderer>().material.color = PersistentData.GetColor(name);
				}
				
				if (PersistentData.HasKey(name + PersistentData.TEXTURE_MAP))
				{
					string materialName = PersistentData.GetString(name + PersistentData.TEXTURE_MAP);
					Material matToSet = Resources.Load(materialName, typeof(Material)) as Material;
					SetTextureMap(gameObject, matToSet);
				}
			}
		}
		
		// Child clickables run their own full Activate, so each one handles its own colliders,
		// state and fade.
		foreach(ClickableObject o in GetComponentsInChildren(typeof(ClickableObject)))
		{
			if(name != o.name)
			{
				o.Activate();
			}
		}
		
		var clickableAnim = GetComponent<ClickableAnimation>();
		if (clickableAnim != null)
		{
			clickableAnim.Play();
		}
		
		if (GetComponent<Animation>() != null)
		{
			GetComponent<Animation>().Play();
		}
		
		if (GetComponent<ParticleSystem>() != null)
		{
			// a particle system will not play without updating it using the Simulate(...) function
			// here we update it for 10 seconds
			GetComponent<ParticleSystem>().Simulate(10.0f, false);
			GetComponent<ParticleSystem>().Play();
		}
		
		AudioController clickableAudio = GetComponent<AudioController>();
		if (clickableAudio != null)
		{
			clickableAudio.Play(isLoading);
		}
		
		disabled = false;
	}

	/// <summary>
	/// Deactivates the game object and hides it.
	/// </summary>
	public virtual void Deactivate(bool isLoading = false)
	{
		// disable the box collider
		if (origBox == true)
		{
			GetComponent<BoxCollider>().enabled = false;
		}
		
		// disable the sphere collider
		if (origSphere == true)
		{
			GetComponent<SphereCollider>().enabled = false;
		}

		ParticleSystem ptc = GetComponent<ParticleSystem>();
		if (ptc)
		{
			ptc.enableEmission = false;
		}
		else if (origRenderer && isLoading)
		{
			GetComponent<Renderer>().material.SetFloat("_Opacity", fadeAlpha);
		}

		foreach(Renderer r in GetComponentsInChildren(typeof(Renderer)))
		{
			if(name != r.name)
			{
				ptc = r.GetComponent<ParticleSystem>();
				if (ptc)
				{
					ptc.enableEmission = false;
				}
				else
				{
					// Child particle renderers stay enabled so particles already emitted can
					// finish instead of vanishing.
					r.enabled = false;
				}
			}
		}
		
		// Setting disabled starts the fade-out in Update; with INSTANT, DeactivateDone runs right
		// away here.
		disabled = true;

		if (fade == Fade.INSTANT)	// if no fade time between activation/deactivation, instantly disable things and return
		{
			DeactivateDone();
		}
		
		if(isHighlighted)
			RemoveConsoleHighlight();
	}
	
	public virtual void DeactivateWithChildren(bool isLoading = false)
	{
		// disable the box collider
		if (origBox == true)
		{
			GetComponent<BoxCollider>().enabled = false;
		}
		
		// disable the sphere collider
		if (origSphere == true)
		{
			GetComponent<SphereCollider>().enabled = false;
		}

		if (origRenderer && isLoading)
		{
			GetComponent<Renderer>().material.SetFloat("_Opacity", fadeAlpha);
		}
		
		foreach(ClickableObject o in GetComponentsInChildren(typeof(ClickableObject)))
		{
			if(name != o.name)
			{
				o.Deactivate();
			}
		}
		
		disabled = true;
		
		if (fade == Fade.INSTANT)	// if no fade time between activation/deactivation, instantly disable things and return
		{
			DeactivateDone();
		}
	}

	/// <summary>
	/// Plays a command to exit the comment state.
	/// </summary>
	public virtual void DoAction()
	{
		if (Game.DEBUG_BUILD) Debug.Log("(ClickableObject) - " + name + ".DoAction()");

		// Without a comments parser there is no action to look up, so nothing runs.
		if (comments == null) return;

		GameObject buttonsObj = GameObject.Find("newcam/camera/buttons");
		InventoryItem selectedItem = (buttonsObj != null) ? buttonsObj.GetComponent<ButtonsController>().GetSelectedItem() : null;
		// "none" is the key for an action with no inventory item selected.
		string withObjectName = (selectedItem != null) ? selectedItem.name : "none";
		
		string action = comments.GetAction(name, withObjectName);
		// Cleared before the commands run, so a "click" command inside the action sets it again
		// for the object it selects.
		PersistentData.SetString(PersistentData.CLICKED_OBJECT, string.Empty);
		ExecuteCommands(action);
	}
	
	/// <summary>
	/// Plays a comment if there are more comments to view, otherwise plays an action
	/// </summary>
	public virtual void DoComment()
	{
		if (Game.DEBUG_BUILD) Debug.Log("(ClickableObject) - " + name + ".DoComment()");

		// if no comments exist, go directly to doing the action.
		if (comments == null)
		{
			// Skips straight to the action when there is no comments parser; DoAction then returns
			// at once for the same reason.
			DoAction();
			return;
		}
		GameObject dialogObj = GameObject.Find("newcam/camera/dialog");
		GameObject buttonsObj = GameObject.Find("newcam/camera/buttons");
		InventoryItem selectedItem = (buttonsObj != null) ? buttonsObj.GetComponent<ButtonsController>().GetSelectedItem() : null;
		
		// if no dialog is up to display a comment, perform an action instead.
		if (!dialogObj)
		{
			DoAction();
		}
		else
		{
			string withObjectName = selectedItem ? selectedItem.name : "none";
			// With an inventory item selected the first comment for that pairing is always shown
			// and the cycling index is not advanced; otherwise the index is used and then
			// incremented for the next click.
			string comment = selectedItem ? comments.GetText(name, withObjectName, 0) : comments.GetText(name, withObjectName, currentCommentIndex++); // Seed first comment from selected item
			currentCommentLength = comments.GetLastTextLength();
			// Wraps the index into the length of the text just fetched, e.g. index 3 with 3
			// comments becomes 0 so the next click starts over. A length of zero here throws a
			// divide-by-zero.
			currentCommentIndex %= comments.GetLastTextLength();
			
			// bail if no comments exist for this object
			if (comment != string.Empty)
			{
				DialogController dialogController = dialogObj.GetComponent<DialogController>();
				if (dialogController)
				{
					// DoAction is passed as the callback, so the action runs only after the dialog
					// finishes with the comment.
					dialogController.SetDialogMessage (this, comment, withObjectName, DoAction);
				}
			}
			else
			{
				DoAction();
			}
		}
	}
	
	/// <summary>
	/// Called when the object is first clicked
	/// </summary>
	public virtual bool Select()
	{
		if (Game.DEBUG_BUILD) Debug.Log("(ClickableObject) - " + name + ".Select()");
		
		LevelManager levManager = Camera.main.GetComponent<LevelManager>();
		if (levManager != null)
		{
			Tracker.LogEvent("click", "name", levManager.GetCurLevel() + "." + name);
		}
		else
		{
			MenuLevelManager menuLevManager = Camera.main.GetComponent<MenuLevelManager>();
			if (menuLevManager != null)
			{
				Tracker.LogEvent("click", "name", menuLevManager.GetCurLevel() + "." + name);
			}
		}

		DoComment();
		
		return true;
	}

	/// <summary>
	/// Called when the finger is dragging on the object (scrolling on it)
	/// </summary>
	/// <param name='fingerPos'>
	/// The current position of the finger.
	/// </param>
	public virtual void Scroll(Vector2 fingerPos)
	{
		// display the name of the object in the action box
		if (showWalkToMessage==true)
		{
			DialogController dialogController = FindObjectOfType<DialogController>();
			if (dialogController != null)
			{
				dialogController.SetActionMessage(CommentsParser.GetStaticText("what_is") + " " + displayName);
			}
		}		
	}
	
	/// <summary>
	/// Called when the object is released (no longer clicked).
	/// </summary>
	public virtual void Release()
	{
	}
	
	/// <summary>
	/// Called when the object is no longer selected. Called instantly, not deferred until the object
	/// is released.
	/// </summary>
	public void Unselect()
	{
	}

	/// <summary>
	/// Gets the type of the clickable object.
	/// </summary>
	/// <returns>
	/// The clickable type.
	/// </returns>
	public ClickableType GetClickableType()
	{
		return type;
	}

	public string GetDisplayName()
	{
		return displayName;
	}

	// debug visualization of clickable area
	protected virtual void OnDrawGizmosSelected()
	{
	}
}
