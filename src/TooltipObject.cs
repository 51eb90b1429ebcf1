/*
 * Renders the single tooltip's text, size and position. The displayer supplies scaled sizes
 * through SetLayout and a width multiplier. ConfigureTooltip binds one Tooltip at a time: it
 * copies the text, activates the object, sizes it and starts a per-frame loop that follows the
 * target. Width is measured with TextMeshPro and capped by the configured width times the
 * multiplier. Height is the title height plus either the body's lines times the line height or a
 * fixed collapsed height. Position is an offset from the target, flipped or clamped to stay within
 * the content rect.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class TooltipObject : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private TextMeshProUGUI bodyText;

    private RectTransform rectTransform;
    private RectTransform titleRectTransform;
    private RectTransform bodyRectTransform;
    private RectTransform contentRect;
    private Vector2 contentPadding;
    /// <summary>
    /// Set by SetLayout; it scales the fixed padding, the minimum width and the target's offset.
    /// </summary>
    private float windowScaleFactor = 1f;
    private float configuredTooltipWidth = 0f;
    private float configuredCollapsedBodyHeight = 0f;
    private float configuredTitleHeight = 0f;
    private float configuredBodyLineHeight = 0f;
    /// <summary>
    /// Stays false until the first SetLayout call, so ApplyLayout does nothing before sizes are
    /// known.
    /// </summary>
    private bool layoutConfigured = false;
    /// <summary>
    /// Kept at 1 or above, so it can only widen the configured width.
    /// </summary>
    private float widthMultiplier = 1f;

    private Canvas parentCanvas;
    /// <summary>
    /// While a target is bound, its content-update and deactivation events are subscribed here.
    /// </summary>
    private Tooltip currentTooltip;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        // The canvas found once here supplies the camera and the rect used for every
        // screen-to-local conversion.
        parentCanvas = GetComponentInParent<Canvas>();
        if (titleText != null)
        {
            titleRectTransform = titleText.rectTransform;
        }
        if (bodyText != null)
        {
            bodyRectTransform = bodyText.rectTransform;
        }
    }

    public void SetContentRect(RectTransform content, Vector2 padding)
    {
        contentRect = content;
        contentPadding = padding;
    }

    private void ApplyLayout()
    {
        if (!layoutConfigured || rectTransform == null)
        {
            return;
        }

        float maxWidth = configuredTooltipWidth * widthMultiplier;
        
        // Calculate preferred width for text content within max width constraint
        float preferredWidth = CalculatePreferredWidth(maxWidth);
        // The Min is needed because padding and the minimum width can push the preferred value
        // past the limit; text measuring 660 at a 672 limit plus 40 padding gives 700, cut back to
        // 672.
        float finalWidth = Mathf.Min(preferredWidth, maxWidth);
        
        if (titleRectTransform != null)
        {
            titleRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, configuredTitleHeight);
        }

        // Returns 0 when there is no visible body; otherwise the line count times the line height,
        // taken before the final width is set below.
        float bodyHeight = CalculateBodyHeight();
        if (bodyRectTransform != null)
        {
            bodyRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, bodyHeight);
        }

        // Set final width
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, finalWidth);
        
        // Also update title and body text widths to match
        if (titleRectTransform != null)
        {
            titleRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, finalWidth);
        }
        if (bodyRectTransform != null)
        {
            bodyRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, finalWidth);
        }

        float totalHeight = configuredTitleHeight;
        // A title of 100 with three body lines of 40 gives 220. A title alone gives 100 plus the
        // collapsed 140, which is 240.
        totalHeight += ShouldShowBody() ? bodyHeight : configuredCollapsedBodyHeight;

        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, totalHeight);
    }

    private float CalculatePreferredWidth(float maxWidth)
    {
        float maxTextWidth = 0f;
        // Padding and the minimum width both scale with the window factor; at 1.5 they are 60 and
        // 150.
        float padding = 40f * windowScaleFactor; // Horizontal padding (20px on each side)

        // Calculate title width if it has content
        if (titleText != null && !string.IsNullOrEmpty(titleText.text))
        {
            // Set size for measurement
            titleText.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, maxWidth);
            // The title is resized to the limit and its mesh rebuilt before asking for preferred
            // values at that width.
            titleText.ForceMeshUpdate();
            Vector2 titleSize = titleText.GetPreferredValues(titleText.text, maxWidth, configuredTitleHeight);
            maxTextWidth = Mathf.Max(maxTextWidth, titleSize.x + padding);
        }

        // Calculate body width if it should be shown and has content
        if (ShouldShowBody())
        {
            bodyText.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, maxWidth);
            bodyText.ForceMeshUpdate();
            // Use a large height for measurement to get proper width
            float measurementHeight = configuredBodyLineHeight * 20f;
            Vector2 bodySize = bodyText.GetPreferredValues(bodyText.text, maxWidth, measurementHeight);
            maxTextWidth = Mathf.Max(maxTextWidth, bodySize.x + padding);
        }

        // Ensure minimum width
        float minWidth = 100f * windowScaleFactor;
        // With no title and no visible body the result is just the minimum width.
        return Mathf.Max(maxTextWidth, minWidth);
    }

    public void ConfigureTooltip(Tooltip tooltip)
    {
        // Unbinds the previous target so only the current target can rewrite the text or hide the
        // tooltip.
        if (currentTooltip != null)
        {
            currentTooltip.OnUpdateContent -= SetContent;
            currentTooltip.OnDeactivated -= HideTooltip;
        }

        // The order matters. Content is copied and the object activated before ApplyLayout, so
        // measuring sees the new text. The coroutine starts only after ShowTooltip because Unity
        // cannot start one on an inactive object.
        currentTooltip = tooltip;
        currentTooltip.OnDeactivated += HideTooltip;
        SetContent(currentTooltip);
        ShowTooltip();
        ApplyLayout();

        // Subscribing after the first SetContent applies content once here; later content changes
        // on the target rerun SetContent and the layout.
        currentTooltip.OnUpdateContent += SetContent;

        StartCoroutine(RunTooltip(currentTooltip));
    }

    /// <summary>
    /// Each frame converts the target's world position to a screen point and then to a point inside
    /// the canvas. It adds the scaled offset and keeps the result inside the bounds. Unity stops
    /// the loop when this object is deactivated or destroyed.
    /// </summary>
    private IEnumerator RunTooltip(Tooltip tooltip)
    {
        RectTransform canvasRect = parentCanvas.transform as RectTransform;
        while (true)
        {
            Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(parentCanvas.worldCamera, tooltip.transform.position);
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screenPoint, parentCanvas.worldCamera, out localPoint);

            // For example, a scaledOffset of (0, 50) at scale 1.2 places the tooltip 60 units
            // above the target.
            Vector2 offset = tooltip.TooltipContent.scaledOffset * windowScaleFactor;
            Vector2 desiredPosition = localPoint + offset;
            Vector2 adjustedPosition = ClampToContentBounds(desiredPosition, localPoint, offset);
            rectTransform.anchoredPosition = adjustedPosition;

            yield return null;
        }
    }

    /// <summary>
    /// Bounds are the content rect, or the whole canvas without one, shrunk by contentPadding. On
    /// an axis that overflows with a nonzero offset, the mirrored offset on the other side of the
    /// target is tried first. If that also overflows, the tooltip is shifted by exactly the
    /// overflow. X is settled first, and Y is checked against the adjusted X.
    /// </summary>
    private Vector2 ClampToContentBounds(Vector2 desiredPosition, Vector2 anchorPoint, Vector2 offset)
    {
        if (parentCanvas == null || rectTransform == null)
        {
            return desiredPosition;
        }

        RectTransform canvasRect = parentCanvas.transform as RectTransform;
        if (canvasRect == null)
        {
            return desiredPosition;
        }

        RectTransform targetRect = contentRect != null ? contentRect : canvasRect;

        Vector2 tooltipSize = rectTransform.sizeDelta;
        Vector3[] worldCorners = new Vector3[4];
        targetRect.GetWorldCorners(worldCorners);

        Vector2 minLocal = Vector2.zero;
        Vector2 maxLocal = Vector2.zero;
        // Corners 0 and 2 are bottom-left and top-right. They pass through screen space into
        // canvas-local space, so the bounds share the tooltip's coordinates.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, RectTransformUtility.WorldToScreenPoint(parentCanvas.worldCamera, worldCorners[0]), parentCanvas.worldCamera, out minLocal);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, RectTransformUtility.WorldToScreenPoint(parentCanvas.worldCamera, worldCorners[2]), parentCanvas.worldCamera, out maxLocal);

        minLocal += contentPadding;
        maxLocal -= contentPadding;

        // Helper functions to check if position is within bounds on a single axis
        bool IsHorizontallyValid(Vector2 pos)
        {
            // The corner comes from the pivot: a size of (300, 200) with pivot (0.5, 0) at
            // position (500, 100) spans x 350–650 and y 100–300.
            Vector2 min = pos - new Vector2(tooltipSize.x * rectTransform.pivot.x, tooltipSize.y * rectTransform.pivot.y);
            Vector2 max = min + tooltipSize;
            return min.x >= minLocal.x && max.x <= maxLocal.x;
        }

        bool IsVerticallyValid(Vector2 pos)
        {
            Vector2 min = pos - new Vector2(tooltipSize.x * rectTransform.pivot.x, tooltipSize.y * rectTransform.pivot.y);
            Vector2 max = min + tooltipSize;
            return min.y >= minLocal.y && max.y <= maxLocal.y;
        }

        // Adjust position to stay inside content bounds
        Vector2 bottomLeft = desiredPosition - new Vector2(tooltipSize.x * rectTransform.pivot.x, tooltipSize.y * rectTransform.pivot.y);
        Vector2 topRight = bottomLeft + tooltipSize;
        Vector2 adjustedPosition = desiredPosition;

        // Try inverted X offset if overflowing horizontally
        if (bottomLeft.x < minLocal.x)
        {
            if (offset.x != 0f)
            {
                // With pivot x 0, a left bound of 20, an anchor at x 50 and an offset x of −100,
                // the desired −50 overflows. The mirror gives 150, which is used if 150 plus the
                // width fits under the right bound.
                Vector2 invertedPosition = anchorPoint + new Vector2(-offset.x, offset.y);
                if (IsHorizontallyValid(invertedPosition))
                {
                    adjustedPosition.x = invertedPosition.x;
                }
                else
                {
                    // Fall back to clamping
                    adjustedPosition.x += minLocal.x - bottomLeft.x;
                }
            }
            else
            {
                // A zero offset has no mirror, so the left edge is moved onto the bound.
                adjustedPosition.x += minLocal.x - bottomLeft.x;
            }
        }
        else if (topRight.x > maxLocal.x)
        {
            if (offset.x != 0f)
            {
                Vector2 invertedPosition = anchorPoint + new Vector2(-offset.x, offset.y);
                if (IsHorizontallyValid(invertedPosition))
                {
                    adjustedPosition.x = invertedPosition.x;
                }
                else
                {
                    // Fall back to clamping
                    adjustedPosition.x -= topRight.x - maxLocal.x;
                }
            }
            else
            {
                adjustedPosition.x -= topRight.x - maxLocal.x;
            }
        }

        // Recalculate bounds after X adjustment
        bottomLeft = adjustedPosition - new Vector2(tooltipSize.x * rectTransform.pivot.x, tooltipSize.y * rectTransform.pivot.y);
        topRight = bottomLeft + tooltipSize;

        // Try inverted Y offset if overflowing vertically
        if (bottomLeft.y < minLocal.y)
        {
            if (offset.y != 0f)
            {
                // The mirrored Y keeps the already adjusted X, so the horizontal fix is not
                // undone.
                Vector2 invertedPosition = anchorPoint + new Vector2(adjustedPosition.x - anchorPoint.x, -offset.y);
                if (IsVerticallyValid(invertedPosition))
                {
                    adjustedPosition.y = invertedPosition.y;
                }
                else
                {
                    // Fall back to clamping
                    adjustedPosition.y += minLocal.y - bottomLeft.y;
                }
            }
            else
            {
                adjustedPosition.y += minLocal.y - bottomLeft.y;
            }
        }
        else if (topRight.y > maxLocal.y)
        {
            if (offset.y != 0f)
            {
                Vector2 invertedPosition = anchorPoint + new Vector2(adjustedPosition.x - anchorPoint.x, -offset.y);
                if (IsVerticallyValid(invertedPosition))
                {
                    adjustedPosition.y = invertedPosition.y;
                }
                else
                {
                    // Fall back to clamping
                    adjustedPosition.y -= topRight.y - maxLocal.y;
                }
            }
            else
            {
                adjustedPosition.y -= topRight.y - maxLocal.y;
            }
        }

        return adjustedPosition;
    }

    public void SetContent(Tooltip tooltip)
    {
        if (tooltip == null)
        {
            return;
        }

        TooltipContent content = tooltip.TooltipContent;
        if (titleText != null)
        {
            titleText.text = content.Title ?? string.Empty;
        }

        // A body that is only whitespace counts as absent: the text is emptied and its object
        // deactivated, which ShouldShowBody then reads as no body.
        bool hasBody = !string.IsNullOrWhiteSpace(content.Body);
        if (bodyText != null)
        {
            bodyText.text = hasBody ? content.Body : string.Empty;
            bodyText.gameObject.SetActive(hasBody);
        }

        // Runs both when binding and on each content update from the target, so the size follows
        // text changes while the tooltip is shown.
        ApplyLayout();
    }

    public void ShowTooltip()
    {
        gameObject.SetActive(true);
    }

    public void HideTooltip()
    {
        gameObject.SetActive(false);
    }
    
    public void SetLayout(float tooltipWidth, float collapsedHeight, float titleHeight, float bodyLineHeight, float scaleFactor)
    {
        // Negative sizes are raised to 0. The first call enables ApplyLayout, and every call
        // reapplies the layout at once.
        configuredTooltipWidth = Mathf.Max(0f, tooltipWidth);
        configuredCollapsedBodyHeight = Mathf.Max(0f, collapsedHeight);
        configuredTitleHeight = Mathf.Max(0f, titleHeight);
        configuredBodyLineHeight = Mathf.Max(0f, bodyLineHeight);
        windowScaleFactor = scaleFactor;
        layoutConfigured = true;
        ApplyLayout();
    }
    
    public void SetWidthMultiplier(float multiplier)
    {
        widthMultiplier = Mathf.Max(1f, multiplier);
        ApplyLayout();
    }

    private bool ShouldShowBody()
    {
        // The body counts only when its object is active and its text is nonempty, so a body
        // emptied by SetContent drops out of both width and height.
        return bodyText != null && bodyText.gameObject.activeSelf && !string.IsNullOrEmpty(bodyText.text);
    }

    private float CalculateBodyHeight()
    {
        if (!ShouldShowBody())
        {
            return 0f;
        }

        bodyText.ForceMeshUpdate();
        // At least one line is counted, so a body with no lines in its text info still gets one
        // line height.
        int lineCount = Mathf.Max(1, bodyText.textInfo.lineCount);
        return configuredBodyLineHeight * lineCount;
    }
}
