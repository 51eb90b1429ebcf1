/*
 * Drives the portrait's colour from two tint layers: an underlying tint set by SetTint or
 * SetBrightnessTint, and an override that hides it until PopTintOverride. Alpha lives apart in
 * currentOpacity and is joined to the tint on every write, so tint changes keep the current
 * opacity. Tint changes either apply at once or tween over tintTransitionDuration, each new tween
 * stopping the last. SetOpacity eases toward its target in Update, while SetOpacityImmediate and
 * ResetOpacity apply at once.
 */
using UnityEngine;
using UnityEngine.UI;
using PrimeTween;

public class PortraitTintController : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private RawImage portrait;

    [Header("Tint Settings")]
    [SerializeField] private float tintTransitionDuration = 0.3f;

    /// <summary>
    /// RGB actually shown: the override while one is pushed, otherwise the underlying tint.
    /// </summary>
    private Color currentTintColor = Color.white;
    private float currentOpacity = 1f;
    private float targetOpacity = 1f;
    /// <summary>
    /// Update eases opacity only while this is set; ResetOpacity clears it.
    /// </summary>
    private bool opacityOverrideActive = false;
    /// <summary>
    /// While set, ResetTint does nothing; only ResetBrightnessTint clears it.
    /// </summary>
    private bool isBrightnessDimmingActive = false;

    /// <summary>
    /// Still updated while an override is active, so popping returns to the latest underlying tint
    /// rather than the one from before the push.
    /// </summary>
    private Color underlyingTintColor = Color.white;
    private Color overrideTintColor = Color.white;
    private bool hasTintOverride = false;

    private Tween colorTween;

    public RawImage Portrait => portrait;

    void Start()
    {
        if (portrait != null)
        {
            // Only RGB goes into the tint; the alpha seeds currentOpacity so the two are tracked
            // apart.
            currentTintColor = new Color(portrait.color.r, portrait.color.g, portrait.color.b);
            currentOpacity = portrait.color.a;
            targetOpacity = currentOpacity;
        }
    }

    void Update()
    {
        if (opacityOverrideActive && Mathf.Abs(currentOpacity - targetOpacity) > 0.001f)
        {
            // Closes about deltaTime × 10 of the remaining gap per frame: at 60 fps, easing from 1
            // to 0 gives about 0.833 after one frame, and it stops once within 0.001.
            currentOpacity = Mathf.Lerp(currentOpacity, targetOpacity, Time.deltaTime * 10f);
            ApplyCurrentColor();
        }
    }

    public void SetTint(Color targetColor, bool instant = false)
    {
        if (portrait == null) return;

        underlyingTintColor = new Color(targetColor.r, targetColor.g, targetColor.b);

        // During an override only the underlying colour is stored; the portrait keeps showing the
        // override.
        if (!hasTintOverride)
        {
            currentTintColor = underlyingTintColor;
            Color colorWithAlpha = new Color(targetColor.r, targetColor.g, targetColor.b, currentOpacity);

            if (instant)
            {
                portrait.color = colorWithAlpha;
            }
            else
            {
                TweenToColor(colorWithAlpha);
            }
        }
    }

    public void PushTintOverride(Color overrideColor, bool instant = false)
    {
        if (portrait == null) return;

        overrideTintColor = new Color(overrideColor.r, overrideColor.g, overrideColor.b);
        hasTintOverride = true;
        currentTintColor = overrideTintColor;

        Color colorWithAlpha = new Color(overrideColor.r, overrideColor.g, overrideColor.b, currentOpacity);

        if (instant)
        {
            portrait.color = colorWithAlpha;
        }
        else
        {
            TweenToColor(colorWithAlpha);
        }
    }

    public void PopTintOverride(bool instant = false)
    {
        if (portrait == null) return;

        hasTintOverride = false;
        currentTintColor = underlyingTintColor;

        Color colorWithAlpha = new Color(underlyingTintColor.r, underlyingTintColor.g, underlyingTintColor.b, currentOpacity);

        if (instant)
        {
            portrait.color = colorWithAlpha;
        }
        else
        {
            TweenToColor(colorWithAlpha);
        }
    }

    public void ResetTint()
    {
        // A plain reset must not undo brightness dimming.
        if (isBrightnessDimmingActive)
        {
            return;
        }

        SetTint(Color.white);
    }

    public void SetBrightnessTint(float brightness, bool instant = false)
    {
        if (portrait == null) return;

        isBrightnessDimmingActive = true;

        // Brightness 0.1 becomes grey 0.25 and 1.0 becomes 0.95, so this tint is never pure black
        // or white.
        float clampedBrightness = Mathf.Clamp(brightness, 0.25f, 0.95f);
        underlyingTintColor = new Color(clampedBrightness, clampedBrightness, clampedBrightness);

        if (!hasTintOverride)
        {
            currentTintColor = underlyingTintColor;
            Color dimmedColor = new Color(clampedBrightness, clampedBrightness, clampedBrightness, currentOpacity);

            if (instant)
            {
                portrait.color = dimmedColor;
            }
            else
            {
                TweenToColor(dimmedColor);
            }
        }
    }

    public void ResetBrightnessTint()
    {
        isBrightnessDimmingActive = false;
        // Returns the underlying tint to white, tweened; an active override still stays on screen.
        SetTint(Color.white);
    }

    public void SetOpacity(float opacity)
    {
        // Only the target changes here; Update moves currentOpacity toward it over later frames.
        targetOpacity = Mathf.Clamp01(opacity);
        opacityOverrideActive = true;
    }

    public void SetOpacityImmediate(float opacity)
    {
        currentOpacity = Mathf.Clamp01(opacity);
        targetOpacity = currentOpacity;
        opacityOverrideActive = true;
        ApplyCurrentColor();
    }

    public void ResetOpacity()
    {
        targetOpacity = 1f;
        // Jumps straight to full opacity and turns off the easing in Update.
        currentOpacity = 1f;
        opacityOverrideActive = false;
        ApplyCurrentColor();
    }

    public float GetOpacity()
    {
        return currentOpacity;
    }

    /// <summary>
    /// Writes the colour at once with no tween, joining the current tint to the current opacity.
    /// </summary>
    private void ApplyCurrentColor()
    {
        if (portrait != null)
        {
            Color finalColor = new Color(currentTintColor.r, currentTintColor.g, currentTintColor.b, currentOpacity);
            portrait.color = finalColor;
        }
    }

    private void TweenToColor(Color targetColor)
    {
        if (portrait == null) return;

        // Stop the existing tween first
        if (colorTween.isAlive)
        {
            colorTween.Stop();
        }

        // Ends on the current tint and opacity, so an opacity set while it runs is not lost to the
        // alpha it captured.
        colorTween = Tween.Color(portrait, targetColor, tintTransitionDuration).OnComplete(ApplyCurrentColor);
    }

    void OnDestroy()
    {
        // Stop the active tween when this object is destroyed
        if (colorTween.isAlive)
        {
            colorTween.Stop();
        }
    }
}
