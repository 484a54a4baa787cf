/*
 * Drives one inventory item: it fades in after Start, answers selection, and fades out and
 * destroys itself after Remove. Update replays a named animation a set number of times, runs the
 * one-second fades, and reports the end of a removal through the AnimDone delegate. Selection runs
 * the item's comments and click listeners, except for the time machine items, which warp or run
 * their action only when fully visible. The item's name selects both its texture in Resources and
 * its comments, so Rename changes both.
 */
using System;
using UnityEngine;

public class InventoryItem : ClickableObject {

    public delegate void Click(string itemName);
    public delegate void AnimDone(string itemName);

    private Click clickCallback;
    private AnimDone animDoneCallback;
    private bool isDying;
    private GameObject gfx;
    private bool startFade = true;
    /// <summary>
    /// Seconds used for both fading in and fading out.
    /// </summary>
    private static float LIFE_TIME = 1.0f;
    private float timeToLive = InventoryItem.LIFE_TIME;
    private string animName = string.Empty;
    /// <summary>
    /// Remaining replays; a negative value never reaches zero when decremented, so -1 repeats until
    /// the count is set to 0.
    /// </summary>
    private int animRepeatCount = 0;
    private ConsoleObjectHighlight objHighlighting;

    public void AddClickListener(Click callback) {
        this.clickCallback += callback;
    }
    public void RemoveClickListener(Click callback) {
        this.clickCallback -= callback;
    }
    public void AddAnimDoneListener(AnimDone callback) {
        this.animDoneCallback += callback;
    }
    public void RemoveAnimDoneListener(AnimDone callback) {
        this.animDoneCallback -= callback;
    }
    public ConsoleObjectHighlight gfxObj {
        get {
            return objHighlighting;
        }
    }

    protected override void Awake() {        
        type = ClickableObject.ClickableType.inventoryItem;
        // Requires a child named gfx; its renderer's material carries the item's texture and
        // alpha.
        gfx = transform.Find("gfx").gameObject;

        if (ConsoleController.Instance) {
            objHighlighting = gfx.AddComponent<ConsoleObjectHighlight>();
            objHighlighting.FadeSpeed = 3.0f;
        }
    }

    public override void OnDestroy() {
        base.OnDestroy();
        gfx = null;
        this.clickCallback = null;
        this.animDoneCallback = null;
    }

    protected override void Start() {
        base.Start();
        gfx.GetComponent<Renderer>().material.mainTexture = (Texture)Resources.Load(name);
        // Alpha starts at 0 so that Update fades the item in.
        gfx.GetComponent<Renderer>().material.color = new Color(gfx.GetComponent<Renderer>().material.color.r, gfx.GetComponent<Renderer>().material.color.g, gfx.GetComponent<Renderer>().material.color.b, 0.0f);
    }

    protected override void Update() {
        if (comments == null) {
            GetComments();
        }

        // A replay starts only once the previous play has ended, and each replay uses up one
        // count.
        if (!GetComponent<Animation>().isPlaying && animRepeatCount != 0) {
            GetComponent<Animation>().Play(animName);
            animRepeatCount--;
        }

        if (isDying) {
            // Example: a quarter second after Remove, alpha is 0.75; when it reaches zero the
            // listener is told and the object is destroyed.
            timeToLive -= Time.deltaTime;
            if (timeToLive <= 0.0f) {
                timeToLive = 0.0f;

                if (animDoneCallback != null)
                    animDoneCallback(name);
                else
                    Debug.LogError("No animDoneCallback!");

                Destroy(gameObject);
            } else {
                gfx.GetComponent<Renderer>().material.color = new Color(gfx.GetComponent<Renderer>().material.color.r, gfx.GetComponent<Renderer>().material.color.g, gfx.GetComponent<Renderer>().material.color.b, timeToLive / InventoryItem.LIFE_TIME);
            }
        } else {
            // With mouse or console input the item fades in only until it first reaches full
            // alpha, because startFade is then cleared; otherwise, or for any time machine item,
            // it fades in whenever alpha is below 1.
            if (gfx.GetComponent<Renderer>().material.color.a < 1.0f && ((this.startFade && Game.IsUsingMouseOrConsole) || (!Game.IsUsingMouseOrConsole || name.StartsWith("inv_time_machine")))) {
                float newAlpha = gfx.GetComponent<Renderer>().material.color.a + Time.deltaTime / LIFE_TIME;
                if (newAlpha > 1.0f) {
                    newAlpha = 1.0f;
                    this.startFade = false;
                }
                gfx.GetComponent<Renderer>().material.color = new Color(gfx.GetComponent<Renderer>().material.color.r, gfx.GetComponent<Renderer>().material.color.g, gfx.GetComponent<Renderer>().material.color.b, newAlpha);
            }
        }
    }

    public override void DoComment() {
        // Each call moves on to the next comment; an empty text falls back to the use-with prompt
        // in the action line.
        string text = comments.GetText(name, "none", currentCommentIndex++);
        if (text == string.Empty) {
            text = CommentsParser.GetStaticText("use") + " " + displayName + " " + CommentsParser.GetStaticText("with") + " ";
            GameObject.Find("camera/dialog").GetComponent<DialogController>().SetActionMessage(text);
        } else {            
            GameObject.Find("camera/dialog").GetComponent<DialogController>().SetDialogMessage(this, text, name);
        }
        DoAction();
    }

    public override bool Select() {
        if (Game.DEBUG_BUILD)
            Debug.Log("(" + this.GetType() + ") - " + name + ".Select()");

        GameObject.Find("hero").GetComponent<HeroController>().Stop();

        if (name == "inv_time_machine_on") {
            // Warps only when fully faded in or pulsating; setting alpha to 0 then makes the item
            // fade back in before it can warp again.
            if (gfx.GetComponent<Renderer>().material.color.a == 1.0f || (GetComponent<Animation>().isPlaying && animName == "Inventory_item_timemachine_pulsate")) {
                animRepeatCount = 0;
                Camera.main.GetComponent<WarpController>().Warp(false);
                gfx.GetComponent<Renderer>().material.color = new Color(gfx.GetComponent<Renderer>().material.color.r, gfx.GetComponent<Renderer>().material.color.g, gfx.GetComponent<Renderer>().material.color.b, 0.0f);
            }
            return false;
        } else if (name == "inv_time_machine_9999") {
            if (gfx.GetComponent<Renderer>().material.color.a == 1.0f || (GetComponent<Animation>().isPlaying && animName == "Inventory_item_timemachine_pulsate")) {
                animRepeatCount = 0;
                gfx.GetComponent<Renderer>().material.color = new Color(gfx.GetComponent<Renderer>().material.color.r, gfx.GetComponent<Renderer>().material.color.g, gfx.GetComponent<Renderer>().material.color.b, 0.0f);
            }
            DoAction();
            return false;
        }

        DoComment();

        // The off item is dimmed to 0.4 alpha only when fully visible; other items notify click
        // listeners after their comment.
        if (name == "inv_time_machine_off") {
            if (gfx.GetComponent<Renderer>().material.color.a == 1.0f) {
                gfx.GetComponent<Renderer>().material.color = new Color(gfx.GetComponent<Renderer>().material.color.r, gfx.GetComponent<Renderer>().material.color.g, gfx.GetComponent<Renderer>().material.color.b, 0.4f);
            }
        } else {
            if (this.clickCallback != null) {
                this.clickCallback(name);
            }
        }
        return true;
    }

    /// <summary>
    /// Hovering or scrolling over the item shows a use prompt on the first DialogController found.
    /// </summary>
    public override void Scroll(Vector2 fingerPos) {
        DialogController dc = UnityEngine.Object.FindObjectOfType<DialogController>();
        if (dc) {
            dc.SetActionMessage(CommentsParser.GetStaticText("use") + " " + displayName);
        }
    }

    public void Remove() {
        if (Game.DEBUG_BUILD)
            Debug.Log("(" + this.GetType() + ") - " + name + ".Remove()");

        // Update carries out the fade and the destruction.
        this.isDying = true;
    }

    public void Highlight(int repeatCount = -1) {
        if (Game.DEBUG_BUILD)
            Debug.Log("(" + this.GetType() + ") - " + name + ".Highlight()");

        // Ignored in console mode; the default of -1 keeps the wave repeating until Dehighlight.
        if (!ConsoleController.Instance || !ConsoleController.Instance.IsInConsoleMode) {
            animRepeatCount = repeatCount;
            animName = "Inventory_item_wave";
        }
    }

    public void Dehighlight() {
        if (Game.DEBUG_BUILD)
            Debug.Log("(" + this.GetType() + ") - " + name + ".Dehighlight()");

        if (!ConsoleController.Instance || !ConsoleController.Instance.IsInConsoleMode) {
            animRepeatCount = 0;
        }
    }

    public void Rename(string newName) {
        gfx.GetComponent<Renderer>().material.mainTexture = (Texture)Resources.Load(newName);
        // Comments are looked up by name, so they are reloaded after renaming.
        name = newName;

        // Get new comments
        GetComments();
    }

    public void Pulsate() {
        animName = "Inventory_item_timemachine_pulsate";
        // Loops until the count is set back to 0, as Select on a time machine item and Dehighlight
        // do.
        animRepeatCount = -1;
    }

    public bool IsDying() {
        return isDying;
    }
}
