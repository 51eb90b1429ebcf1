/*
 * Creates one shared tooltip instance under the canvas and drives it for every Tooltip found in
 * the scene at start, including inactive ones. Hovering a Tooltip sets a width multiplier from its
 * text length, then hands the Tooltip to the instance to show and follow. Unhovering hides it.
 * Layout sizes come from the window manager's scale factor, damped and clamped, and are reapplied
 * whenever that scale changes.
 */
using UnityEngine;

public class TooltipDisplayer : MonoBehaviour
{
    [SerializeField] private Canvas canvas;
    [SerializeField] private TooltipObject tooltipObjectPrefab;
    [SerializeField] private WindowManager windowManager;
    [SerializeField] private RectTransform contentRect;
    [SerializeField, Range(0.2f, 0.6f)]
    private float tooltipWidthRatio = 0.35f;
    [SerializeField]
    private float baseCollapsedBodyHeight = 140f;
    [SerializeField]
    private float baseTitleHeight = 100f;
    [SerializeField]
    private float baseBodyLineHeight = 40f;
    [SerializeField, Range(0f, 1f)]
    private float scaleDampening = 0.7f;
    [SerializeField, Range(0.1f, 1f)]
    private float minTooltipScale = 0.6f;
    [SerializeField, Range(1f, 2.5f)]
    private float maxWidthExpansion = 2f;
    [SerializeField]
    private Vector2 contentPadding = new Vector2(20f, 20f);

    private TooltipObject tooltipInstance;
    private float currentScaleFactor = 1f;

    void Start()
    {
        tooltipInstance = Instantiate(tooltipObjectPrefab, canvas.transform);
        tooltipInstance.HideTooltip();
        tooltipInstance.SetContentRect(contentRect, contentPadding);
        // Without a window manager the scale stays 1 and no scale events arrive.
        currentScaleFactor = windowManager != null ? windowManager.WindowScaleFactor : 1f;
        ApplyLayoutToTooltip(currentScaleFactor);
        if (windowManager != null)
        {
            windowManager.OnWindowScaleChanged += HandleWindowScaleChanged;
        }

        var tooltips = FindObjectsByType<Tooltip>(FindObjectsInactive.Include, FindObjectsSortMode.None);
        foreach (var tooltip in tooltips)
        {
            tooltip.OnTooltipShow += HandleTooltipHover;
            tooltip.OnTooltipHide += HandleTooltipUnhover;
        }
    }

    private void OnDestroy()
    {
        if (windowManager != null)
        {
            windowManager.OnWindowScaleChanged -= HandleWindowScaleChanged;
        }

        foreach (var tooltip in FindObjectsByType<Tooltip>(FindObjectsInactive.Include, FindObjectsSortMode.None))
        {
            tooltip.OnTooltipShow -= HandleTooltipHover;
            tooltip.OnTooltipHide -= HandleTooltipUnhover;
        }
    }

    private void HandleWindowScaleChanged(float scale)
    {
        currentScaleFactor = Mathf.Max(0.01f, scale);
        ApplyLayoutToTooltip(currentScaleFactor);
    }

    private void ApplyLayoutToTooltip(float scale)
    {
        if (tooltipInstance == null)
        {
            return;
        }

        float appliedScale = Mathf.Max(0.01f, scale);
        float tooltipScale = CalculateTooltipScale(appliedScale);
        
        // Width is a share of the content area's width, with 1920 used when there is no content
        // rect; for example 1920 × 0.35 × 1 = 672.
        float tooltipWidth = (contentRect != null ? contentRect.rect.width : 1920f) * tooltipWidthRatio * tooltipScale;
        float collapsedHeight = baseCollapsedBodyHeight * tooltipScale;
        float titleHeight = baseTitleHeight * tooltipScale;
        float bodyLineHeight = baseBodyLineHeight * tooltipScale;
        
        tooltipInstance.SetLayout(tooltipWidth, collapsedHeight, titleHeight, bodyLineHeight, tooltipScale);
    }

    private float CalculateTooltipScale(float windowScale)
    {
        // The exponent moves from 1 toward 0.7 as scaleDampening goes from 0 to 1. With 0.7 it is
        // 0.79, so a window scale of 2 gives about 1.73, clamped to 1.5, and 0.5 gives about 0.58,
        // raised to the default minTooltipScale of 0.6.
        float dampeningFactor = Mathf.Lerp(1f, 0.7f, scaleDampening);
        return Mathf.Clamp(Mathf.Pow(windowScale, dampeningFactor), minTooltipScale, 1.5f);
    }

    private void HandleTooltipHover(Tooltip tooltip)
    {
        // The multiplier is set before ConfigureTooltip, so the layout applied with the new text
        // already uses it.
        float widthMultiplier = CalculateWidthMultiplier(tooltip.TooltipContent);
        tooltipInstance.SetWidthMultiplier(widthMultiplier);
        tooltipInstance.ConfigureTooltip(tooltip);
    }

    private void HandleTooltipUnhover(Tooltip tooltip)
    {
        tooltipInstance.HideTooltip();
    }

    private float CalculateWidthMultiplier(TooltipContent content)
    {
        if (string.IsNullOrWhiteSpace(content.Body))
        {
            return 1f;
        }

        // No body, or fewer than 100 characters, gives 1. From 100 to 200 characters it rises
        // linearly to 1.3, from 200 to 400 to maxWidthExpansion, then stays there. For example,
        // 300 characters with a maximum of 2 gives 1.3 + 0.7 × 0.5 = 1.65.
        int totalCharacters = (content.Title?.Length ?? 0) + (content.Body?.Length ?? 0);
        
        // Only expand if there's a lot of text
        if (totalCharacters < 100)
        {
            return 1f;
        }
        else if (totalCharacters < 200)
        {
            return Mathf.Lerp(1f, 1.3f, (totalCharacters - 100f) / 100f);
        }
        else if (totalCharacters < 400)
        {
            return Mathf.Lerp(1.3f, maxWidthExpansion, (totalCharacters - 200f) / 200f);
        }
        else
        {
            return maxWidthExpansion;
        }
    }
}
