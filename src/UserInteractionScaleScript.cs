/*
 * Scales a UI object and sets its edge and top/bottom distances for the current
 * Game.CurrentUserInteraction. Each interaction type (console, mouse, touch) has its own inspector
 * settings. The object's own local scale is recorded once in Awake and used as the base. The
 * results are applied through sibling components: ConsoleObjectHighlight animates the scale, and
 * AlignToEdge and AlignToTopBottomOnPhones animate the distances. Call UpdateButtonSize again
 * after the interaction type changes.
 */
using System;
using UnityEngine;

public class UserInteractionScaleScript : MonoBehaviour
{
    [SerializeField]
    private InteractionSettings consoleSettings;

    [SerializeField]
    private InteractionSettings mouseSettings;

    [SerializeField]
    private InteractionSettings touchSettings;

    public Vector3 StartLocalScale { get; set; }

    private void Awake()
    {
        // Every target is StartLocalScale times a factor, never the current scale, so repeated
        // calls do not compound. For example, a start of (1,1,1) with touch scale 1.5 targets
        // (1.5,1.5,1.5).
        this.StartLocalScale = this.transform.localScale;
        UpdateButtonSize(true);
    }

    public void UpdateButtonSize(bool doImmediately = false)
    {
        Vector3 targetScale = StartLocalScale;
        float targetEdgeDistance = 0;
        float targetTopBottomDistance = 0;

        switch(Game.CurrentUserInteraction)
        {
            case UserInteractionType.CONSOLE:
                targetScale *= consoleSettings.scale;
                targetEdgeDistance = consoleSettings.edgeDistance;
                targetTopBottomDistance = consoleSettings.topBottomDistance;
                break;

            case UserInteractionType.MOUSE:
                targetScale *= mouseSettings.scale;
                targetEdgeDistance = mouseSettings.edgeDistance;
                targetTopBottomDistance = mouseSettings.topBottomDistance;
                break;

            case UserInteractionType.TOUCH:
                targetScale *= touchSettings.scale;
                targetEdgeDistance = touchSettings.edgeDistance;
                targetTopBottomDistance = touchSettings.topBottomDistance;
                break;

            default:
                Debug.LogError("(" + this.GetType() + ") - Error: Unknown value: " + Game.CurrentUserInteraction);
                // An unknown interaction type returns before any component is changed.
                return;
        }

        var highlight = this.GetComponent<ConsoleObjectHighlight>();
        // Without a ConsoleObjectHighlight, this script does not change the scale. A scale already
        // in progress is not restarted.
        if(highlight && !highlight.IsScaling)
        {
            // The square-length threshold of 0.005 skips differences shorter than about 0.07
            // units.
            if((this.transform.localScale - targetScale).sqrMagnitude > 0.005f)
                highlight.Scale(this.transform.localScale, targetScale, doImmediately);
        }
        var alignToEdge = this.GetComponent<AlignToEdge>();
        if(alignToEdge) alignToEdge.AnimateDistance(targetEdgeDistance, doImmediately);
        var alignToTopBottom = this.GetComponent<AlignToTopBottomOnPhones>();
        // The top/bottom alignment is not given doImmediately, so it always receives only the
        // target distance.
        if(alignToTopBottom) alignToTopBottom.AnimateDistance(targetTopBottomDistance);
    }

    /// <summary>
    /// Marked Serializable so each settings group can be edited in the inspector as part of this
    /// component.
    /// </summary>
    [Serializable]
    private class InteractionSettings
    {
        public float scale;
        public float edgeDistance;
        public float topBottomDistance;
    }
}
