using UnityEngine;

/// <summary>
/// While a video plays beside the character, dims the character's portrait to the brightness of
/// the screen around it, so it does not glare over a dark video.
/// </summary>
public class CharacterBrightnessDimmer : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private ActivityDetection activityDetection;
    [SerializeField] private ScreenColourAnalyzer screenColourAnalyzer;
    [SerializeField] private PortraitTintController portraitTintController;

    [Header("Settings")]
    [SerializeField] private bool dimmingEnabled = true;
    [SerializeField] private float brightnessChangeThreshold = 0.01f;

    private bool isDimming;
    private float lastBrightness;

    public void SetDimmingEnabled(bool enabled)
    {
        dimmingEnabled = enabled;
    }

    private void Update()
    {
        if (dimmingEnabled && activityDetection.IsVideoActive)
        {
            float brightness = screenColourAnalyzer.AverageBrightness;

            // A new tween only starts when the screen's brightness has moved.
            if (!isDimming || Mathf.Abs(brightness - lastBrightness) > brightnessChangeThreshold)
            {
                portraitTintController.SetBrightnessTint(brightness);
                lastBrightness = brightness;
                isDimming = true;
            }
        }
        else if (isDimming)
        {
            portraitTintController.ResetBrightnessTint();
            isDimming = false;
        }
    }
}
