using UnityEngine;

/// <summary>
/// Makes the player window a transparent desktop overlay through the platform's window calls, with
/// the size, position and opacity set here.
/// </summary>
public class TransparentWindow : MonoBehaviour
{
    [Header("Window")]
    [SerializeField] private int windowWidth = 1920;
    [SerializeField] private int windowHeight = 1080;
    [SerializeField] private Vector2Int windowPosition = Vector2Int.zero;
    [SerializeField, Range(0f, 1f)] private float opacity = 1f;
    [SerializeField] private bool alwaysOnTop = true;

    private ITransparentWindowPlatform platform;

    private void Start()
    {
        platform = new WindowsTransparentWindowPlatform();
        platform.Initialize(windowWidth, windowHeight, windowPosition, opacity);
        platform.SetAlwaysOnTop(alwaysOnTop);
    }

    /// <summary>
    /// Before Start the choice is kept and applied when the window is set up.
    /// </summary>
    public void SetAlwaysOnTop(bool onTop)
    {
        alwaysOnTop = onTop;
        platform?.SetAlwaysOnTop(onTop);
    }
}
