/*
 * Tints a list of materials by the hero's horizontal position, blending between named colour
 * markers that are ordered from the highest xPosition down. Each Update finds the warp controller
 * and the hero once and compares the game time with the previous frame's. It recalculates the tint
 * only when time has not just changed and this object belongs to the active time. Awake applies
 * saved marker settings from PersistentData, and the SetMarker methods write to both the live
 * marker and those saved keys. Destroying the object resets the materials to white.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeroTinter : ClickableObject {

    public enum CurveType { SLOW, FAST };

    [System.Serializable]
    public class Marker {
        public string name;
        public float xPosition;
        public Color color = Color.white;
        public CurveType curveType;		// How to interpolate with the next marker to the right ( !! The last marker will never use this !! )
        /// <summary>
        /// Exponent used by CalculateInterpolationValue; a value of 1 gives a linear blend for
        /// either curve type.
        /// </summary>
        public float curvePower = 1f;
    }

    [SerializeField]
    private List<Material> materialsToDim;
    [SerializeField]
    private List<Marker> markers;

    private bool shouldCalculateColor;
    private float heroPos;
    private float zonePos;
    private Color tintColor;
    private Marker leftMarker;
    private Marker rightMarker;
    private Transform heroTR;
    private WarpController.GameTime lastGameTime;
    private WarpController.GameTime currentGameTime;

    /// <summary>
    /// Each saved key is a prefix plus the marker name, so markers that share a name also share
    /// their saved settings.
    /// </summary>
    private const string PREFS_COLOR_PREFIX = "markerColor_";
    private const string PREFS_POSITION_PREFIX = "markerPosition_";
    private const string PREFS_CURVETYPE_PREFIX = "markerCurveType_";
    private const string PREFS_CURVEPOWER_PREFIX = "markerCurvePower_";

    /// <summary>
    /// The value is saved even when no marker has that name, and Awake applies it to a matching
    /// marker on a later load; an unknown name leaves the live list untouched.
    /// </summary>
    public void SetMarkerColor(string markerName, Color newColor, bool saveToPrefs = true) {
        if (saveToPrefs)
            PersistentData.SetColor(HeroTinter.PREFS_COLOR_PREFIX + markerName, newColor);

        int index = GetMarkerIndex(markerName);
        if (IsMarkerIndexValid(index))
            markers[index].color = newColor;
    }

    public void SetMarkerPosition(string markerName, float newXPosition, bool saveToPrefs = true) {
        if (saveToPrefs)
            PersistentData.SetFloat(HeroTinter.PREFS_POSITION_PREFIX + markerName, newXPosition);

        int index = GetMarkerIndex(markerName);
        if (IsMarkerIndexValid(index))
            markers[index].xPosition = newXPosition;
    }

    public void SetMarkerCurve(string markerName, CurveType newCurvetype, float newCurvePower, bool saveToPrefs = true) {
        if (saveToPrefs) {
            PersistentData.SetInt(HeroTinter.PREFS_CURVETYPE_PREFIX + markerName, (int)newCurvetype);
            PersistentData.SetFloat(HeroTinter.PREFS_CURVEPOWER_PREFIX + markerName, newCurvePower);
        }

        int index = GetMarkerIndex(markerName);
        if (IsMarkerIndexValid(index)) {
            markers[index].curveType = newCurvetype;
            markers[index].curvePower = newCurvePower;
        }
    }

    private bool IsMarkerIndexValid(int index) {
        if (index < 0 || index >= markers.Count)
            return false;
        return true;
    }

    /// <summary>
    /// Linear search that returns the first marker with a matching name, or -1, which
    /// IsMarkerIndexValid rejects.
    /// </summary>
    private int GetMarkerIndex(string markerName) {
        for (int i = 0; i < markers.Count; ++i)
            if (markers[i].name == markerName)
                return i;
        return -1;
    }

    private bool NeedToCalculateColor() {
        if (markers.Count == 0)
            return false;

        // In a frame where the game time changed, the tint is reset to white and calculation is
        // skipped; the new tint starts on the following frame.
        if (lastGameTime != currentGameTime) {
            SetColor(Color.white);
            return false;
        }

        // Objects on only the past or only the future layer are skipped while the other time is
        // active; Start sets these layer flags.
        if (!inBothGameTimes && ((currentGameTime != WarpController.GameTime.PAST && inPast) || (currentGameTime != WarpController.GameTime.FUTURE && inFuture)))
            return false;

        return true;
    }

    /// <summary>
    /// Positions beyond the first marker take its colour, and positions at or below the last marker
    /// take the last colour.
    /// </summary>
    private Color CalculateColor(float xPosToCompare) {
        // Expects markers sorted by descending xPosition and at least one marker, which
        // NeedToCalculateColor checks before this runs.
        if (xPosToCompare > markers[0].xPosition)
            return markers[0].color;

        if (xPosToCompare <= markers[markers.Count - 1].xPosition)
            return markers[markers.Count - 1].color;

        // Calculate colorshift between two Markers
        for (int i = 0; i < markers.Count; ++i) {
            // The first marker with a smaller xPosition is the right bound and the one before it
            // is the left; i is at least 1 here, because larger positions already returned above.
            if (xPosToCompare > markers[i].xPosition) {
                leftMarker = markers[i - 1];
                rightMarker = markers[i];
                break;
            }
        }

        // Example: left at 10, right at 0, hero at 5 and power 2 give t = 0.5, so FAST yields 0.75
        // and SLOW yields 0.25 of the way toward the right marker's colour.
        float interpolationValue = CalculateInterpolationValue(xPosToCompare, leftMarker.xPosition, rightMarker.xPosition, leftMarker.curveType, leftMarker.curvePower);
        return Color.Lerp(leftMarker.color, rightMarker.color, interpolationValue);
    }

    private float CalculateInterpolationValue(float xPosToCompare, float leftMarkerPos, float rightMarkerPos, CurveType curveType, float curvePower) {
        // t runs from 0 at the right marker to 1 at the left; both curves then give 1 at the right
        // and 0 at the left, so Lerp lands exactly on each marker's own colour there.
        float interpolation = (xPosToCompare - rightMarkerPos) / (leftMarkerPos - rightMarkerPos);
        float interpolationValue = 0;

        switch (curveType) {
            case CurveType.FAST:
                // 1 - x^curvePower
                interpolationValue = (1f - Mathf.Pow(interpolation, curvePower));
                break;
            case CurveType.SLOW:
                // (1 - x)^curvePower
                interpolationValue = (Mathf.Pow(1f - interpolation, curvePower));
                break;
        }

        return interpolationValue;
    }

    private void SetColor(Color c) {
        foreach (Material m in materialsToDim)
            m.color = c;
    }


    // LIFECYCLE

    protected override void Awake() {
        base.Awake();

        type = ClickableType.trigger;

        // Without materials there is nothing to tint, so the object is deactivated.
        if (materialsToDim.Count == 0) {
            Debug.LogError(this.GetType() + " - Error: No Material assigned.");
            gameObject.SetActive(false);
        }

        // A saved value overrides a field only where its key exists; unnamed markers have no keys
        // and keep their inspector settings.
        foreach (Marker m in markers) {
            if (m.name == string.Empty)
                continue;

            if (PersistentData.HasColor(HeroTinter.PREFS_COLOR_PREFIX + m.name))
                m.color = PersistentData.GetColor(HeroTinter.PREFS_COLOR_PREFIX + m.name);
            if (PersistentData.HasKey(HeroTinter.PREFS_POSITION_PREFIX + m.name))
                m.xPosition = PersistentData.GetFloat(HeroTinter.PREFS_POSITION_PREFIX + m.name);
            if (PersistentData.HasKey(HeroTinter.PREFS_CURVETYPE_PREFIX + m.name))
                m.curveType = (CurveType)PersistentData.GetInt(HeroTinter.PREFS_CURVETYPE_PREFIX + m.name);
            if (PersistentData.HasKey(HeroTinter.PREFS_CURVEPOWER_PREFIX + m.name))
                m.curvePower = PersistentData.GetFloat(HeroTinter.PREFS_CURVEPOWER_PREFIX + m.name);
        }
    }

    public override void OnDestroy() {
        base.OnDestroy();
        heroTR = null;
        warp = null;
        // Resets the materials so they are not left holding the last tint.
        SetColor(Color.white);
    }

    protected override void Start() {
        base.Start();
        inBothGameTimes = gameObject.layer == 0;
        inPast = gameObject.layer == 8;
        inFuture = gameObject.layer == 9;
    }

    protected override void Update() {
        base.Update();

        if (disabled)
            return;

        // Both lookups are retried each frame until found and then cached; lastGameTime is seeded
        // on discovery so the first comparison does not count as a time change.
        if (warp == null) {
            if (Camera.main == null)
                return;

            warp = Camera.main.GetComponent<WarpController>();
            if (warp == null)
                return;

            lastGameTime = warp.GetGameTime();
        }
        if (heroTR == null) {
            GameObject heroGO = GameObject.Find("hero");

            if (heroGO)
                heroTR = heroGO.transform;
            else
                return;
        }

        // lastGameTime is updated only after NeedToCalculateColor, so the comparison sees the
        // previous frame's time.
        currentGameTime = warp.GetGameTime();
        shouldCalculateColor = NeedToCalculateColor();
        lastGameTime = currentGameTime;

        if (shouldCalculateColor) {
            tintColor = CalculateColor(heroTR.position.x);
            SetColor(tintColor);
        }
    }

    public override bool Select() {
        DoComment();
        return false;
    }

    /// <summary>
    /// Runs the command string that the comments data holds for this object's name under the "none"
    /// key.
    /// </summary>
    public override void DoAction() {
        string actionCommand = comments.GetAction(name, "none");
        ClickableObject.ExecuteCommands(actionCommand);
    }
}
