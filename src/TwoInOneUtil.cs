/*
 * Tracks a tablet or non-tablet mode in a static nullable Mode. OnModeChanged acts only on a real
 * change: it stores the new mode and raises ModeChanged. If a MenuLevelManager exists, it switches
 * between the PC and merged chapter scenes; otherwise it reselects the current inventory item.
 * Finally UpdateGame sets Game's interaction type and chapter selection type from the mode. Awake
 * destroys the object this component sits on, so Mode keeps its static default unless other code
 * changes it.
 */
using UnityEngine;
using System;

public class TwoInOneUtil : MonoBehaviour
{
    public enum TwoInOneMode
    {
        Tablet,
        NonTablet,
    };

    /// <summary>
    /// Starts as NonTablet. A null value counts as different from every mode in OnModeChanged.
    /// </summary>
    public static TwoInOneMode? Mode = TwoInOneMode.NonTablet;

    [SerializeField]
    private bool _debugSwitch;

    public event Action<TwoInOneMode> ModeChanged;

    protected void OnModeChanged(TwoInOneMode newMode)
    {
        if(!Mode.HasValue || Mode.Value != newMode)
        {
            Mode = newMode;

            // The handler is copied to a local, so a subscriber removed between the null check and
            // the call cannot cause a null invocation.
            var handler = ModeChanged;
            if(handler != null)
            {
                handler(newMode);
            }

            if(Game.DEBUG_BUILD)
            {
                Debug.Log("("+GetType()+")"+" - Changing to " + (Mode == TwoInOneMode.Tablet && Mode.HasValue ? "Tablet" : "NonTablet"));
            }

            MenuLevelManager menuLevelManager = FindObjectOfType<MenuLevelManager>();
            if(menuLevelManager)
            {
                if(Mode == TwoInOneMode.Tablet && Mode.HasValue)
                {
                    // The scene is swapped only from the other layout. For example, switching to
                    // Tablet while the PC chapters scene is open loads the merged chapters scene.
                    if(menuLevelManager.GetCurLevel() == Game.PC_CHAPTERS_SCENE)
                    {
                        menuLevelManager.LoadNewLevel(Game.MERGED_CHAPTERS_SCENE, true);
                    }
                }
                else if(Mode == TwoInOneMode.NonTablet && Mode.HasValue)
                {
                    if(menuLevelManager.GetCurLevel() == Game.MERGED_CHAPTERS_SCENE)
                    {
                        menuLevelManager.LoadNewLevel(Game.PC_CHAPTERS_SCENE, true);
                    }
                }
            }
            else
            {
                ButtonsController buttonsController = FindObjectOfType<ButtonsController>();
                //Buttons controller may enter "two in one" mode if the items become disabled
                //so force an update
                if(buttonsController)
                {
                    InventoryItem selectedItem = buttonsController.GetSelectedItem();
                    if(selectedItem)
                    {
                        // The same item is passed to Select before and after UpdateGame, so the
                        // controller handles it once under the previous interaction settings and
                        // once under the new ones.
                        buttonsController.Select(selectedItem);
                        UpdateGame();
                        buttonsController.Select(selectedItem);
                    }
                }
            }

            UpdateGame();
        }
    }

    protected void UpdateGame()
    {
        // A null Mode falls to the else branch, which gives mouse input and PC chapter selection.
        if(Mode == TwoInOneMode.Tablet && Mode.HasValue)
        {
            Game.CurrentUserInteraction = UserInteractionType.TOUCH;
            Game.CHAPTER_SELECTION_TYPE = ChapterSelectionType.MERGED;
        }
        else
        {
            Game.CurrentUserInteraction = UserInteractionType.MOUSE;
            Game.CHAPTER_SELECTION_TYPE = ChapterSelectionType.PC;
        }
    }

    protected void OnGUI()
    {
    }

    protected void Awake()
    {
        Destroy(this.gameObject);
    }

    public void Start()
    {
    }

    private void BatteryCheck()
    {
        var isCharging = SystemPower.ACPowerPluggedIn();
        // While on AC power, the frame rate is set to -1, the platform default; on battery it is
        // capped at 30 fps.
        Application.targetFrameRate = isCharging ? -1 : 30;
    }

    protected void OnDestroy()
    {
        // Cancels any pending or repeating Invoke of BatteryCheck on this component.
        CancelInvoke("BatteryCheck");
    }
}
