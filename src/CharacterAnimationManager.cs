using System;
using UnityEngine;

/// <summary>
/// Holds the character's mood and passes it on to the character's look. Happy and Angry wear off
/// back to Normal after moodDuration seconds; Sleepy and Normal stay until another mood is set.
/// </summary>
public class CharacterAnimationManager : MonoBehaviour
{
    [Header("Mood Settings")]
    [SerializeField] private float moodDuration = 8f;

    [Header("Appearance")]
    [SerializeField] private CustomiseAppearance customiseAppearance;

    public Mood CurrentMood { get; private set; } = Mood.Normal;

    public event Action OnAngry;

    public void SetMood(Mood mood)
    {
        // A new mood replaces any pending return to Normal.
        CancelInvoke(nameof(ReturnToNormal));

        bool becameAngry = mood == Mood.Angry && CurrentMood != Mood.Angry;
        CurrentMood = mood;
        customiseAppearance.SetMood(mood);

        if (becameAngry)
        {
            OnAngry?.Invoke();
        }

        if (mood == Mood.Happy || mood == Mood.Angry)
        {
            Invoke(nameof(ReturnToNormal), moodDuration);
        }
    }

    private void ReturnToNormal()
    {
        SetMood(Mood.Normal);
    }
}
