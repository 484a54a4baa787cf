/*
 * Places a clickable object on the console navigation grid kept by ConsoleController. Awake keeps
 * only the first ConsoleButton on the object and caches its ClickableObject. Start waits for the
 * end of the frame, snaps the world position to grid coordinates and registers, then subscribes so
 * the controller can ask buttons to register again. OnDisable unsubscribes and removes the button,
 * and Select forwards to the ClickableObject.
 */
using UnityEngine;
using System.Collections;

public class ConsoleButton : MonoBehaviour
{
    public bool ShouldBeSelectedFirstHorizontal
    {
        get { return shouldBeSelectedFirstHorizontal; }
        set { shouldBeSelectedFirstHorizontal = value; }
    }

    public bool ShouldOverrideYPosValue
    {
        get { return shouldOverrideYPosValue; }
        set { shouldOverrideYPosValue = value; }
    }
    public int OverrideYPosValue
    {
        get { return overrideYPosValue; }
        set { overrideYPosValue = value; }
    }

    public int XPosition
    {
        private set { xPos = value; }
        get { return xPos; }
    }
    public int YPosition
    {
        private set { yPos = value; }
        get { return yPos; }
    }
    public bool ClickOnHighlight
    {
        get { return clickOnHighlight; }
    }
    public bool ShouldDisplayHighlight
    {
        get { return shouldDisplayHighlight; }
        set { shouldDisplayHighlight = value; }
    }
    public GameObject SpecialHighlightPrefab
    {
        get { return specialHighlightPrefab; }
    }

    public bool ShouldTurnAlphaToOne
    {
        get { return shouldTurnAlphaToOne; }
        set { shouldTurnAlphaToOne = value; }
    }

    public float NotHighlightedAlpha
    {
        get { return notHighlightedAlpha; }
        set { notHighlightedAlpha = value; }
    }

    [SerializeField]
    protected bool clickOnHighlight;
    [SerializeField]
    protected bool shouldHighlightOnStart;
    [SerializeField]
    protected bool shouldDisplayHighlight = true;
    [SerializeField]
    protected bool shouldOverrideYPosValue;
    [SerializeField]
    protected int overrideYPosValue;
    [SerializeField]
    protected bool shouldBeSelectedFirstHorizontal;
    [SerializeField]
    protected GameObject specialHighlightPrefab;
    [SerializeField]
    protected bool shouldTurnAlphaToOne;
    [SerializeField]
    protected float notHighlightedAlpha;

    protected int xPos;
    protected int yPos;

    protected ClickableObject clickObject;

    void Awake()
    {
        // GetComponent returns the first ConsoleButton on the object, so any extra copy removes
        // itself before caching anything.
        if (GetComponent<ConsoleButton>() != this)
        {
            Destroy(this);
            return;
        }

        clickObject = GetComponent<ClickableObject>();


        // On console a button with this flag set starts dimmed to notHighlightedAlpha.
        if (Game.IsUsingConsole && shouldTurnAlphaToOne)
        {
            SetAlpha(notHighlightedAlpha);
        }
    }


    IEnumerator Start()
    {
        // The position is read only after this frame ends, so moves made during the first frame
        // are taken into account.
        yield return new WaitForEndOfFrame();

        CalculateXAndY();

        RegisterToController();
        
        if (ConsoleController.Instance)
        {
            ConsoleController.Instance.OnReregisterConsoleButtons += RegisterToController;
            if (shouldHighlightOnStart)    
            {
                ConsoleController.Instance.HighlightMenuButton(this);
            }
        }
    }

    void OnDisable()
    {
        if (ConsoleController.Instance)
        {
            ConsoleController.Instance.OnReregisterConsoleButtons -= RegisterToController;
            UnregisterToController();
        }
    }

    private void CalculateXAndY()
    {
        int oldXPos = xPos;
        int oldYPos = yPos;

        // The cast binds before the negation, so x is truncated toward zero and then negated: 3.7
        // gives -3 and -3.7 gives 3.
        xPos = (int)transform.position.x * -1;

        if (shouldOverrideYPosValue)
        {
            yPos = overrideYPosValue;
        }
        else{
            // Rounds y to the nearest multiple of HEIGHT_INTERVALS: with an interval of 2, y 2.9
            // gives Floor(1.45 + 0.5) = 1, then 2.
            yPos = (int)(Mathf.Floor(transform.position.y/ConsoleController.HEIGHT_INTERVALS + .5f)*ConsoleController.HEIGHT_INTERVALS);
        }

        // A changed position re-registers the button so the controller sees its new coordinates.
        if (oldXPos != xPos || oldYPos != yPos)
        {
            UnregisterToController();
            RegisterToController();
        }
    }

    /// <summary>
    /// Returns false when the object has no ClickableObject.
    /// </summary>
    public bool Select()
    {
        if (clickObject)
        {
            return clickObject.Select();
        }

        return false;
    }

    public void RegisterToController()
    {
        // Disabled clickables never join the navigation grid. Unregistering does not test this, so
        // a button disabled after registering is still removed.
        if (ConsoleController.Instance && clickObject  && (clickObject.disabled == false))
        {
            ConsoleController.Instance.AddMenuButton(this);
        }
    }
    
    public void UnregisterToController()
    {
        if (ConsoleController.Instance && clickObject)
        {
            ConsoleController.Instance.RemoveMenuButton(this);
        }
    }

    public void SetAlpha(float alpha)
    {
        // Only the first Renderer found in the hierarchy is changed, and Renderer.material gives
        // that renderer its own material instance, so other objects sharing the material keep
        // their opacity.
        Renderer rend = GetComponentInChildren<Renderer>();

        if (rend)
        {
            Material mat = rend.material;

            if (mat)
            {
                mat.SetFloat("_Opacity", alpha);
            }
        }
    }
}
