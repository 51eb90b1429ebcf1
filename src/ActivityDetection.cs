/*
 * Turns per-frame keyboard and mouse polling, plus a video flag reported from outside, into an
 * idle timer that puts the character to sleep and wakes it again. Each Update first refreshes the
 * user-input flag. UpdateInactivitySleep then combines that flag with the video flag. Any activity
 * zeroes the timer and may restore the Normal mood, while no activity adds the frame's delta time
 * and calls TriggerSleep once the configured duration is reached. Sleeping and waking both go
 * through the assigned CharacterAnimationManager, and isSleepy records whether this component put
 * the character to sleep.
 */
using UnityEngine;

/// <summary>
/// Detects system activity to trigger appropriate character behaviors
/// Monitors video playback, user input, and inactivity sleep
/// </summary>
public class ActivityDetection : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private CharacterAnimationManager characterAnimationManager;

    [Header("Activity Sources")]
    [SerializeField] private bool videoActivityEnabled = true;
    [SerializeField] private bool trackUserInputActivity = true; // Track mouse/keyboard activity

    [Header("Inactivity Sleep")]
    [SerializeField] private bool inactivitySleepEnabled = true; // Go to sleep after inactivity period
    /// <summary>
    /// Compared against timeSinceLastActivity, which accumulates Time.deltaTime; OnValidate keeps
    /// it at 1 second or more.
    /// </summary>
    [SerializeField] private float inactivityDuration = 60f; // Seconds of no user activity before sleeping
    /// <summary>
    /// When false, activity still resets the timer but isSleepy stays true. Sleep is only triggered
    /// while isSleepy is false, so no further sleep happens.
    /// </summary>
    [SerializeField] private bool wakeOnActivity = true; // Wake up when user activity is detected

    [Header("Debug")]
    [SerializeField] private bool showDebugInfo = true;

    // Activity state
    private bool isVideoActive = false;
    private bool hasUserInputActivity = false;

    // Inactivity tracking
    private float timeSinceLastActivity = 0f;
    /// <summary>
    /// Mouse movement is detected by comparing against this position, which is only updated when a
    /// change is seen.
    /// </summary>
    private Vector3 lastMousePosition;

    // Sleep state
    private bool isSleepy = false; // True when sleeping from prolonged inactivity

    // Public properties
    public bool IsVideoActive => isVideoActive;
    public bool HasUserInputActivity => hasUserInputActivity;
    public bool IsAnyActivityDetected => isVideoActive || hasUserInputActivity;

    private void Start()
    {
        lastMousePosition = Input.mousePosition;
        timeSinceLastActivity = 0f;

        if (showDebugInfo)
        {
            Debug.Log($"[ActivityDetection] Started - inactivitySleepEnabled: {inactivitySleepEnabled}, duration: {inactivityDuration}s, trackUserInput: {trackUserInputActivity}, characterAnimationManager: {(characterAnimationManager != null ? "ASSIGNED" : "NULL")}");
        }
    }

    private void Update()
    {
        // Check for user input activity (only if tracking user input)
        // This must happen first so that sleep logic sees the current frame's activity
        if (trackUserInputActivity)
        {
            // When tracking is off this assignment is skipped, so the flag keeps its last value
            // rather than falling back to false.
            hasUserInputActivity = DetectUserInput();
        }

        // Update inactivity tracking and sleep behavior
        if (inactivitySleepEnabled)
        {
            UpdateInactivitySleep();
        }
        else if (showDebugInfo && Time.frameCount % 600 == 0)
        {
            // The frame-count modulo limits this message to one frame in 600.
            Debug.Log("[ActivityDetection] Inactivity sleep is DISABLED");
        }
    }

    /// <summary>
    /// Polls keys, mouse position and the three mouse buttons in that order and returns on the
    /// first hit. Each log fires only on a change from no activity to activity, and the mouse-move
    /// log additionally only on frames divisible by 60.
    /// </summary>
    private bool DetectUserInput()
    {
        bool hadPreviousActivity = hasUserInputActivity;

        // Check keyboard input
        if (Input.anyKey)
        {
            if (!hadPreviousActivity && showDebugInfo)
                Debug.Log("[ActivityDetection] User input detected: Keyboard");
            return true;
        }

        // Check mouse movement
        if (Input.mousePosition != lastMousePosition)
        {
            if (!hadPreviousActivity && showDebugInfo && Time.frameCount % 60 == 0)
                Debug.Log("[ActivityDetection] User input detected: Mouse movement");
            // Storing the new position means a cursor that stops moving reports no activity on the
            // next frame.
            lastMousePosition = Input.mousePosition;
            return true;
        }

        // Check mouse clicks
        if (Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2))
        {
            if (!hadPreviousActivity && showDebugInfo)
                Debug.Log("[ActivityDetection] User input detected: Mouse button");
            return true;
        }

        return false;
    }

    private void UpdateInactivitySleep()
    {
        // Video playback counts as activity without any input, so the timer stays at zero during
        // playback.
        bool hasActivity = hasUserInputActivity || isVideoActive;

        // Periodic status log
        if (showDebugInfo && Time.frameCount % 300 == 0)
        {
            Debug.Log($"[ActivityDetection] Inactivity check - hasActivity: {hasActivity}, timer: {timeSinceLastActivity:F1}s/{inactivityDuration}s, isSleepy: {isSleepy}, userInput: {hasUserInputActivity}, video: {isVideoActive}");
        }

        if (hasActivity)
        {
            // Reset inactivity timer
            bool timerWasRunning = timeSinceLastActivity > 0.1f;
            // The timer is zero on every frame of continuous activity, so the 0.1 second threshold
            // above limits the reset log to the first active frame after an idle gap.
            timeSinceLastActivity = 0f;

            // Wake up if sleeping
            if (isSleepy && wakeOnActivity && characterAnimationManager != null)
            {
                characterAnimationManager.SetMood(Mood.Normal);
                isSleepy = false;
                Debug.Log("[ActivityDetection] Activity detected, waking up from sleep");
            }
            else if (timerWasRunning && showDebugInfo)
            {
                Debug.Log("[ActivityDetection] Activity detected, resetting inactivity timer");
            }
        }
        else
        {
            // Increment inactivity timer
            float previousTime = timeSinceLastActivity;
            timeSinceLastActivity += Time.deltaTime;

            // Debug: Log every 10 seconds (directly tied to time, not frames)
            if (showDebugInfo)
            {
                // Example: a previous time of 9.98 plus a delta of 0.03 gives 10.01, so the
                // milestone goes from 0 to 1 and "10s" is logged once.
                int previousMilestone = Mathf.FloorToInt(previousTime / 10f);
                int currentMilestone = Mathf.FloorToInt(timeSinceLastActivity / 10f);

                // Log when we cross a 10-second boundary
                if (currentMilestone > previousMilestone)
                {
                    Debug.Log($"[ActivityDetection] Inactivity milestone: {currentMilestone * 10}s (target: {inactivityDuration}s)");
                }
            }

            // Check if inactivity duration reached
            if (!isSleepy && timeSinceLastActivity >= inactivityDuration)
            {
                // If sleep is refused because the mood is not Normal, isSleepy stays false, and
                // this branch calls TriggerSleep again on each later idle frame.
                Debug.Log($"[ActivityDetection] Inactivity duration reached ({timeSinceLastActivity:F1}s >= {inactivityDuration}s), attempting to trigger sleep...");
                TriggerSleep();
            }
        }
    }

    /// <summary>
    /// Switches to Sleepy only from the Normal mood, so any other current mood is left in place.
    /// </summary>
    private void TriggerSleep()
    {
        Debug.Log($"[ActivityDetection] TriggerSleep called - characterAnimationManager: {(characterAnimationManager != null ? "ASSIGNED" : "NULL")}");
        
        if (characterAnimationManager != null)
        {
            var currentMood = characterAnimationManager.CurrentMood;
            Debug.Log($"[ActivityDetection] Current mood: {currentMood}");
            
            if (currentMood == Mood.Normal)
            {
                Debug.Log("[ActivityDetection] ✓ Mood is Normal, calling SetMood(Sleepy)...");
                characterAnimationManager.SetMood(Mood.Sleepy);
                // Set only here and cleared only on a wake, which stops UpdateInactivitySleep from
                // re-triggering sleep while the character is already asleep.
                isSleepy = true;
                Debug.Log($"[ActivityDetection] ✓ Sleep triggered successfully! No activity for {inactivityDuration}s");
            }
            else
            {
                Debug.LogWarning($"[ActivityDetection] ✗ Cannot sleep - currently in {currentMood} mood (only sleep from Normal)");
            }
        }
        else
        {
            Debug.LogError("[ActivityDetection] ✗ Cannot trigger sleep - CharacterAnimationManager reference is not assigned!");
        }
    }

    /// <summary>
    /// Manually reset the inactivity timer (useful for external triggers)
    /// </summary>
    public void ResetInactivityTimer()
    {
        // Only the timer is cleared; isSleepy and the current mood are left unchanged, so this
        // call does not wake a sleeping character.
        float previousTime = timeSinceLastActivity;
        timeSinceLastActivity = 0f;
        Debug.Log($"[ActivityDetection] Inactivity timer manually reset (was at {previousTime:F1}s)");
    }

    /// <summary>
    /// Get the time since last activity
    /// </summary>
    public float GetTimeSinceLastActivity()
    {
        return timeSinceLastActivity;
    }

    /// <summary>
    /// Called when video playback starts/stops
    /// </summary>
    public void SetVideoActivity(bool active)
    {
        // While video tracking is disabled the call is ignored and isVideoActive keeps its current
        // value.
        if (!videoActivityEnabled)
            return;

        // The change check limits logging to real transitions.
        if (isVideoActive != active)
        {
            isVideoActive = active;
            if (showDebugInfo)
                Debug.Log($"[ActivityDetection] Video activity: {(active ? "ACTIVE" : "INACTIVE")}");
        }
    }

    private void OnGUI()
    {
        if (!showDebugInfo)
            return;

        float panelX = 580;
        float panelY = 10;

        GUILayout.BeginArea(new Rect(panelX, panelY, 300, 200));

        GUILayout.Label("=== ACTIVITY DETECTION ===", new GUIStyle(GUI.skin.label) { fontSize = 14, fontStyle = FontStyle.Bold });
        GUILayout.Space(5);

        // Activity states
        Color videoColor = isVideoActive ? Color.green : Color.gray;
        GUILayout.Label($"Video: {(isVideoActive ? "ACTIVE" : "INACTIVE")}", new GUIStyle(GUI.skin.label) { normal = { textColor = videoColor } });

        Color userInputColor = hasUserInputActivity ? Color.green : Color.gray;
        GUILayout.Label($"User Input: {(hasUserInputActivity ? "ACTIVE" : "INACTIVE")}", new GUIStyle(GUI.skin.label) { normal = { textColor = userInputColor } });

        GUILayout.Space(5);
        Color overallColor = IsAnyActivityDetected ? Color.green : Color.red;
        string overallStatus = IsAnyActivityDetected ? "ACTIVE" : "IDLE";
        GUILayout.Label($"Status: {overallStatus}", new GUIStyle(GUI.skin.label) { fontSize = 12, normal = { textColor = overallColor } });

        GUILayout.Space(5);
        if (inactivitySleepEnabled)
        {
            // Yellow while asleep, orange once the timer passes three quarters of the duration (45
            // s of a 60 s duration), otherwise white.
            Color sleepColor = isSleepy ? Color.yellow : timeSinceLastActivity > inactivityDuration * 0.75f ? Color.orange : Color.white;
            GUILayout.Label($"Inactivity: {timeSinceLastActivity:F1}s / {inactivityDuration:F0}s", new GUIStyle(GUI.skin.label) { normal = { textColor = sleepColor } });

            if (isSleepy)
            {
                GUILayout.Label($"Status: SLEEPY", new GUIStyle(GUI.skin.label) { normal = { textColor = Color.yellow } });
            }
        }

        GUILayout.EndArea();
    }

    /// <summary>
    /// Runs in the editor when inspector values change; durations below 1 second are raised to 1.
    /// </summary>
    private void OnValidate()
    {
        // Ensure minimum values
        if (inactivityDuration < 1f)
            inactivityDuration = 1f;
    }
}
