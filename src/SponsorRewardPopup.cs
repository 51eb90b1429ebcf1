/*
 * Fills in the reward popup's icon, level and "+"-prefixed formatted totals, skipping any
 * unassigned field. It then asks the shared SponsorGameAnimation to play the popup clip.
 * Initialise must supply that animation first; without it, only the texts update.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class SponsorRewardPopup
{
    [SerializeField]
    private Image sponsorIconImage;

    [SerializeField]
    private TextMeshProUGUI levelText;

    [SerializeField]
    private TextMeshProUGUI bitsRewardText;

    [SerializeField]
    private TextMeshProUGUI clicksRewardText;

    private SponsorGameAnimation gameAnimation;

    public void Initialise(SponsorGameAnimation animation)
    {
        gameAnimation = animation;
    }

    public void ShowReward(
        Sprite sponsorIcon,
        int level,
        long bitsReward,
        int clicksReward
    )
    {
        if (sponsorIconImage != null)
        {
            sponsorIconImage.sprite = sponsorIcon;
        }

        if (levelText != null)
        {
            // The level shown is the one passed by the caller.
            levelText.text = $"Level {level}";
        }

        if (bitsRewardText != null)
        {
            // The bits total goes through NumberFormatter.FormatBigNumber as a long.
            bitsRewardText.text =
                "+" + NumberFormatter.FormatBigNumber(bitsReward);
        }

        if (clicksRewardText != null)
        {
            clicksRewardText.text =
                "+" + NumberFormatter.FormatBigNumber(clicksReward);
        }

        // Cascade animation trigger back out
        if (gameAnimation != null)
        {
            // The animation call receives the same icon and totals, with bits narrowed to int.
            gameAnimation.PlayRewardPopupAnimation(
                sponsorIcon,
                (int)bitsReward,
                clicksReward
            );
        }
    }
}
