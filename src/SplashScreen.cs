/*
 * Plays a one-shot intro over a full-screen canvas group when enabled. The logo fades in while
 * scaling up to full size, then fades out. The byline then fades in and holds, and finally the
 * whole group fades out and is deactivated. Each step waits for the previous PrimeTween tween
 * through its yield instruction, so the durations add up in sequence. The canvas blocks raycasts
 * until the hold ends, which keeps clicks from reaching the UI underneath.
 */
using System.Collections;
using PrimeTween;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SplashScreen : MonoBehaviour
{
    [SerializeField]
    private bool doSplashScreen = true;

    [Space(20)]
    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private Image logoImage;

    [Space(20)]
    [SerializeField]
    private float logoScaleStart = 0.8f;

    [SerializeField]
    private float logoFadeInDuration = 0.3f;

    [SerializeField]
    private float logoScaleDuration = 1.5f;

    [SerializeField]
    private float logoFadeOutDuration = 0.5f;

    [SerializeField]
    private TextMeshProUGUI bylineText;

    [SerializeField]
    private float bylineFadeInDuration = 0.5f;

    [SerializeField]
    private float bylineHoldDuration = 1.5f;

    [SerializeField]
    private float bylineFadeOutDuration = 0.5f;

    private void Start()
    {
        if (doSplashScreen)
        {
            // When doSplashScreen is false, nothing runs and the canvas stays in whatever state
            // the scene left it.
            StartCoroutine(Sequence());
        }
    }

    /// <summary>
    /// With the default values the whole sequence lasts 0.15 + 1.5 + 0.5 + 0.5 + 1.5 + 0.5 = 4.65
    /// seconds.
    /// </summary>
    private IEnumerator Sequence()
    {
        canvasGroup.gameObject.SetActive(true);
        canvasGroup.alpha = 1f;
        canvasGroup.blocksRaycasts = true;

        // Initialize logo - enable it, hide it and set its initial scale
        logoImage.gameObject.SetActive(true);
        // Only alpha is zeroed, so the fade-in ends at the image's own RGB colour.
        logoImage.color = new Color(
            logoImage.color.r,
            logoImage.color.g,
            logoImage.color.b,
            0f
        );
        logoImage.transform.localScale = Vector3.one * logoScaleStart;
        bylineText.gameObject.SetActive(true);

        bylineText.alpha = 0f;

        // Small delay before logo animation starts
        yield return new WaitForSeconds(0.15f);

        // Logo fade in and scale up (simultaneous)
        Tween.Alpha(logoImage, 1f, logoFadeInDuration);
        // Only the scale tween is awaited, so this step lasts logoScaleDuration. With the
        // defaults, the 0.3 s fade finishes early and the logo stays fully visible for the
        // remaining 1.2 s of scaling.
        yield return Tween.Scale(
                logoImage.transform,
                1f,
                logoScaleDuration
            )
            .ToYieldInstruction();

        // Logo fade out
        yield return Tween.Alpha(logoImage, 0f, logoFadeOutDuration)
            .ToYieldInstruction();

        // Deactivate logo GameObject after fade out
        logoImage.gameObject.SetActive(false);

        // Byline fade in (no delay)
        yield return Tween.Alpha(bylineText, 1f, bylineFadeInDuration)
            .ToYieldInstruction();

        // Hold
        yield return new WaitForSeconds(bylineHoldDuration);
        // Raycasts are released before the final fade, so input reaches the underlying UI while
        // the splash is still fading.
        canvasGroup.blocksRaycasts = false;

        // Fade out the whole splash screen
        yield return Tween.Alpha(canvasGroup, 0f, bylineFadeOutDuration)
            .ToYieldInstruction();

        // The byline is hidden by the canvas group fade, not by its own alpha, so
        // bylineFadeOutDuration controls the fade of the whole group.
        bylineText.gameObject.SetActive(false);
        canvasGroup.gameObject.SetActive(false);
    }
}
