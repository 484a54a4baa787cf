/*
 * Sets up a TextMesh for the selected language when the object wakes. Awake first caches the
 * transform, its starting local scale and the TextMesh, then applies three things from the
 * language info: a scale multiplier, a font and a material. The material is chosen by the
 * inspector color: white uses the language's material name as is, and the other colors add a
 * suffix to it. The font and the material are loaded from Resources by name. If either cannot be
 * loaded, an error is logged and the current one stays in place.
 */
using UnityEngine;


public class TextMeshSetup : MonoBehaviour
{
    //----------------------------------------------
    // Enums

    private enum FontColor
    {
        /// <summary>
        /// WHITE loads the language material by its plain name; the other values add a suffix to
        /// it.
        /// </summary>
        WHITE,
        RED,
        DARK_GREY,
    }

    //----------------------------------------------
    // Public member variables

    //..............................................
    // Inspector settings

    [SerializeField]
    private FontColor materialColor = FontColor.WHITE;


    //----------------------------------------------
    // Private member variables

    private TextMesh textMesh;
    private Transform t;
    private Vector3 startScale = Vector3.one;


    //----------------------------------------------
    // Level start functions

    // Awake is called immediately on AddComponent
    void Awake ()
    {
        Init();
        // Init must run first, because SetFontAndMaterial uses the cached transform, start scale
        // and TextMesh.
        SetFontAndMaterial(Game.GetSelectedLanguageInfo());
    }

    // Init is called only once
    void Init()
    {
        t = this.transform;
        // The scale is captured once here, so every later rescale starts from the original size
        // and does not build on earlier ones.
        startScale = t.localScale;
        textMesh = t.GetComponent<TextMesh>();
        HelperFuncs.Assert(this, textMesh != null, "Error: Unable to get the TextMesh");
    }


    //----------------------------------------------
    // Helper functions

    void SetFontAndMaterial(Game.LanguageInfo lang)
    {
        // For example, a start scale of (1,1,1) and a multiplier of 1.5 give (1.5,1.5,1.5).
        // Calling this again with the same language leaves that result unchanged.
        t.localScale = startScale * lang.fontMultiplier;
        textMesh.characterSize = Game.HD_FONT_CHARACTER_SIZE;

        Font font = Resources.Load(lang.font) as Font;
        // If the font fails to load, the material step is skipped too, so the renderer keeps its
        // old material.
        if(font != null)
        {
            textMesh.font = font;

            string materialName = lang.material;
            switch(materialColor)
            {
                case FontColor.WHITE:
                    break;

                case FontColor.RED:
                    // A language material named M loads M_red here, and M_dark_grey in the next
                    // case.
                    materialName = materialName + "_red";
                    break;

                case FontColor.DARK_GREY:
                    materialName = materialName + "_dark_grey";
                    break;

                default:
                    Debug.LogError("(" + this.GetType() + ") - Error: Unable to get color for " + materialColor, this);
                    break;
            }

            Material newMat = Resources.Load(materialName) as Material;
            if(newMat != null)
            {
                this.GetComponent<Renderer>().material = newMat;
            }
            else
            {
                Debug.LogError("Error: Unable to retrieve the \"" + materialName + "\" material. (" + this.GetType() + ")");
            }
        }
        else
        {
            Debug.LogError("Error: Unable to retrieve the \"" + lang.font + "\" font. (" + this.GetType() + ")");
        }
    }
}//END class TextMeshSetup
