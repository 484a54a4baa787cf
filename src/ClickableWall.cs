using UnityEngine;

/// <summary>
/// Class to enable some easy identification of walls in the level
/// without having to check name strings.
/// 
/// A proper structure is necessary so in the console version we can
/// disable certain key interaction elements, such as the inventory
/// display, clicking objects, etc
/// </summary>

public class ClickableWall : ClickableObject
{
    [SerializeField]
    private bool disableConsoleMovement;
    [SerializeField]
    private bool disableConsoleClicking;
    [SerializeField]
    private bool disableConsoleCursor;
    
    public bool DisablesConsoleMovement
    {
        get
        {
            return disableConsoleMovement;
        }
    }
    
    public bool DisablesConsoleClicking
    {
        get
        {
            return disableConsoleClicking;
        }
    }
    
    public bool DisablesConsoleCursor
    {
        get
        {
            return disableConsoleCursor;
        }
    }

    /// <summary>
    /// Null when the wall has no BoxCollider.
    /// </summary>
    public BoxCollider ColliderBox { get; protected set; }
    
    protected override void Awake() {
        base.Awake();
        // Set after base.Awake so the base class cannot overwrite the wall type.
        type = ClickableType.wall;
        
        ColliderBox = GetComponent<BoxCollider>();
    }
    
    
    /// <summary>
    /// No base call; the only enable behaviour is registering with the console controller, which
    /// happens only if that controller already exists when this wall is enabled.
    /// </summary>
    protected override void OnEnable() {
        if (ConsoleController.Instance) {
                ConsoleController.Instance.AddWallObject(this);
            }
    }

    
    protected override void Start() {
        base.Start();

    }

    protected override void ConsoleUpdate()
    {
        
    }

    /// <summary>
    /// Handle a click on the object
    /// </summary>

    public override bool Select()
    {
		// Walls never handle a click.
		return false;
	}
    
    /// <summary>
    /// Handle a press on the object
    /// </summary>
    public override void Scroll(Vector2 fingerPos) {
    }
}
