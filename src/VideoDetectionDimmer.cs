/*
 * Every detectionInterval seconds, it lists the visible top-level windows through the Windows
 * user32 API and keeps those whose title contains a keyword. It then checks whether any of them is
 * on the same monitor as the centre of gameContentRect. ActivityDetection.SetVideoActivity is
 * called when that result changes, starting from false in Start. The game's monitor is found by
 * converting the rect's centre to screen pixels, flipping y, and adding the window position from
 * MonitorDetector. Missing references disable the component in Start.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;

public class VideoDetectionDimmer : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private MonitorDetector monitorDetector;
    [SerializeField] private ActivityDetection activityDetection;
    [SerializeField] private RectTransform gameContentRect;
    
    [Header("Detection Settings")]
    [SerializeField] private float detectionInterval = 1f;
    [SerializeField] private bool showDebugInfo = true;
    
    /// <summary>
    /// Keywords are matched as lower-cased substrings of titles, so a keyword also matches when it
    /// appears inside a longer word.
    /// </summary>
    [Header("Video Keywords")]
    [SerializeField] private string[] videoKeywords = new string[] 
    { 
        "netflix", 
        "youtube", 
        "disney", 
        "crunchyroll", 
        "stan", 
        "prime video",
        "hulu",
        "hbo",
        "twitch",
        "vimeo",
        "anime",
        "video player",
        "vlc",
        "media player"
    };
    
    /// <summary>
    /// Last reported state; SetVideoActivity is called only when a scan's result differs from it,
    /// except on the no-monitor path.
    /// </summary>
    private bool videoDetected = false;
    private float nextDetectionTime = 0f;
    private string detectedVideoWindow = "";
    /// <summary>
    /// Refilled on each scan by EnumWindowCallback, which cannot return a list to its caller.
    /// </summary>
    private List<VideoWindow> detectedWindows = new List<VideoWindow>();
    
    // Windows API constants
    private const uint MONITOR_DEFAULTTONEAREST = 2;
    
    // Windows API delegates
    private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);
    
    // Windows API imports
    [DllImport("user32.dll")]
    private static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);
    
    [DllImport("user32.dll")]
    private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);
    
    [DllImport("user32.dll")]
    private static extern int GetWindowTextLength(IntPtr hWnd);
    
    [DllImport("user32.dll")]
    private static extern bool IsWindowVisible(IntPtr hWnd);
    
    [DllImport("user32.dll")]
    private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);
    
    [DllImport("user32.dll")]
    private static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags);
    
    [DllImport("user32.dll")]
    private static extern IntPtr MonitorFromPoint(POINT pt, uint dwFlags);
    
    /// <summary>
    /// Sequential layout matches the native RECT of four ints that GetWindowRect fills.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
    
    [StructLayout(LayoutKind.Sequential)]
    private struct POINT
    {
        public int X;
        public int Y;
    }
    
    private struct VideoWindow
    {
        public string title;
        public IntPtr monitorHandle;
        public RECT windowRect;
    }
    
    void Start()
    {
        if (monitorDetector == null)
        {
            Debug.LogError("[VideoDetectionDimmer] MonitorDetector reference not assigned!");
            // A disabled behaviour gets no Update or OnGUI calls, so the scan never runs without
            // these references.
            enabled = false;
            return;
        }
        
        if (activityDetection == null)
        {
            Debug.LogError("[VideoDetectionDimmer] ActivityDetection reference not assigned!");
            enabled = false;
            return;
        }
        
        if (gameContentRect == null)
        {
            Debug.LogError("[VideoDetectionDimmer] gameContentRect reference not assigned!");
            enabled = false;
            return;
        }
        
        // Ensure video activity starts as false
        activityDetection.SetVideoActivity(false);
    }
    
    void Update()
    {
        // The first scan runs on the first frame because nextDetectionTime starts at 0; later
        // scans follow Time.time.
        if (Time.time >= nextDetectionTime)
        {
            DetectVideoPlayback();
            nextDetectionTime = Time.time + detectionInterval;
        }
    }
    
    private void DetectVideoPlayback()
    {
        // Cleared first so the list holds only this scan's windows; the debug GUI shows its count.
        detectedWindows.Clear();
        
        // Get the game's monitor handle
        IntPtr gameMonitor = GetGameMonitorHandle();
        // Zero comes only from GetGameMonitorHandle's early returns. This path calls
        // SetVideoActivity(false) on every such scan, without the change check.
        if (gameMonitor == IntPtr.Zero)
        {
            // Game not on any monitor, no dimming needed
            activityDetection.SetVideoActivity(false);
            videoDetected = false;
            return;
        }
        
        // Enumerate all windows
        EnumWindows(EnumWindowCallback, IntPtr.Zero);
        
        bool videoOnSameMonitor = false;
        string videoWindowName = "";
        
        // The first match wins, so with several matching windows on the game's monitor only the
        // first one enumerated is reported.
        foreach (VideoWindow window in detectedWindows)
        {
            if (window.monitorHandle == gameMonitor)
            {
                videoOnSameMonitor = true;
                videoWindowName = window.title;
                break;
            }
        }
        
        if (videoOnSameMonitor)
        {
            // Only the change from false to true logs and calls SetVideoActivity; while video
            // stays, only the title is refreshed.
            if (!videoDetected)
            {
                Debug.Log($"[VideoDetectionDimmer] Video detected on same monitor: {videoWindowName}");
                activityDetection.SetVideoActivity(true);
            }
            detectedVideoWindow = videoWindowName;
            videoDetected = true;
        }
        else
        {
            if (videoDetected)
            {
                Debug.Log("[VideoDetectionDimmer] No video detected on same monitor");
                activityDetection.SetVideoActivity(false);
            }
            detectedVideoWindow = "";
            videoDetected = false;
        }
    }
    
    /// <summary>
    /// Returns true in every case so that enumeration goes on through all windows.
    /// </summary>
    private bool EnumWindowCallback(IntPtr hWnd, IntPtr lParam)
    {
        if (!IsWindowVisible(hWnd))
        {
            return true;
        }
        
        int length = GetWindowTextLength(hWnd);
        if (length == 0)
        {
            return true;
        }
        
        // One extra character of capacity leaves room for the terminating null that GetWindowText
        // writes.
        StringBuilder sb = new StringBuilder(length + 1);
        GetWindowText(hWnd, sb, sb.Capacity);
        // Lower-cased only for matching; the stored title keeps its original case.
        string windowTitle = sb.ToString().ToLower();
        
        // Check if window title contains any video keywords
        bool isVideo = false;
        foreach (string keyword in videoKeywords)
        {
            if (windowTitle.Contains(keyword.ToLower()))
            {
                isVideo = true;
                break;
            }
        }
        
        // Non-matching windows are skipped before any monitor or rect call.
        if (!isVideo)
        {
            return true;
        }
        
        // Get the monitor this window is on
        IntPtr monitor = MonitorFromWindow(hWnd, MONITOR_DEFAULTTONEAREST);
        
        // The monitor taken above is the nearest one to the window, and it is what
        // DetectVideoPlayback compares with the game's monitor.
        GetWindowRect(hWnd, out RECT rect);
        
        detectedWindows.Add(new VideoWindow
        {
            title = sb.ToString(),
            monitorHandle = monitor,
            windowRect = rect
        });
        
        return true;
    }
    
    /// <summary>
    /// Example: an overlay canvas with the rect at (400, 300), in a window 1080 pixels high whose
    /// MonitorDetector position is (1920, 0), gives y = 1080 - 300 = 780 and the point (2320, 780).
    /// </summary>
    private IntPtr GetGameMonitorHandle()
    {
        if (monitorDetector == null || gameContentRect == null)
        {
            Debug.LogWarning("[VideoDetectionDimmer] Missing required references");
            return IntPtr.Zero;
        }
        
        Canvas canvas = gameContentRect.GetComponentInParent<Canvas>();
        if (canvas == null)
        {
            Debug.LogWarning("[VideoDetectionDimmer] Canvas not found in parent hierarchy");
            return IntPtr.Zero;
        }
        
        Vector2 gameCenterPos;
        
        // Handle different canvas modes
        if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
        {
            // In overlay mode the rect's world position is already in screen pixels; this is its
            // pivot, which is the centre only for a centred pivot.
            gameCenterPos = gameContentRect.position;
        }
        else
        {
            // Camera-space canvases use their own camera; world-space canvases fall back to
            // Camera.main.
            Camera cam = canvas.renderMode == RenderMode.ScreenSpaceCamera 
                ? canvas.worldCamera 
                : Camera.main;
            
            if (cam == null) return IntPtr.Zero;
            
            Vector3[] corners = new Vector3[4];
            gameContentRect.GetWorldCorners(corners);
            // Corners 0 and 2 are bottom-left and top-right, so their midpoint is the rect's
            // centre.
            Vector3 worldCenter = (corners[0] + corners[2]) / 2f;
            gameCenterPos = RectTransformUtility.WorldToScreenPoint(cam, worldCenter);
        }
        
        Vector2Int unityWindowPos = monitorDetector.GetUnityWindowPosition();
        
        int unityScreenX = (int)gameCenterPos.x;
        // Unity screen y grows up from the bottom while Windows y grows down, hence the flip
        // against Screen.height.
        int unityScreenY = Screen.height - (int)gameCenterPos.y;
        
        int absoluteX = unityWindowPos.x + unityScreenX;
        int absoluteY = unityWindowPos.y + unityScreenY;
        
        POINT gamePoint = new POINT { X = absoluteX, Y = absoluteY };
        return MonitorFromPoint(gamePoint, MONITOR_DEFAULTTONEAREST);
    }
    
    // Debug GUI
    private void OnGUI()
    {
        if (!showDebugInfo) return;
        
        float guiX = 580;
        float guiY = 10;
        
        GUILayout.BeginArea(new Rect(guiX, guiY, 300, 200));
        
        GUILayout.Label("=== VIDEO DETECTION ===", new GUIStyle(GUI.skin.label)
        {
            fontSize = 14,
            fontStyle = FontStyle.Bold
        });
        
        GUILayout.Space(5);
        
        // Shows the last scan's result, which changes at most once per interval rather than every
        // frame.
        Color stateColor = videoDetected ? Color.green : Color.red;
        string stateText = videoDetected ? "ACTIVE" : "INACTIVE";
        
        GUILayout.Label($"Dimming: {stateText}", new GUIStyle(GUI.skin.label)
        {
            normal = { textColor = stateColor }
        });
        
        if (videoDetected)
        {
            GUILayout.Label($"Video Window: {detectedVideoWindow}", new GUIStyle(GUI.skin.label) 
            { 
                fontSize = 10 
            });
        }
        else
        {
            GUILayout.Label("No video detected on this monitor", new GUIStyle(GUI.skin.label) 
            { 
                fontSize = 10 
            });
        }
        
        GUILayout.Space(10);
        GUILayout.Label($"Windows Found: {detectedWindows.Count}", new GUIStyle(GUI.skin.label) 
        { 
            fontSize = 9 
        });
        
        GUILayout.EndArea();
    }
}
