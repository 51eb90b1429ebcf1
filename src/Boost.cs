/*
 * Times one boost: an external caller advances remainingDuration each frame, IsActive and
 * GetProgress read it, and OnBoostExpired signals when the countdown drops below zero.
 */
using System;
using UnityEngine;

/// <summary>
/// Represents a boost instance with a type and timing data.
/// </summary>
[Serializable]
public class Boost
{
    public BoostType type;
    public float remainingDuration;
    public float totalDuration;

    public event Action OnBoostExpired;

    public Boost(BoostType type, float duration)
    {
        this.type = type;
        this.totalDuration = duration;
        remainingDuration = duration;
    }

    public void UpdateDuration(float deltaTime)
    {
        remainingDuration -= deltaTime;
        // Clamped to zero on expiry. A value landing exactly on zero is already inactive but does
        // not fire the event until the next call.
        if (remainingDuration < 0f)
        {
            remainingDuration = 0f;
            OnBoostExpired?.Invoke();
        }
    }

    public bool IsActive()
    {
        return remainingDuration > 0f;
    }

    public float GetProgress()
    {
        if (totalDuration <= 0f) return 0f;
        return remainingDuration / totalDuration;
    }
}
