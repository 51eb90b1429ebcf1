using UnityEngine;
using UnityEngine.EventSystems;
using PrimeTween;

/// <summary>
/// Auto-hides/reveals the DeskMenuBar based on mouse position relative to the game content.
/// Mouse detection is based on RectTransform boundaries rather than screen height percentage,
/// making it work correctly regardless of resolution or aspect ratio.
/// </summary>
public class DeskMenuBarAutoHide : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [Header("References")]
    [SerializeField] private RectTransform menuBarRect;
    [SerializeField] private RectTransform gameContentRect; // RectTransform representing the game content area for mouse detection
    
    [Header("Auto-Hide Settings")]
    [SerializeField] private bool autoHideEnabled = true;
    [SerializeField] private float hideDelay = 3f; // How long to wait before hiding after mouse leaves menu area
    [SerializeField] private float hideOffsetBuffer = 5f;
    
    [SerializeField] private float animationDuration = 0.3f;
    
    [Header("Debug")]
    [SerializeField] private bool showDebugInfo = false;
    
    // Calculated values
    private Vector2 visiblePosition;
    private Vector2 hiddenPosition;
    private float calculatedHideOffset;
    
    // State tracking
    private bool isMouseOver = false;
    private bool isHidden = false;
    private float timeSinceMouseExit = 0f;
    
    // Animation
    private Tween currentTween;
    
    /// <summary>
    /// The visible position is captured once here. Place the bar where it should show before play
    /// starts. Later size changes do not update the hide offset.
    /// </summary>
    void Start()
    {
        if (menuBarRect == null)
        {
            menuBarRect = GetComponent<RectTransform>();
            if (menuBarRect == null)
            {
                Debug.LogError("[DeskMenuBarAutoHide] No RectTransform found! Please assign menuBarRect or attach to a UI element.");
                // Disabling the component stops Update, so the bar then never auto-hides.
                enabled = false;
                return;
            }
        }
        
        // Verify game content rect is assigned
        if (gameContentRect == null)
        {
            Debug.LogError("[DeskMenuBarAutoHide] gameContentRect not assigned! Please assign the game content UI rect for mouse detection.");
            enabled = false;
            return;
        }
        
        // Calculate positions from current position and size
        visiblePosition = menuBarRect.anchoredPosition;
        // For example, a bar 60 units tall with a buffer of 5 hides 65 units below its visible
        // anchored position.
        calculatedHideOffset = menuBarRect.rect.height + hideOffsetBuffer;
        hiddenPosition = visiblePosition + new Vector2(0, -calculatedHideOffset);
        
        
        if (showDebugInfo)
        {
            Debug.Log($"[DeskMenuBarAutoHide] Initialized - autoHideEnabled: {autoHideEnabled}, hideDelay: {hideDelay}s, " +
                     $"menuBarHeight: {menuBarRect.rect.height}, calculatedOffset: {calculatedHideOffset}, " +
                     $"visiblePos: {visiblePosition}, hiddenPos: {hiddenPosition}");
        }
    }
    
    void Update()
    {
        if (!autoHideEnabled)
        {
            // If auto-hide is disabled, ensure menu is always visible
            if (isHidden)
            {
                ShowMenuBar();
            }
            return;
        }
        
        // Check if mouse is over the game content
        bool mouseOverContent = IsMouseOverGameContent();
        
        // Either test keeps the bar shown. The content check covers the play area, and the pointer
        // events cover the bar itself.
        if (mouseOverContent || isMouseOver)
        {
            timeSinceMouseExit = 0f;
            if (isHidden)
            {
                ShowMenuBar();
            }
        }
        else
        {
            // Mouse left the menu, start counting
            timeSinceMouseExit += Time.deltaTime;
            
            // The isHidden guard starts the hide tween only once. The timer keeps growing while
            // hidden, which has no effect.
            if (!isHidden && timeSinceMouseExit >= hideDelay)
            {
                HideMenuBar();
            }
        }
        
        if (showDebugInfo && Time.frameCount % 60 == 0) // Debug every 60 frames
        {
            Debug.Log($"[DeskMenuBarAutoHide] mouseOverMenu: {isMouseOver}, mouseOverContent: {mouseOverContent}, " +
                     $"hidden: {isHidden}, timer: {timeSinceMouseExit:F1}s/{hideDelay}s");
        }
    }
    
    /// <summary>
    /// Checks if the mouse is currently over the game content area using RectTransform boundaries.
    /// </summary>
    private bool IsMouseOverGameContent()
    {
        if (gameContentRect == null)
        {
            return false;
        }
        
        // Get the canvas that contains the game content
        Canvas canvas = gameContentRect.GetComponentInParent<Canvas>();
        if (canvas == null)
        {
            return false;
        }
        
        // Determine the camera to use for screen point conversion
        Camera eventCamera = null;
        if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
        {
            eventCamera = null; // Use null for overlay canvas
        }
        else if (canvas.renderMode == RenderMode.ScreenSpaceCamera)
        {
            eventCamera = canvas.worldCamera;
        }
        
        // Check if the mouse position is within the game content rect
        return RectTransformUtility.RectangleContainsScreenPoint(gameContentRect, Input.mousePosition, eventCamera);
    }
    
    private void ShowMenuBar()
    {
        // When already visible this returns at once, so ForceShow and repeated calls do not
        // restart the tween.
        if (!isHidden) return;
        
        // Stop current animation
        if (currentTween.isAlive)
        {
            // Stopping leaves the bar wherever it is mid-way. The new tween starts from that
            // current position.
            currentTween.Stop();
        }
        
        // Animate to visible position
        currentTween = Tween.UIAnchoredPosition(menuBarRect, visiblePosition, animationDuration);
        // The flag flips when the tween starts, not when it finishes. It records the target state.
        isHidden = false;
        
        if (showDebugInfo)
        {
            Debug.Log("[DeskMenuBarAutoHide] Showing menu bar");
        }
    }
    
    private void HideMenuBar()
    {
        if (isHidden) return;
        
        // Stop current animation
        if (currentTween.isAlive)
        {
            currentTween.Stop();
        }
        
        // Animate to hidden position
        currentTween = Tween.UIAnchoredPosition(menuBarRect, hiddenPosition, animationDuration);
        isHidden = true;
        
        if (showDebugInfo)
        {
            Debug.Log("[DeskMenuBarAutoHide] Hiding menu bar");
        }
    }
    
    // UI Event Handlers
    public void OnPointerEnter(PointerEventData eventData)
    {
        isMouseOver = true;
        // Pointer events need an EventSystem and a raycast-target Graphic on this object.
        timeSinceMouseExit = 0f;
        
        if (showDebugInfo)
        {
            Debug.Log("[DeskMenuBarAutoHide] Mouse entered");
        }
    }
    
    public void OnPointerExit(PointerEventData eventData)
    {
        // The timer is not reset here. It was zeroed every frame while the pointer was over, so
        // counting starts from zero.
        isMouseOver = false;
        
        if (showDebugInfo)
        {
            Debug.Log("[DeskMenuBarAutoHide] Mouse exited");
        }
    }
    
    // Public methods for external control
    public void SetAutoHideEnabled(bool enabled)
    {
        autoHideEnabled = enabled;
        
        if (showDebugInfo)
        {
            Debug.Log($"[DeskMenuBarAutoHide] Auto-hide {(enabled ? "enabled" : "disabled")}");
        }
        
        if (!enabled && isHidden)
        {
            ShowMenuBar();
        }
        else if (enabled)
        {
            // When auto-hide is off, Update returns before touching the timer. Clearing it here
            // stops a stale count from hiding the bar at once.
            timeSinceMouseExit = 0f;
        }
    }
    
    public bool IsAutoHideEnabled()
    {
        return autoHideEnabled;
    }
    
    public void SetHideDelay(float delay)
    {
        // The 0.1 second floor matches the one OnValidate enforces.
        hideDelay = Mathf.Max(0.1f, delay);
        
        if (showDebugInfo)
        {
            Debug.Log($"[DeskMenuBarAutoHide] Hide delay set to {hideDelay}s");
        }
    }
    
    public void ForceShow()
    {
        timeSinceMouseExit = 0f;
        ShowMenuBar();
    }
    
    public void ForceHide()
    {
        // The next Update shows the bar again if the pointer is over the content or the bar.
        HideMenuBar();
    }
    
    private void OnValidate()
    {
        // Ensure reasonable values in inspector
        if (hideDelay < 0.1f) hideDelay = 0.1f;
        if (hideOffsetBuffer < 0f) hideOffsetBuffer = 0f;
        if (animationDuration < 0.1f) animationDuration = 0.1f;
    }
    
    // Debug visualization
    private void OnDrawGizmosSelected()
    {
        if (Application.isPlaying)
        {
            // Draw game content rect (mouse detection area)
            if (gameContentRect != null)
            {
                Gizmos.color = new Color(0, 1, 0, 0.3f); // Semi-transparent green
                Rect contentRect = gameContentRect.rect;
                Vector3 contentCenter = gameContentRect.TransformPoint(contentRect.center);
                Vector3 contentSize = new Vector3(contentRect.width, contentRect.height, 1);
                Gizmos.DrawCube(contentCenter, contentSize);
            }
            
            // Draw menu bar rect if available
            if (menuBarRect != null)
            {
                Gizmos.color = new Color(0, 0, 1, 0.5f); // Semi-transparent blue
                
                Vector3 center = menuBarRect.TransformPoint(menuBarRect.rect.center);
                Vector3 size = new Vector3(menuBarRect.rect.width, menuBarRect.rect.height, 1);
                Gizmos.DrawWireCube(center, size);
                
                // Draw hide position
                Gizmos.color = new Color(1, 0, 0, 0.3f); // Semi-transparent red
                Vector3 hidePos = center + new Vector3(0, -calculatedHideOffset, 0);
                Gizmos.DrawWireCube(hidePos, size);
            }
        }
    }
}
