/*
 * When selected, runs the base selection and then raises RestorePurchasesEvent for any
 * subscribers. Scrolling is ignored, and OnDestroy only calls the base.
 */
using UnityEngine;

public class ClickableRestorePurchasesButton : ClickableObject
{
    public event System.Action RestorePurchasesEvent;

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override bool Select()
    {
        base.Select();

        if (RestorePurchasesEvent != null) {
            RestorePurchasesEvent();
        }

        return true;
    }

    public override void Scroll(Vector2 fingerPos)
    {
        return;
    }
}
