using UnityEngine;

//Creates a SpriteRenderer for a button base that scales based on the size of the sprite
[ExecuteInEditMode]
public class ButtonAutoScale : MonoBehaviour
{
	/// <summary>
	/// Center grows both ways from the middle; Left and Right keep that end fixed and grow away
	/// from it.
	/// </summary>
	private enum ScaleDirection
	{
		Center,
		Left,
		Right,
	}
	
	[SerializeField] bool runInUpdate = false;//Probably only need to run this scaling in the Editor
	[SerializeField] bool keepEnabled;
	public bool RunInUpdate
	{
		get
		{
			return runInUpdate;
		}
		set
		{
			runInUpdate = value;
		}
	}
	[SerializeField] ScaleDirection direction = ScaleDirection.Center;
	[SerializeField] float edgePosAdjust = 0.0f;
	[SerializeField] float colliderSizeAdjust = 0.0f;
	[SerializeField] float padding = 0.0f;
	[SerializeField] float buttonSpacing = 0.0f; //If attached to a button position is set to the side of left or right button padding is currently ignored
	
	//These could have been legacy GameObject but they are now Transforms so I left them alone because everything works
	[SerializeField] Transform right;
	[SerializeField] Transform middle;
	[SerializeField] Transform left;
	[SerializeField] Transform buttonIcon;
	
	[SerializeField] CapsuleCollider capsCollider;
	
	//This is mainly used to adjust a button like the continue game button based on another buttons size.
	[SerializeField] ButtonAutoScale leftButton;
	[SerializeField] ButtonAutoScale rightButton;
	
	//Start() is generally called after awake() unless this script is instantiated and not started so for settings dependent things
	bool rescaleOnStart = false;
	
	/// <summary>
	/// Converts padding or text width into middle piece scale; this assumes the middle sprite is
	/// about ten units wide at scale 1.
	/// </summary>
	float MIDDLE_ADJUST = 0.1f;
	
	float otherButtonSpacing;
	float otherButtonEdgeXPos;
	Vector2 textmeshSize = Vector2.zero;
	TextMesh textMesh;
	Transform trans;
	
	void Awake()
	{
		trans = transform;
		AreUnityAllVariablesAssigned();
		// Assumes buttonIcon is set; the assert above only logs and does not stop this line.
		textMesh = buttonIcon.GetComponent<TextMesh>();
		ScaleButton();
		//This script disables itself after awake if not in the editor and the game isn't run in update.
		//The effect is that the object will look correctly scaled if this script is not attached
		//We are not calling ScaleButton() from Start() inside this if statement because this script will be disabled so start will not be run.
		if(!runInUpdate && !keepEnabled && !Application.isEditor)
			enabled = false;
	}
	
	void Start()
	{
		if(rescaleOnStart)
			ScaleButton();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(runInUpdate)
			ScaleButton();
	}
	
	/// <summary>
	/// Asserts every unity variable assigned.
	/// </summary>
	/// <returns><c>true</c>, if unity variables are assigned, <c>false</c> otherwise.</returns>
	private bool AreUnityAllVariablesAssigned()
	{
		// The messages for right and left are swapped relative to the fields they check.
		bool toReturn =                                       HelperFuncs.Assert(this, right != null, "left is null");
		toReturn = toReturn &&                                HelperFuncs.Assert(this, middle != null, "middle is null");
		toReturn = toReturn &&                                HelperFuncs.Assert(this, left != null, "right is null");
		toReturn = toReturn &&                                HelperFuncs.Assert(this, buttonIcon != null, "buttonIcon is null");
		
		return toReturn;
	}
	
	/// <summary>
	/// Scales the button to fit around the given button icon.
	/// </summary>
	private void ScaleButton()
	{
		if(textMesh)
			CalculateWithTextMesh();
		else
			CalculateWithImage();
		
        if (Game.IsUsingConsole && ConsoleController.Instance)
        {
            Transform consoleButtonImages = ConsoleController.Instance.MenuHighlight;
            if (consoleButtonImages && consoleButtonImages.parent == trans)
            {
                Transform consoleLeft = consoleButtonImages.FindChild("left");
                Transform consoleMiddle = consoleButtonImages.FindChild("middle");
                Transform consoleRight = consoleButtonImages.FindChild("right");

                if (consoleRight && consoleMiddle && consoleLeft)
                {
                    // The console highlight mirrors the frame: its right piece copies left and its
                    // left piece copies right.
                    consoleRight.localPosition = left.localPosition;
                    consoleRight.localScale = left.localScale;
                    consoleMiddle.localPosition = middle.localPosition;
                    consoleMiddle.localScale = middle.localScale;
                    consoleLeft.localPosition = right.localPosition;
                    consoleLeft.localScale = right.localScale;
                }
            }
            
        }
		
		//Adjust the button to the side of another button (Used to adjust levelcomplete button next to the next level
		// and previous level buttons
		if(rightButton)
			rightButton.PositionAdjust(right.position.x, buttonSpacing);
		if(leftButton)
			leftButton.PositionAdjust(left.position.x, buttonSpacing);
	}
    
    private void CalculateWithImage()
    {
        if (!trans)
        {
            return;
        }

        if (Application.isPlaying)
        {
            
            // Zero means no neighbour has called PositionAdjust; a neighbour edge exactly at x = 0
            // is treated the same way.
            if (otherButtonEdgeXPos != 0)
            {
                if (otherButtonEdgeXPos > trans.position.x)
                {
                    
                    trans.position = new Vector3(otherButtonEdgeXPos - otherButtonSpacing - middle.localScale.x, trans.position.y, trans.position.z);
                }
                else
                {
                    trans.position = new Vector3(otherButtonEdgeXPos + otherButtonSpacing + middle.localScale.x, trans.position.y, trans.position.z);
                }
            }
        }

        switch(direction)
		{
			case ScaleDirection.Center:
                // Positions are divided by lossyScale so the pieces keep the same world spacing
                // under a scaled parent.
                left.localPosition = new Vector3((edgePosAdjust + padding) * 0.5f / trans.lossyScale.x, left.localPosition.y, left.localPosition.z);	
                middle.localPosition = new Vector3(0, middle.localPosition.y, middle.localPosition.z);
                right.localPosition = new Vector3(-((edgePosAdjust + padding) * 0.5f) / trans.lossyScale.x, right.localPosition.y, right.localPosition.z);
				break;
			case ScaleDirection.Left:
                left.localPosition = new Vector3(0 , left.localPosition.y, left.localPosition.z);
                middle.localPosition = new Vector3((edgePosAdjust + padding) * 0.5f, middle.localPosition.y, middle.localPosition.z);
                right.localPosition = new Vector3((edgePosAdjust + padding) * 0.5f + middle.localPosition.x, right.localPosition.y, right.localPosition.z);
				break;
			case ScaleDirection.Right:
                right.localPosition = new Vector3(0, right.localPosition.y, right.localPosition.z);
                middle.localPosition = new Vector3(-(edgePosAdjust + padding) * 0.5f, middle.localPosition.y, middle.localPosition.z);
                left.localPosition = new Vector3(-((edgePosAdjust + padding) * 0.5f) + middle.localPosition.x, left.localPosition.y, left.localPosition.z);
				break;
			default:
				Debug.LogError("("+GetType()+") - Error: Unknown value in direction: " + direction);
				break;
		}
		
        middle.localScale = new Vector3(padding * MIDDLE_ADJUST / trans.lossyScale.x, middle.localScale.y, middle.localScale.z);
        buttonIcon.localPosition = new Vector3(middle.localPosition.x, buttonIcon.localPosition.y, buttonIcon.localPosition.z);
		

        if (capsCollider)
		{
            capsCollider.height = padding / Mathf.Abs(trans.lossyScale.x) + colliderSizeAdjust;
            capsCollider.center = middle.localPosition;
		}
    }

    private void CalculateWithTextMesh()
    {
        // Padding is added to the text width, so the frame and collider cover text plus padding.
        textmeshSize = HelperFuncs.Area(textMesh);
        textmeshSize.x += padding;
        if (Application.isPlaying)
        {
            if (otherButtonEdgeXPos != 0)
            {
                // As in the image case, the button stays on its own side of the neighbour's edge.
                if (otherButtonEdgeXPos > trans.position.x)
                {                    
                    trans.position = new Vector3(otherButtonEdgeXPos - otherButtonSpacing - textmeshSize.x * 0.5f, trans.position.y, trans.position.z);
                }
                else
                {                    
                    trans.position = new Vector3(otherButtonEdgeXPos + otherButtonSpacing + textmeshSize.x * 0.5f, trans.position.y, trans.position.z);
                }                
            }
        }

        switch(direction)
		{
			case ScaleDirection.Center:
                right.localPosition = new Vector3((textmeshSize.x + edgePosAdjust) * -0.5f / trans.lossyScale.x, right.localPosition.y, right.localPosition.z);			
                left.localPosition = new Vector3(-((textmeshSize.x + edgePosAdjust) * -0.5f) / trans.lossyScale.x, left.localPosition.y, left.localPosition.z);
                middle.localScale = new Vector3(textmeshSize.x * MIDDLE_ADJUST / trans.lossyScale.x, middle.localScale.y, middle.localScale.z);
                middle.localPosition = new Vector3(0, middle.localPosition.y, middle.localPosition.z);
				break;
			case ScaleDirection.Left:
                right.localPosition = new Vector3(textmeshSize.x + edgePosAdjust * 0.5f, right.localPosition.y, right.localPosition.z);
                left.localPosition = new Vector3(-edgePosAdjust * 0.5f , left.localPosition.y, left.localPosition.z);
                middle.localScale = new Vector3(textmeshSize.x * MIDDLE_ADJUST / trans.lossyScale.x, middle.localScale.y, middle.localScale.z);
                middle.localPosition = new Vector3(textmeshSize.x * 0.5f, middle.localPosition.y, middle.localPosition.z);
				break;
			case ScaleDirection.Right:
                right.localPosition = new Vector3(edgePosAdjust * 0.5f, right.localPosition.y, right.localPosition.z);
                left.localPosition = new Vector3(-textmeshSize.x - edgePosAdjust * 0.5f, left.localPosition.y, left.localPosition.z);
                middle.localScale = new Vector3(textmeshSize.x * MIDDLE_ADJUST / trans.lossyScale.x, middle.localScale.y, middle.localScale.z);
                middle.localPosition = new Vector3(-textmeshSize.x * 0.5f, middle.localPosition.y, middle.localPosition.z);
				break;
			default:
				Debug.LogError("("+GetType()+") - Error: Unknown value in direction: " + direction);
				break;
		}
		
        buttonIcon.localPosition = new Vector3(middle.localPosition.x, buttonIcon.localPosition.y, buttonIcon.localPosition.z);
		
		if (capsCollider)
		{
			// Abs keeps the collider height positive when the button is mirrored with a negative
			// scale.
			capsCollider.height = textmeshSize.x / Mathf.Abs(trans.lossyScale.x) + colliderSizeAdjust;
			capsCollider.center = middle.localPosition;
		}
    }
    
	/// <summary>
	/// Stores the neighbour's edge and spacing; when runInUpdate is on, the next Update rescales
	/// instead of doing it here.
	/// </summary>
	public void PositionAdjust(float xPosOfEdge, float spacing)
	{
		otherButtonEdgeXPos = xPosOfEdge;
		otherButtonSpacing = spacing;
		if(!runInUpdate)
			ScaleButton();
		//The Scale() function checks buttons and if we need to adjust we make the adjustment
	}
	
	public void ReScale()
	{
		ScaleButton();
	}
	
	public void ReScaleOnStart()
	{
		rescaleOnStart = true;
	}
}
