/*
 * Wraps an Animator that stays disabled until the letter animation first plays. Each play call
 * restarts the named clip from its first frame on layer 0. A missing animator or clip turns any
 * call into a no-op.
 */
using System;
using UnityEngine;

[Serializable]
public class SponsorGameAnimation
{
    [SerializeField]
    private Animator animator;

    [SerializeField]
    private AnimationClip letterOpenAnim;

    [SerializeField]
    private AnimationClip rewardPopupAnim;

    public void Initialize()
    {
        // Disable the animator until the letter animation is played
        if (animator != null)
        {
            animator.enabled = false;
        }
    }

    public void PlayLetterOpenAnimation()
    {
        if (animator == null || letterOpenAnim == null)
        {
            return;
        }

        animator.enabled = true;

        // Normalized time 0 restarts the clip even if it is already playing.
        animator.Play(letterOpenAnim.name, 0, 0f);
    }

    public void PlayRewardPopupAnimation(
        Sprite sponsorIcon,
        int totalBits,
        int totalClicks
    )
    {
        if (animator == null || rewardPopupAnim == null)
        {
            return;
        }

        animator.Play(rewardPopupAnim.name, 0, 0f);
    }
}
