/*
 * Fades a renderer's material alpha and tweens the GameObject's local scale frame by frame, both
 * advancing at fadeSpeed units per second. Show, Hide and Scale only set targets and flags; Update
 * moves currentValue and currentScaleValue toward those targets and goes idle once neither tween
 * flag is set. Every alpha write goes through SetAlpha, which eases the linear value with
 * HelperFuncs.Smoothstep. SetAlpha stores the result either in an `_Opacity` float or in the alpha
 * of `_Color`, whichever UpdateAlphaSettings picked for the current material. The hide and
 * non-immediate scale callbacks each fire once, on completion.
 */
using UnityEngine;
using System;

public class ConsoleObjectHighlight : MonoBehaviour
{
    /// <summary>
    /// Linear target alphas for the bool overloads: selected objects fade to 0.75 and merely
    /// highlighted ones to 0.25, before SetAlpha eases them.
    /// </summary>
    private const float SELECTED_ALPHA = 0.75f;
    private const float HIGHLIGHTED_ALPHA = 0.25f;

    [SerializeField]
    private float fadeSpeed;
    [SerializeField]
    private float startAlpha;
    [SerializeField]
    private Renderer rendObj;

    private bool shouldUpdate;
    private bool shouldChangeAlpha;
    private bool shouldChangeScale;
    /// <summary>
    /// Linear alpha in [0,1]; the material holds the eased form, which GetLinearAlpha turns back
    /// into this.
    /// </summary>
    private float currentValue;
    private float currentScaleValue;
    private float targetAlpha;
    private float targetScaleValue;

    private event Action OnHiddenCallback;
    private event Action OnScaleDoneCallback;

    private bool useOpacity = true;

    private Renderer rend;
    private Color color = Color.white;

    private Vector3 beginScale = Vector3.one;
    private Vector3 targetScale = Vector3.one;

    public bool IsHidden{ get; private set; }
    public bool IsHiding{ get; private set; }
    public bool IsScaling{ get; private set; }

    public float FadeSpeed
    {
        get
        {
            return fadeSpeed;
        }
        set
        {
            fadeSpeed = value;
        }
    }

    protected void Awake()
    {
        // A Renderer on this GameObject wins over rendObj; rend must be set before
        // UpdateAlphaSettings and SetAlpha below read its material.
        if (GetComponent<Renderer>())
        {
            rend = GetComponent<Renderer>();
        }
        else if(rendObj)
        {
            rend = rendObj;
        }

        UpdateAlphaSettings();

        // SetAlpha at the end recomputes IsHidden from startAlpha, overriding this.
        IsHidden = true;
        IsHiding = false;
        IsScaling = false;

        shouldUpdate = true;

        SetAlpha(startAlpha);
    }

    protected void Update()
    {
        if(shouldUpdate)
        {
            if(shouldChangeAlpha)
            {
                // Mathf.Sign gives +1 for zero, and a step can pass the target: at fadeSpeed 2 and
                // 0.016 s frames each step is 0.032, so fading 0 to 0.75 stops at 0.768 after 24
                // frames.
                float direction = Mathf.Sign(targetAlpha - currentValue);
                currentValue += direction * fadeSpeed * Time.deltaTime;
                currentValue = Mathf.Clamp01(currentValue);
                SetAlpha(currentValue);

                // Arrival is tested by direction, so a target reached exactly stops on that frame and
                // a show may fade down as well as up; the callback is cleared after it runs so it
                // fires once.
                if(IsHiding && currentValue <= targetAlpha)
                {
                    // A hide ends once currentValue is at or below targetAlpha, so a Hide whose
                    // target lies above the current alpha finishes after its first step.
                    IsHiding = false;
                    shouldChangeAlpha = false;
                    if(OnHiddenCallback != null)
                    {
                        OnHiddenCallback();

                        OnHiddenCallback = null;
                    }
                }
                else if(!IsHiding && (currentValue - targetAlpha) * direction >= 0.0f)
                {
                    shouldChangeAlpha = false;
                }
            }

            if(shouldChangeScale)
            {
                // targetScaleValue is always 1 here, so progress only grows, and Clamp01 makes it
                // land on exactly 1 for the completion check.
                currentScaleValue += Mathf.Sign(targetScaleValue - currentScaleValue) * fadeSpeed * Time.deltaTime;
                currentScaleValue = Mathf.Clamp01(currentScaleValue);
                transform.localScale = Vector3.Lerp(beginScale, targetScale, currentScaleValue);

                if(currentScaleValue >= 1.0f)
                {
                    IsScaling = false;
                    shouldChangeScale = false;

                    if(OnScaleDoneCallback != null)
                    {
                        OnScaleDoneCallback();

                        OnScaleDoneCallback = null;
                    }
                }
            }

            if(!shouldChangeAlpha && !shouldChangeScale)
            {
                shouldUpdate = false;
            }
        }
    }

    protected void SetAlpha(float newAlphaValue)
    {
        // IsHidden follows the eased value, not currentValue.
        float alpha = HelperFuncs.Smoothstep(newAlphaValue, 0.0f, 1.0f);
        IsHidden = alpha <= 0.0f;

        if (useOpacity)
        {
            rend.material.SetFloat("_Opacity", alpha);
        }
        else
        {
            color = rend.material.GetColor("_Color");
            color.a = alpha;
            rend.material.SetColor("_Color", color);
        }
    }

    protected void UpdateAlphaSettings()
    {
        // Materials without `_Color` fade through `_Opacity`; this must be rerun whenever the
        // material changes, as SetMaterial does.
        useOpacity = !rend.material.HasProperty("_Color");
    }

    public void Scale(Vector3 startScale, Vector3 endScale, bool scaleImmediately, Action callback = null)
    {
        if(scaleImmediately)
        {
            // An immediate scale stops any running tween, whose callback is then never called, and
            // calls its own callback at once.
            transform.localScale = endScale;
            shouldChangeScale = false;
            IsScaling = false;

            if(callback != null)
            {
                callback();
            }
        }
        else
        {
            // Replaces any pending completion callback, which then never runs.
            OnScaleDoneCallback = callback;

            beginScale = startScale;
            targetScale = endScale;
            currentScaleValue = 0.0f;
            targetScaleValue = 1.0f;
            // Snaps to startScale at once, so the tween starts there rather than from the current
            // scale.
            transform.localScale = beginScale;
            shouldChangeScale = true;
            IsScaling = true;
            shouldUpdate = true;
        }
    }

    public void SetMaterial(Material newMat)
    {
        rend.material = newMat;
        UpdateAlphaSettings();
        // Reapplies the current fade level through whichever alpha property the new material uses.
        SetAlpha(currentValue);
    }

    public void Show(float targetAlphaValue)
    {
        // Continues from currentValue instead of resetting it; clearing IsHiding turns a running
        // hide into a show, and that hide's callback is then never called.
        targetAlpha = targetAlphaValue;
        shouldChangeAlpha = true;
        shouldUpdate = true;
        IsHiding = false;
    }

    public void Show(bool isSelected)
    {
        targetAlpha = isSelected ? SELECTED_ALPHA : HIGHLIGHTED_ALPHA;
        shouldChangeAlpha = true;
        shouldUpdate = true;
        IsHiding = false;
    }

    public void ShowImmediately(float targetAlphaValue)
    {
        targetAlpha = targetAlphaValue;
        // Clearing shouldUpdate halts Update as a whole, so a running scale tween freezes until a
        // later Show, Hide or non-immediate Scale sets it again.
        currentValue = targetAlpha;
        shouldUpdate = false;
        IsHiding = false;
        SetAlpha(currentValue);
    }

    public void ShowImmediately(bool isSelected)
    {
        targetAlpha = isSelected ? SELECTED_ALPHA : HIGHLIGHTED_ALPHA;
        currentValue = targetAlpha;
        shouldUpdate = false;
        IsHiding = false;
        SetAlpha(currentValue);
    }

    public void ShowAndScale(float targetAlphaValue, Vector3 startScale, Vector3 endScale)
    {
        // Both calls set shouldUpdate, so Update runs the fade and the scale together at the same
        // speed.
        Scale(startScale, endScale, false);
        Show(targetAlphaValue);
    }

    public void ShowAndScale(bool isSelected, Vector3 startScale, Vector3 endScale)
    {
        Scale(startScale, endScale, false);
        Show(isSelected);
    }

    public void HideAndScale(float targetAlphaValue, Vector3 startScale, Vector3 endScale)
    {
        Scale(startScale, endScale, false);
        Hide(targetAlphaValue, null);
    }

    public void HideAndScale(bool isSelected, Vector3 startScale, Vector3 endScale)
    {
        Scale(startScale, endScale, false);
        Hide(null);
    }

    public void Hide(float targetAlphaValue, Action callback = null)
    {
        // Starts from the alpha read back from the material, which holds the eased value, turned
        // back into the linear one so the fade goes on without a jump.
        currentValue = GetLinearAlpha();
        targetAlpha = targetAlphaValue;
        OnHiddenCallback = callback;
        IsHiding = true;
        shouldChangeAlpha = true;
        shouldUpdate = true;
    }

    public void Hide(Action callback = null)
    {
        currentValue = GetLinearAlpha();
        targetAlpha = 0.0f;
        OnHiddenCallback = callback;
        IsHiding = true;
        shouldChangeAlpha = true;
        shouldUpdate = true;
    }

    public void HideImmediately(bool isSelected)
    {
        targetAlpha = 0.0f;
        // Drops to zero with no callback; a callback stored by an earlier Hide is not called.
        currentValue = 0.0f;
        shouldUpdate = false;
        shouldChangeAlpha = false;
        IsHiding = false;
        IsHidden = true;
        SetAlpha(currentValue);
    }

    /// <summary>
    /// The linear alpha whose eased value the material holds: the inverse of SetAlpha's smoothstep.
    /// </summary>
    private float GetLinearAlpha()
    {
        // Worked values: a stored 0 gives asin(1)/3 = π/6, sine 0.5, result 0; a stored 0.5 gives
        // 0.5; a stored 1 gives sin(-π/6) = -0.5, result 1.
        return 0.5f - (float)Math.Sin(Math.Asin(1.0f - 2.0f * GetAlpha()) / 3.0);
    }

    public float GetAlpha()
    {
        // Returns the eased value held by the material, reading the same property SetAlpha writes.
        if(useOpacity)
        {
            return rend.material.GetFloat("_Opacity");
        }
        else
        {
            return rend.material.GetColor("_Color").a;
        }
    }
}
