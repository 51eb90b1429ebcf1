using UnityEngine;

/// <summary>
/// Configuration for an activity state with priority and minimum duration
/// </summary>
[System.Serializable]
public class ActivityStateConfig
{
    /// <summary>
    /// If left unset, priority is 0 and minDuration is 5 s.
    /// </summary>
    public ActivityState state;
    public float priority; // Higher = more important
    public float minDuration = 5f; // Minimum time (in seconds) to keep this state
}
