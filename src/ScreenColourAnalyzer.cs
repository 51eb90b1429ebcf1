using System;
using UnityEngine;
using System.Runtime.InteropServices;

/// <summary>
/// Reads desktop pixels through Win32 GDI at a fixed interval. Either a ring around the character
/// or a grid over its monitor is sampled, and the result is reduced to an average colour,
/// brightness and saturation.
/// </summary>
public class ScreenColourAnalyzer : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private RectTransform characterRect;
    [SerializeField] private RectTransform gameContentRect;
    [SerializeField] private MonitorDetector monitorDetector;
    [SerializeField] private Canvas canvas;
    [SerializeField] private WindowManager windowManager;

    [SerializeField] private float ringRadius = 100f;
    /// <summary>
    /// Ring mode uses this many points, spaced 360/sampleCount degrees apart. For 16 points the
    /// step is 22.5°.
    /// </summary>
    [SerializeField] private int sampleCount = 16;
    [Header("Sampling Settings")]
    [SerializeField] private SamplingMode samplingMode = SamplingMode.RingAroundCharacter;
    [SerializeField] private int gridColumns = 4;
    [SerializeField] private int gridRows = 3;
    [SerializeField] private int monitorEdgePadding = 50;
    [SerializeField] private float sampleInterval = 0.1f;

    [Header("Debug")]
    [SerializeField] private bool showDebugGUI = true;

    private float nextSampleTime;
    private Color[] sampledColors;
    private Vector2Int[] sampleScreenPositions;
    private Texture2D colorBoxTexture;

    private Color averageColor;
    private float averageBrightness;
    private float averageSaturation;

    public enum SamplingMode
    {
        RingAroundCharacter,
        FullScreenGrid
    }

    // Win32 API
    [DllImport("user32.dll")]
    private static extern bool GetCursorPos(out POINT lpPoint);

    [DllImport("user32.dll")]
    private static extern IntPtr GetDC(IntPtr hwnd);

    [DllImport("user32.dll")]
    private static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);

    [DllImport("gdi32.dll")]
    private static extern uint GetPixel(IntPtr hdc, int nXPos, int nYPos);

    [DllImport("user32.dll")]
    private static extern IntPtr MonitorFromPoint(POINT pt, uint dwFlags);

    [DllImport("gdi32.dll")]
    private static extern IntPtr CreateCompatibleDC(IntPtr hdc);

    [DllImport("gdi32.dll")]
    private static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int nWidth, int nHeight);

    [DllImport("gdi32.dll")]
    private static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

    [DllImport("gdi32.dll")]
    private static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest,
        int nWidth, int nHeight, IntPtr hdcSrc, int nXSrc, int nYSrc, int dwRop);

    [DllImport("gdi32.dll")]
    private static extern bool DeleteObject(IntPtr hObject);

    [DllImport("gdi32.dll")]
    private static extern bool DeleteDC(IntPtr hdc);

    private const uint MONITOR_DEFAULTTONEAREST = 0x00000002;
    private const int SRCCOPY = 0x00CC0020;

    [StructLayout(LayoutKind.Sequential)]
    private struct POINT
    {
        public int X;
        public int Y;
    }

    /// <summary>
    /// Gets the average color across all sample points.
    /// </summary>
    public Color AverageColor => averageColor;

    /// <summary>
    /// Gets the average brightness (0-1) across all sample points.
    /// </summary>
    public float AverageBrightness => averageBrightness;

    /// <summary>
    /// Gets the average saturation (0-1) across all sample points.
    /// </summary>
    public float AverageSaturation => averageSaturation;

    /// <summary>
    /// Gets the array of sampled colors from the last sampling operation.
    /// Useful for accessing individual sample points directly.
    /// </summary>
    public Color[] SampledColors => sampledColors;

    /// <summary>
    /// Gets the current sampling mode.
    /// </summary>
    public SamplingMode CurrentSamplingMode => samplingMode;

    /// <summary>
    /// Sets the sampling mode and updates sample arrays if necessary.
    /// </summary>
    public void SetSamplingMode(SamplingMode mode)
    {
        if (samplingMode != mode)
        {
            samplingMode = mode;
            UpdateSampleArrays();
        }
    }

    /// <summary>
    /// Updates sample arrays when switching sampling modes.
    /// Recreates the arrays if their size no longer matches.
    /// </summary>
    private void UpdateSampleArrays()
    {
        // Ring mode needs sampleCount slots, and grid mode needs gridColumns*gridRows slots, for
        // example 4x3 = 12. The colour and position arrays are always reallocated together, so
        // their lengths stay equal.
        int newSampleSize = samplingMode == SamplingMode.RingAroundCharacter
            ? sampleCount
            : (gridColumns * gridRows);

        // When both modes give the same size, the arrays are kept. They hold values from the other
        // mode until the next sample runs.
        if (sampledColors == null || sampledColors.Length != newSampleSize)
        {
            sampledColors = new Color[newSampleSize];
            sampleScreenPositions = new Vector2Int[newSampleSize];
        }
    }

    void Awake()
    {
        // Arrays are sized here, before Start, because SamplePixels indexes them directly.
        UpdateSampleArrays();
        nextSampleTime = 0f;

        // Create a 1x1 white texture for drawing colored rectangles
        colorBoxTexture = new Texture2D(1, 1);
        colorBoxTexture.SetPixel(0, 0, Color.white);
        colorBoxTexture.Apply();
    }

    void OnDestroy()
    {
        if (colorBoxTexture != null)
        {
            Destroy(colorBoxTexture);
        }
    }

    void Start()
    {
        if (characterRect == null)
        {
            Debug.LogError("[ScreenColourAnalyzer] Character RectTransform not assigned!");
            enabled = false;
            return;
        }

        // Warn if gameContentRect not assigned
        if (gameContentRect == null)
        {
            Debug.LogWarning("[ScreenColourAnalyzer] Game Content RectTransform not assigned - using character position for monitor detection. For best results with multi-monitor setups, assign the main game content area.");
            gameContentRect = characterRect; // Fallback to character rect
        }

        if (canvas == null)
        {
            canvas = characterRect.GetComponentInParent<Canvas>();
            if (canvas == null)
            {
                Debug.LogError("[ScreenColourAnalyzer] Canvas not found!");
                enabled = false;
                return;
            }
        }

        // Find MonitorDetector
        if (monitorDetector == null)
        {
            monitorDetector = FindObjectOfType<MonitorDetector>();
            if (monitorDetector == null)
            {
                Debug.LogError("[ScreenColourAnalyzer] MonitorDetector not found!");
                enabled = false;
                return;
            }
        }

        // Find WindowManager (optional, for scale factor)
        if (windowManager == null)
        {
            windowManager = FindObjectOfType<WindowManager>();
            if (windowManager == null)
            {
                Debug.LogWarning("[ScreenColourAnalyzer] WindowManager not found - ring radius will not scale with window");
            }
        }

        // Enable background execution for click-through windows
        Application.runInBackground = true;

        Debug.Log("[ScreenColourAnalyzer] Started - ready for pixel sampling");
    }

    void Update()
    {
        // Uses real time, so the sampling rate does not depend on Time.timeScale.
        if (Time.realtimeSinceStartup >= nextSampleTime)
        {
            SamplePixels();
            nextSampleTime = Time.realtimeSinceStartup + sampleInterval;
        }
    }

    private void SamplePixels()
    {
        if (samplingMode == SamplingMode.RingAroundCharacter)
        {
            SampleRingAroundCharacter();
        }
        else
        {
            SampleFullScreenGrid();
        }

        // Runs even when the sampler returned early, for example with no DC or camera. In that
        // case the averages are recomputed from the previous colours.
        AnalyzeColors();
    }

    /// <summary>
    /// Ring sampling - samples in a circle around the character position.
    /// </summary>
    private void SampleRingAroundCharacter()
    {
        // Get character screen position
        Vector2 characterScreenPos;

        // In an overlay canvas, the RectTransform position is already in screen pixels, measured
        // at the pivot.
        if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
        {
            // In Screen Space Overlay, RectTransform position is in screen space
            characterScreenPos = characterRect.position;
        }
        else
        {
            // In Screen Space Camera or World Space
            Camera cam = canvas.renderMode == RenderMode.ScreenSpaceCamera
                ? canvas.worldCamera
                : Camera.main;

            if (cam == null) return;

            Vector3[] corners = new Vector3[4];
            characterRect.GetWorldCorners(corners);
            // Corner 0 is bottom-left and corner 2 is top-right. Their midpoint is the rect's
            // centre whatever its pivot is.
            Vector3 worldPos = (corners[0] + corners[2]) / 2f;
            characterScreenPos = RectTransformUtility.WorldToScreenPoint(cam, worldPos);
        }

        // Get window position
        Vector2Int windowPos = monitorDetector.GetUnityWindowPosition();

        // Character position on screen
        int charScreenX = (int)characterScreenPos.x;
        // Unity screen y grows upward from the bottom, while Win32 y grows downward from the top.
        // Adding the window position then gives a desktop coordinate.
        int charScreenY = Screen.height - (int)characterScreenPos.y; // Flip Y

        // Absolute screen position
        int screenX = windowPos.x + charScreenX;
        int screenY = windowPos.y + charScreenY;

        // Get window scale factor for radius scaling
        float scaleFactor = windowManager != null ? windowManager.WindowScaleFactor : 1f;
        float scaledRadius = ringRadius * scaleFactor;

        // Sample region covering the scaled ring (diameter = scaledRadius * 2)
        int sampleSize = Mathf.CeilToInt(scaledRadius * 2.5f);
        int captureLeft = screenX - sampleSize / 2;
        int captureTop = screenY - sampleSize / 2;

        // Capture screen region
        IntPtr hdcScreen = GetDC(IntPtr.Zero);
        if (hdcScreen == IntPtr.Zero)
        {
            Debug.LogWarning("[ScreenColourAnalyzer] Failed to get screen DC");
            return;
        }

        IntPtr hdcMem = CreateCompatibleDC(hdcScreen);
        IntPtr hBitmap = CreateCompatibleBitmap(hdcScreen, sampleSize, sampleSize);
        IntPtr hOld = SelectObject(hdcMem, hBitmap);

        BitBlt(hdcMem, 0, 0, sampleSize, sampleSize, hdcScreen, captureLeft, captureTop, SRCCOPY);

        // Sample pixels in circle around this position
        float angleStep = 360f / sampleCount;
        for (int i = 0; i < sampleCount; i++)
        {
            float angleRad = i * angleStep * Mathf.Deg2Rad;
            float angleDeg = i * angleStep;

            // Skip top sector (60-120 degrees) - character head blocks this area
            if (angleDeg > 60f && angleDeg < 120f)
            {
                // The position (-1,-1) makes OnGUI skip this point, and Color.gray makes
                // AnalyzeColors skip it.
                sampleScreenPositions[i] = new Vector2Int(-1, -1); // Mark as unsampled
                sampledColors[i] = Color.gray;
                continue;
            }

            int offsetX = Mathf.RoundToInt(Mathf.Cos(angleRad) * scaledRadius);
            int offsetY = Mathf.RoundToInt(Mathf.Sin(angleRad) * scaledRadius);

            int sampleX = screenX + offsetX;
            // Desktop y grows downward, so the sine is subtracted to put 90° above the character.
            int sampleY = screenY - offsetY;

            sampleScreenPositions[i] = new Vector2Int(sampleX, sampleY);

            // Converts to the captured bitmap's coordinates. With radius 100, the point at 0°
            // lands at local (225,125).
            int localX = sampleX - captureLeft;
            int localY = sampleY - captureTop;

            // Sample pixel
            uint colorRef = GetPixel(hdcMem, localX, localY);

            // GetPixel returns 0xFFFFFFFF (CLR_INVALID) when it cannot read the point, for example
            // outside the bitmap.
            if (colorRef != 0xFFFFFFFF)
            {
                // A COLORREF stores red in the low byte, then green, then blue.
                byte r = (byte)(colorRef & 0xFF);
                byte g = (byte)((colorRef >> 8) & 0xFF);
                byte b = (byte)((colorRef >> 16) & 0xFF);

                sampledColors[i] = new Color(r / 255f, g / 255f, b / 255f);
            }
            else
            {
                sampledColors[i] = Color.magenta;
            }
        }

        // The original bitmap is selected back first, so hBitmap is no longer selected into a DC
        // when it is deleted.
        SelectObject(hdcMem, hOld);
        DeleteObject(hBitmap);
        DeleteDC(hdcMem);
        ReleaseDC(IntPtr.Zero, hdcScreen);
    }

    /// <summary>
    /// Full screen grid sampling - samples evenly across the active monitor while avoiding edge artifacts.
    /// Useful for detecting average colors across the entire screen.
    /// </summary>
    private void SampleFullScreenGrid()
    {
        // Use gameContentRect if available, fallback to characterRect
        RectTransform sampleRect = gameContentRect != null ? gameContentRect : characterRect;

        // Get character screen position to detect active monitor
        Vector2 characterScreenPos;

        if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
        {
            // In Screen Space Overlay, RectTransform position is in screen space
            characterScreenPos = sampleRect.position;
        }
        else
        {
            // In Screen Space Camera or World Space
            Camera cam = canvas.renderMode == RenderMode.ScreenSpaceCamera
                ? canvas.worldCamera
                : Camera.main;

            if (cam == null) return;

            Vector3[] corners = new Vector3[4];
            sampleRect.GetWorldCorners(corners);
            Vector3 worldPos = (corners[0] + corners[2]) / 2f;
            characterScreenPos = RectTransformUtility.WorldToScreenPoint(cam, worldPos);
        }

        // Get window position and convert to absolute screen coordinates
        Vector2Int windowPos = monitorDetector.GetUnityWindowPosition();
        int charScreenX = (int)characterScreenPos.x;
        int charScreenY = Screen.height - (int)characterScreenPos.y; // Flip Y

        int absoluteX = windowPos.x + charScreenX;
        int absoluteY = windowPos.y + charScreenY;

        // Detect which monitor the character is on
        POINT pt = new POINT { X = absoluteX, Y = absoluteY };
        IntPtr hMonitor = MonitorFromPoint(pt, MONITOR_DEFAULTTONEAREST);
        // The grid always covers one whole monitor, the one nearest the content rect's centre,
        // even if the window spans several monitors.
        MonitorInfo monitorInfo = monitorDetector.GetMonitorInfo(hMonitor);

        if (monitorInfo.Width == 0 || monitorInfo.Height == 0)
        {
            Debug.LogWarning("[ScreenColourAnalyzer] Failed to get monitor info");
            return;
        }

        // Define sampling area with padding from the monitor edges
        int sampleRegionLeft = monitorInfo.Left + monitorEdgePadding;
        int sampleRegionTop = monitorInfo.Top + monitorEdgePadding;
        // Padding is removed on both sides. A 1920x1080 monitor with 50 px padding gives a
        // 1820x980 region.
        int sampleRegionWidth = monitorInfo.Width - (monitorEdgePadding * 2);
        int sampleRegionHeight = monitorInfo.Height - (monitorEdgePadding * 2);

        // Capture screen region
        IntPtr hdcScreen = GetDC(IntPtr.Zero);
        if (hdcScreen == IntPtr.Zero)
        {
            Debug.LogWarning("[ScreenColourAnalyzer] Failed to get screen DC");
            return;
        }

        IntPtr hdcMem = CreateCompatibleDC(hdcScreen);
        IntPtr hBitmap = CreateCompatibleBitmap(hdcScreen, sampleRegionWidth, sampleRegionHeight);
        IntPtr hOld = SelectObject(hdcMem, hBitmap);

        BitBlt(hdcMem, 0, 0, sampleRegionWidth, sampleRegionHeight, hdcScreen, sampleRegionLeft, sampleRegionTop, SRCCOPY);

        // Calculate grid spacing
        int totalSamples = gridColumns * gridRows;
        // Dividing by count+1 places every point strictly inside the region, with none on its
        // edge. For 4 columns over 1820 px, the spacing is 364 and the x values are 364, 728, 1092
        // and 1456.
        float columnSpacing = (float)sampleRegionWidth / (gridColumns + 1);
        float rowSpacing = (float)sampleRegionHeight / (gridRows + 1);

        // Sample in a grid pattern
        int sampleIndex = 0;
        for (int row = 0; row < gridRows; row++)
        {
            for (int col = 0; col < gridColumns; col++)
            {
                if (sampleIndex >= totalSamples) break;

                // Calculate local sampling position within captured region
                int localX = Mathf.RoundToInt((col + 1) * columnSpacing);
                int localY = Mathf.RoundToInt((row + 1) * rowSpacing);

                // Calculate absolute screen position for overlay rendering
                int absX = sampleRegionLeft + localX;
                int absY = sampleRegionTop + localY;

                // Store absolute position for overlay
                sampleScreenPositions[sampleIndex] = new Vector2Int(absX, absY);

                // Sample pixel from captured region
                uint colorRef = GetPixel(hdcMem, localX, localY);

                if (colorRef != 0xFFFFFFFF)
                {
                    byte r = (byte)(colorRef & 0xFF);
                    byte g = (byte)((colorRef >> 8) & 0xFF);
                    byte b = (byte)((colorRef >> 16) & 0xFF);

                    sampledColors[sampleIndex] = new Color(r / 255f, g / 255f, b / 255f);
                }
                else
                {
                    sampledColors[sampleIndex] = Color.magenta;
                }

                sampleIndex++;
            }
        }

        SelectObject(hdcMem, hOld);
        DeleteObject(hBitmap);
        DeleteDC(hdcMem);
        ReleaseDC(IntPtr.Zero, hdcScreen);
    }

    /// <summary>
    /// Analyzes sampled colors to compute average color, brightness, and saturation.
    /// Filters out gray (unsampled) and magenta (error) samples from calculations.
    /// </summary>
    private void AnalyzeColors()
    {
        // An empty array leaves the previous averages untouched.
        if (sampledColors == null || sampledColors.Length == 0)
        {
            return;
        }

        // Temporary variables for calculations
        float totalR = 0f, totalG = 0f, totalB = 0f;
        float totalBrightness = 0f;
        float totalSaturation = 0f;
        int validSampleCount = 0;

        // Single pass through samples: calculate averages
        foreach (Color color in sampledColors)
        {
            // Skip marked gray (unsampled) and magenta (invalid pixel) samples
            if (color == Color.gray || color == Color.magenta)
            {
                continue;
            }

            totalR += color.r;
            totalG += color.g;
            totalB += color.b;

            // Convert RGB to HSV to get brightness (V) and saturation (S)
            Color.RGBToHSV(color, out float h, out float s, out float v);
            totalBrightness += v;
            totalSaturation += s;

            validSampleCount++;
        }

        // Calculate averages from valid samples
        if (validSampleCount > 0)
        {
            averageColor = new Color(
                totalR / validSampleCount,
                totalG / validSampleCount,
                totalB / validSampleCount
            );
            averageBrightness = totalBrightness / validSampleCount;
            averageSaturation = totalSaturation / validSampleCount;
        }
        else
        {
            // No valid samples - return neutral values
            averageColor = Color.black;
            averageBrightness = 0f;
            averageSaturation = 0f;
        }
    }

    /// <summary>
    /// Returns the same value as AverageColor.
    /// </summary>
    public Color GetDominantColor()
    {
        return averageColor;
    }

    /// <summary>
    /// Renders debug information with red boxes showing sample locations.
    /// Displays sampling mode, average color, average brightness/saturation, and RGB values.
    /// Enable via 'Show Debug GUI' checkbox in Inspector.
    /// </summary>
    private void OnGUI()
    {
        if (!showDebugGUI || sampledColors == null) return;

        float leftOffset = 10f;
        float topOffset = 10f;

        GUILayout.BeginArea(new Rect(leftOffset, topOffset, 550, Screen.height - 20));

        GUILayout.Label("=== SCREEN COLOR ANALYZER ===", new GUIStyle(GUI.skin.label)
        {
            fontSize = 16,
            fontStyle = FontStyle.Bold
        });

        GUILayout.Space(5);
        GUILayout.Label(
            samplingMode == SamplingMode.RingAroundCharacter
                ? $"Mode: Ring Around Character ({sampleCount} samples)"
                : $"Mode: Full Screen Grid ({gridColumns}x{gridRows} = {gridColumns * gridRows} samples)",
            new GUIStyle(GUI.skin.label) { normal = { textColor = Color.cyan } }
        );

        // Display monitor info for full screen grid mode
        if (samplingMode == SamplingMode.FullScreenGrid)
        {
            // Finds the monitor through MonitorDetector, not MonitorFromPoint as the sampler does,
            // so this label comes from a separate lookup.
            RectTransform rectToUse = gameContentRect != null ? gameContentRect : characterRect;
            IntPtr hMonitor = monitorDetector.GetCharacterMonitor(rectToUse);
            MonitorInfo mInfo = monitorDetector.GetMonitorInfo(hMonitor);
            if (mInfo.Width > 0)
            {
                GUILayout.Label($"Monitor: {mInfo.Width}x{mInfo.Height} at ({mInfo.Left}, {mInfo.Top})",
                    new GUIStyle(GUI.skin.label) { fontSize = 9 });
            }
        }

        GUILayout.Label($"Average Color: RGB({(int)(averageColor.r * 255)}, {(int)(averageColor.g * 255)}, {(int)(averageColor.b * 255)})");
        GUILayout.Label($"Brightness: {averageBrightness:F2} | Saturation: {averageSaturation:F2}");
        GUILayout.EndArea();

        // Draw game content area boundary
        if (monitorDetector != null)
        {
            RectTransform rectToUse = gameContentRect != null ? gameContentRect : characterRect;
            if (rectToUse != null)
            {
                // Get corners of the RectTransform
                Vector3[] corners = new Vector3[4];
                rectToUse.GetWorldCorners(corners);

                // Convert world corners to screen space
                Vector2[] screenCorners = new Vector2[4];
                if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        screenCorners[i] = corners[i];
                        // GUI coordinates have y growing downward, the opposite of Unity screen
                        // space.
                        screenCorners[i].y = Screen.height - screenCorners[i].y; // Flip Y
                    }
                }
                else
                {
                    Camera cam = canvas.renderMode == RenderMode.ScreenSpaceCamera
                        ? canvas.worldCamera
                        : Camera.main;

                    if (cam != null)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            Vector2 screenPt = RectTransformUtility.WorldToScreenPoint(cam, corners[i]);
                            screenCorners[i] = new Vector2(screenPt.x, Screen.height - screenPt.y);
                        }
                    }
                }

                // Draw boundary box (magenta/pink color for visibility)
                float borderThickness = 2f;
                GUI.color = Color.magenta;

                // Top edge
                GUI.DrawTexture(new Rect(screenCorners[0].x, screenCorners[0].y, screenCorners[3].x - screenCorners[0].x, borderThickness), colorBoxTexture);
                // Right edge
                GUI.DrawTexture(new Rect(screenCorners[3].x - borderThickness, screenCorners[3].y, borderThickness, screenCorners[2].y - screenCorners[3].y), colorBoxTexture);
                // Bottom edge
                GUI.DrawTexture(new Rect(screenCorners[1].x, screenCorners[2].y - borderThickness, screenCorners[2].x - screenCorners[1].x, borderThickness), colorBoxTexture);
                // Left edge
                GUI.DrawTexture(new Rect(screenCorners[0].x, screenCorners[0].y, borderThickness, screenCorners[1].y - screenCorners[0].y), colorBoxTexture);

                // GUI.color stays set for all later GUI drawing, so it is put back to white after
                // each coloured pass.
                GUI.color = Color.white;

                // Add label
                GUI.Label(new Rect(screenCorners[0].x, screenCorners[1].y - 18f, 150f, 15f), "Game Content Area", new GUIStyle(GUI.skin.label)
                {
                    fontSize = 9,
                    normal = { textColor = Color.magenta }
                });
            }
        }

        if (sampleScreenPositions != null && monitorDetector != null)
        {
            // Positions are stored in desktop pixels. Subtracting the window position turns them
            // into GUI coordinates, since both have y growing downward.
            Vector2Int windowPos = monitorDetector.GetUnityWindowPosition();
            float markerSize = 8f;
            float borderThickness = 1f;

            for (int i = 0; i < sampleScreenPositions.Length; i++)
            {
                // Skip unsampled positions (marked as -1, -1)
                if (sampleScreenPositions[i].x == -1 && sampleScreenPositions[i].y == -1)
                {
                    continue;
                }

                // Convert to Unity screen coords by subtracting window position
                int screenX = sampleScreenPositions[i].x - windowPos.x;
                int screenY = sampleScreenPositions[i].y - windowPos.y;

                // Centres the 8 px marker on the sample point.
                float boxX = screenX - markerSize / 2f;
                float boxY = screenY - markerSize / 2f;

                // Set color for drawing
                GUI.color = Color.red;

                // Draw hollow rectangle outline
                // Top line
                GUI.DrawTexture(new Rect(boxX, boxY, markerSize, borderThickness), colorBoxTexture);
                // Bottom line
                GUI.DrawTexture(new Rect(boxX, boxY + markerSize - borderThickness, markerSize, borderThickness), colorBoxTexture);
                // Left line
                GUI.DrawTexture(new Rect(boxX, boxY, borderThickness, markerSize), colorBoxTexture);
                // Right line
                GUI.DrawTexture(new Rect(boxX + markerSize - borderThickness, boxY, borderThickness, markerSize), colorBoxTexture);

                // Reset GUI color
                GUI.color = Color.white;
            }
        }
    }
}
