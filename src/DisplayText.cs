using UnityEngine;

public class DisplayText : MonoBehaviour
{
	public TextAsset textAsset;
	public Font myFont;

	public void OnDestroy()
	{
		textAsset = null;
		myFont = null;
	}

	// Use this for initialization
	void Start () 
	{
	}
	
	/// <summary>
	/// Draws the whole text asset as a white wrapped label in a fixed rectangle, every GUI pass.
	/// </summary>
	public void OnGUI ()
	{
		//setup new GUI skin using our .txt file font
		GUIStyle guiStyle = new GUIStyle();
		guiStyle.font = myFont;
		guiStyle.normal.textColor = Color.white;
		guiStyle.wordWrap = true;
		
		GUI.Label(new Rect(100, 100, 700, 400), textAsset.text, guiStyle);
	}
}
