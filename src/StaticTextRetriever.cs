/*
 * Fills a TextMesh, either on this object or on a child named text, with static text looked up by
 * this object's name, optionally wrapping it to a width.
 */
using UnityEngine;

public class StaticTextRetriever : MonoBehaviour
{
    [SerializeField]
    private float maxWidth;
    private const float CHAR_TO_SCREEN_TRANSLATION = 580f;
    /// <summary>
    /// Static, so all instances share one reference and each Start replaces it.
    /// </summary>
    private static TextMesh textMesh;

    public void Start()
    {
        bool hasError = false;
        textMesh = gameObject.GetComponent<TextMesh>();
        if (textMesh == null)
        {
            Transform text = transform.FindChild("text");
            if (text != null)
            {
                textMesh = text.GetComponent<TextMesh>();
                if (textMesh == null)
                {
                    hasError = true;
                }
            }
            else
            {
                hasError = true;
            }
        }
        
        if(hasError)
        {
            Debug.LogError("Error: Unable to get the TextMesh. (" + GetType() + ")",this);
            // Without a TextMesh, the object is deactivated instead of showing empty text.
            gameObject.SetActive(false);
            return;
        }
		
        textMesh.text = CommentsParser.GetStaticText(this.name);
        if (maxWidth > 0f)
        {
            // The width is divided by the language font multiplier and the HD character size, then
            // scaled by 580; for example, maxWidth 2, multiplier 1 and size 0.5 give 4 and a limit
            // of 2320.
            var localWidth = (this.maxWidth * (1f / Game.GetSelectedLanguageInfo().fontMultiplier) * (1f / Game.HD_FONT_CHARACTER_SIZE));
            textMesh.text = HelperFuncs.LineSplit(textMesh.text, textMesh, localWidth * CHAR_TO_SCREEN_TRANSLATION);
        }
    }

}
