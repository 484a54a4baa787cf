/*
 * Shows a sideways-scrolling strip of help cards read from a per-language text resource. Start
 * creates one prefab per line, and Update lays every card out from the shared curPos. While a
 * finger drags, Scroll moves curPos and FixedUpdate derives a capped velocity. After Release,
 * Update eases curPos to the whole card index that velocity points at.
 */
using UnityEngine;

public class HelpSelector : ClickableObject {
  public GameObject iconPrefab;
  private GameObject[] icons;

  private const float SCROLL_ELASTIC_SPEED = 8.0f;
  /// <summary>
  /// Scroll position in card units. A value of 0 puts card 0 at OFFSET and -k puts card k there, so
  /// a settled value runs from -(count-1) to 0.
  /// </summary>
  private float curPos;
  
  private float curVel;
  private float oldPos;
  
  private float SPACING = -0.06f;
  private float CARD_SCALE = 1.0f;
  private const float MAX_SCROLL_VEL = 1f;
  private const float VEL_ATTENUATION = 0.92f;
  private bool isScrolling;

  private static int MAX_WIDTH = 30;
  private static float OFFSET = 1.2f;

  public override void OnDestroy() {
    base.OnDestroy();
    iconPrefab = null;
    icons = null;
  }

  protected override void Start() {
    curPos = 0.0f;

    string textAssetName = "help_icons_" + Game.GetSelectedLanguageInfo().code;

    TextAsset textAsset = Resources.Load(textAssetName) as TextAsset;
    // If the file failed to load, output a message in the console.
    if (textAsset == null) {
      Debug.Log("Error: Unable to locate the \"" + textAssetName + "\" file. " +
        "(" + GetType() + ")");
      return;
    }

    // Split the file
    string[] lines = textAsset.text.Split("\n"[0]);

    // Setup the arrays
    icons = new GameObject[lines.Length];

    // Create the new cards
    for (int i = 0; i < lines.Length; i++) {
      // Split the string. Format should be:
      // TEXTURE PATH; OVERLAY TEXT
      string[] values = lines[i].Trim().Split(';');
      // Lines without both fields leave a null slot that Update skips, but that slot still counts
      // toward the scroll range.
      if (values.Length < 2) {
        continue;
      }

      // Instantiate and Inject into this holder
      icons[i] = Instantiate(iconPrefab);
      icons[i].transform.parent = transform;
      icons[i].transform.localPosition =
        new Vector3((i + curPos) * SPACING, icons[i].transform.localPosition.y, icons[i].transform.localPosition.z);
      
      foreach (Transform child in icons[i].gameObject.transform) {
        if (child.gameObject.name == "image") {
          child.GetComponent<Renderer>().material.mainTexture = (Texture) Resources.Load(values[0]);
          CARD_SCALE = child.transform.localScale.x;
        }
        else if (child.gameObject.name == "description") {
          child.GetComponent<TextMesh>().text = HelperFuncs.LineSplit(values[1], MAX_WIDTH);
        }
      }
    }
  }
  
  protected override void Update() {
    // Spacing is half the card scale plus 10%, negated so later cards sit further left. A scale of
    // 1 gives -0.55, and Min keeps it from going positive.
    SPACING = Mathf.Min(-CARD_SCALE / 2.0f * 1.1f, 0.0f);
    
    base.Update();
    if (icons == null) {
      return;
    }

    if (!isScrolling) {
      // Targets a card one velocity step ahead. For example, curPos -1.3 with curVel -0.4 gives
      // -1.7, which rounds to -2 and is then clamped into range.
      float pos = Mathf.Clamp(Mathf.Round(curPos + curVel), -(icons.Length - 1), 0);
      
      curPos = iTween.FloatUpdate(curPos, pos, SCROLL_ELASTIC_SPEED);
    }

    // Inject into the gameobjects
    for (int i = 0; i < icons.Length; i++) {
      if (icons[i] == null) {
        continue;
      }

      Transform t = icons[i].gameObject.transform;
      t.localPosition =
        new Vector3((i + curPos) * SPACING + OFFSET, t.localPosition.y, t.localPosition.z);
    }
  }

  public void FixedUpdate() {
    if (isScrolling) {
      // Blends half the old velocity with half the speed of curPos over this fixed step, then caps
      // the result at plus or minus MAX_SCROLL_VEL.
      curVel = curVel * 0.5f + ((curPos - oldPos) / Time.fixedDeltaTime) * 0.5f;
      oldPos = curPos;

      if (curVel > MAX_SCROLL_VEL) {
        curVel = MAX_SCROLL_VEL;
      }
      else if (curVel < -MAX_SCROLL_VEL) {
        curVel = -MAX_SCROLL_VEL;
      }
    }
    else {
      // Without a finger, velocity loses 8% per fixed step, which shrinks how far ahead Update
      // aims.
      curVel *= VEL_ATTENUATION;
    }
  }

  public override bool Select() {
    return true;
  }
  
  public override void Scroll(Vector2 fingerPos) {
    isScrolling = true;

    float pixelWidth = Camera.main.pixelRect.width;
    float screenWidth = Camera.main.orthographicSize * Camera.main.aspect / 2.0f;

    // Gives world units per pixel across a quarter of the view width, divided by this object's x
    // scale. fingerPos.x is added on every call, so it acts as a per-call movement.
    float delta = screenWidth / pixelWidth / transform.localScale.x;
    
    curPos += fingerPos.x * delta * 1.9f;
  }
  
  public override void Release() {
    isScrolling = false;
  }
  
  public void OnDrawGizmos() {
    Gizmos.color = Color.green;
    Gizmos.DrawLine(new Vector3(-0.0f, -4, 30), new Vector3(-0.0f, -6, 30));
    Gizmos.DrawLine(new Vector3(0.0f, -5, 30), new Vector3(curVel * 10, -5, 30));
  }
}
