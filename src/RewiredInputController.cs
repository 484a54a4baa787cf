/*
 * Polls one Rewired player each time CheckInput runs and copies its buttons and axes into
 * properties that other code can read but only this class and its subclasses can set. Each Get
 * helper wraps its Rewired query so that any exception yields false or 0. Each helper also ORs its
 * result into DetectedConsoleInput, which CheckInput clears first and then uses to switch
 * Game.CurrentUserInteraction to CONSOLE. GetAxisDown turns stick axes into one-shot presses
 * through the per-direction latch fields. The object survives scene loads and looks up its player
 * once in Awake.
 */
using UnityEngine;
using Rewired;

public class RewiredInputController : MonoBehaviour
{
    public const int PLAYER_ID = 0;
    /// <summary>
    /// A stick must pass ±0.4 before GetAxisDown reports a press; e.g. -0.5 on the horizontal axis
    /// counts as LEFT, -0.3 does not.
    /// </summary>
    public const float MOVE_DEAD_ZONE = 0.4f;

    /// <summary>
    /// GetAxisDown latches: set when the stick passes the dead zone in that direction and cleared
    /// when it comes back, so a held stick yields one press.
    /// </summary>
    protected bool isLeftAxisDown = false;
    protected bool isRightAxisDown = false;
    protected bool isUpAxisDown = false;
    protected bool isDownAxisDown = false;
    /// <summary>
    /// The Horizontal setter clears this whenever the horizontal axis reads exactly 0, so once set
    /// it holds until such a reading.
    /// </summary>
    protected bool requireRemove = false;

    private float horiz = 0.0f;

    protected Rewired.Player player;

    public Vector2 CursorMovement
    {
        get;
        protected set;
    }

    public float Vertical
    {
        get;
        protected set;
    }

    public bool LeftAxisDown
    {
        get;
        protected set;
    }

    public bool RightAxisDown
    {
        get;
        protected set;
    }

    public bool UpAxisDown
    {
        get;
        protected set;
    }

    public bool DownAxisDown
    {
        get;
        protected set;
    }

    public bool ClickUp
    {
        get;
        protected set;
    }

    public bool CancelUp
    {
        get;
        protected set;
    }

    public bool NextInvUp
    {
        get;
        protected set;
    }

    public bool PrevInvUp
    {
        get;
        protected set;
    }

    public bool RunLeft
    {
        get;
        protected set;
    }

    public bool RunRight
    {
        get;
        protected set;
    }

    public bool RunLeftUp
    {
        get;
        protected set;
    }

    public bool RunRightUp
    {
        get;
        protected set;
    }

    public bool StartUp
    {
        get;
        protected set;
    }

    public bool DPadLeft
    {
        get;
        protected set;
    }

    public bool DPadRight
    {
        get;
        protected set;
    }

    public bool DPadUp
    {
        get;
        protected set;
    }

    public bool DPadDown
    {
        get;
        protected set;
    }

    public bool DPadLeftDown
    {
        get;
        protected set;
    }

    public bool DPadRightDown
    {
        get;
        protected set;
    }

    public bool DPadUpDown
    {
        get;
        protected set;
    }

    public bool DPadDownDown
    {
        get;
        protected set;
    }

    public bool TimeMachineUp
    {
        get;
        protected set;
    }

    public bool DetectedConsoleInput
    {
        get;
        protected set;
    }

    public bool RequireRemove
    {
        get
        {
            return requireRemove;
        }
        set
        {
            requireRemove = value;
        }
    }

    public float Horizontal
    {
        get
        {
            return horiz;
        }
        protected set
        {
            // Exact zero only; any small non-zero reading keeps requireRemove set.
            if (value == 0.0f)
            {
                requireRemove = false;
            }
            horiz = value;
        }
    }

    protected void Awake()
    {
        DontDestroyOnLoad(gameObject);
        player = Rewired.ReInput.players.GetPlayer(PLAYER_ID);
    }

    protected bool GetButtonUp(ConsoleButtons button)
    {
        try
        {
            // Any exception raised while querying Rewired is swallowed and read as not pressed, so
            // one failed query does not stop CheckInput.
            bool val = player.GetButtonUp((int)button);
            // ORed in, so a query can only raise the flag; only CheckInput lowers it.
            DetectedConsoleInput = val || DetectedConsoleInput;
            return val;
        }
        catch
        {
            return false;
        }
    }

    protected bool GetButtonDown(ConsoleButtons button)
    {
        try
        {
            bool val = player.GetButtonDown((int)button);
            DetectedConsoleInput = val || DetectedConsoleInput;
            return val;
        }
        catch
        {
            return false;
        }
    }

    protected bool GetButton(ConsoleButtons button)
    {
        try
        {
            bool val = player.GetButton((int)button);
            DetectedConsoleInput = val || DetectedConsoleInput;
            return val;
        }
        catch
        {
            return false;
        }
    }

    public float GetAxis(ConsoleAxis axis)
    {
        try
        {
            float val = player.GetAxis((int)axis);
            // Any non-zero value counts as console input, even one inside MOVE_DEAD_ZONE.
            DetectedConsoleInput = val != 0.0f || DetectedConsoleInput;
            return val;
        }
        catch
        {
            return 0;
        }
    }

    protected bool GetAxisDown(ConsoleDirections axisDir)
    {
        // LEFT and RIGHT read the horizontal axis and UP and DOWN the vertical; negative values
        // mean left or down, positive right or up.
        ConsoleAxis axisToCheck = (axisDir == ConsoleDirections.LEFT || axisDir == ConsoleDirections.RIGHT) ? ConsoleAxis.HORIZONTAL : ConsoleAxis.VERTICAL;
        float currVal = GetAxis(axisToCheck);
        bool replyVal = false;

        if(axisDir == ConsoleDirections.LEFT)
        {
            if(currVal < -MOVE_DEAD_ZONE)
            {
                // True only on the call where the latch turns on; e.g. readings -0.6, -0.8, -0.2,
                // -0.7 over four calls give true, false, false, true.
                if(!isLeftAxisDown)
                {
                    isLeftAxisDown = true;
                    replyVal = true;
                }
            }
            else if(isLeftAxisDown)
            {
                isLeftAxisDown = false;
            }
        }
        else if(axisDir == ConsoleDirections.DOWN)
        {
            if(currVal < -MOVE_DEAD_ZONE)
            {
                if(!isDownAxisDown)
                {
                    isDownAxisDown = true;
                    replyVal = true;
                }
            }
            else if(isDownAxisDown)
            {
                isDownAxisDown = false;
            }
        }
        else if(axisDir == ConsoleDirections.UP)
        {
            if(currVal > MOVE_DEAD_ZONE)
            {
                if(!isUpAxisDown)
                {
                    isUpAxisDown = true;
                    replyVal = true;
                }
            }
            else if(isUpAxisDown)
            {
                isUpAxisDown = false;
            }
        }
        else if(axisDir == ConsoleDirections.RIGHT)
        {
            if(currVal > MOVE_DEAD_ZONE)
            {
                if(!isRightAxisDown)
                {
                    isRightAxisDown = true;
                    replyVal = true;
                }
            }
            else if(isRightAxisDown)
            {
                isRightAxisDown = false;
            }
        }

        DetectedConsoleInput = replyVal || DetectedConsoleInput;

        return replyVal;
    }

    public void CheckInput()
    {
        // Cleared first so the flag reflects only this pass.
        DetectedConsoleInput = false;

        // The cursor's horizontal axis is negated, so a positive CURSOR_HORIZONTAL reading gives a
        // negative x.
        CursorMovement = new Vector2(-GetAxis(ConsoleAxis.CURSOR_HORIZONTAL), GetAxis(ConsoleAxis.CURSOR_VERTICAL));

        // Each direction is tested once per pass; a second GetAxisDown call in the same frame
        // would find its latch set and return false.
        LeftAxisDown = GetAxisDown(ConsoleDirections.LEFT);
        RightAxisDown = GetAxisDown(ConsoleDirections.RIGHT);
        UpAxisDown = GetAxisDown(ConsoleDirections.UP);
        DownAxisDown = GetAxisDown(ConsoleDirections.DOWN);

        ClickUp = GetButtonUp(ConsoleButtons.CLICK);
        CancelUp = GetButtonUp(ConsoleButtons.CANCEL);
        NextInvUp = GetButtonUp(ConsoleButtons.NEXT_INVENTORY);
        PrevInvUp = GetButtonUp(ConsoleButtons.PREV_INVENTORY);

        RunLeft = GetButton(ConsoleButtons.RUN_LEFT);
        RunRight = GetButton(ConsoleButtons.RUN_RIGHT);
        // Run buttons are read both held and released, so callers get the held state and the
        // release frame.
        RunLeftUp = GetButtonUp(ConsoleButtons.RUN_LEFT);
        RunRightUp = GetButtonUp(ConsoleButtons.RUN_RIGHT);
        StartUp = GetButtonUp(ConsoleButtons.START);

        DPadLeft = GetButton(ConsoleButtons.DPAD_LEFT);
        DPadRight = GetButton(ConsoleButtons.DPAD_RIGHT);
        DPadUp = GetButton(ConsoleButtons.DPAD_UP);
        DPadDown = GetButton(ConsoleButtons.DPAD_DOWN);

        DPadLeftDown = GetButtonDown(ConsoleButtons.DPAD_LEFT);
        DPadRightDown = GetButtonDown(ConsoleButtons.DPAD_RIGHT);
        DPadUpDown = GetButtonDown(ConsoleButtons.DPAD_UP);
        DPadDownDown = GetButtonDown(ConsoleButtons.DPAD_DOWN);

        TimeMachineUp = GetButtonUp(ConsoleButtons.TIME_MACHINE);

        // The movement axes have already been read inside GetAxisDown, so any non-zero stick value
        // has raised the flag before this check.
        if (DetectedConsoleInput)
        {
            Game.CurrentUserInteraction = UserInteractionType.CONSOLE;
        }

        // Written through the property so that an exact 0 reading clears requireRemove.
        Horizontal = GetAxis(ConsoleAxis.HORIZONTAL);
        Vertical = GetAxis(ConsoleAxis.VERTICAL);
    }
}
