/*
 * Runs the sponsor minigame loop. A scheduler ticked from Update raises OnStartGame, which starts
 * a sequence: pick a random sponsor, configure difficulty and equipment bonuses, play the letter
 * animation and sound, wait 0.7 s, then start the ClickTargetGame. When the game ends, isPlaying
 * clears and the scheduler is rearmed. A win grants rewards 1 s later and sets a happy mood 2.5 s
 * after that. isPlaying prevents overlapping games, whether they come from the scheduler or the
 * Space-key override.
 */
using System.Collections;
using UnityEngine;

public class SponsorGame : MonoBehaviour
{
    [Header("Animation")]
    [SerializeField]
    private SponsorGameAnimation gameAnimation;

    [Header("Minigame References")]
    [SerializeField]
    private ClickTargetGame clickTargetGame;

    [Header("Reward Calculator")]
    [SerializeField]
    private SponsorRewardCalculator rewardCalculator;

    [Header("Sponsor Manager")]
    [SerializeField]
    private SponsorManager sponsorManager;

    [Header("Reward Popup")]
    [SerializeField]
    private SponsorRewardPopup rewardPopup;

    [Header("Character References")]
    [SerializeField]
    private CharacterAnimationManager characterAnimationManager;

    [Header("Sound Effects")]
    [SerializeField]
    private PlaySoundEffect notificationSFX;

    [Header("Variables")]
    [SerializeField]
    private bool isMinigameEnabled = true;

    [SerializeField]
    private bool doNotification = true;

    [Header("Random Start Settings")]
    [SerializeField]
    private bool overrideStartWithSpace = false;

    private bool isPlaying;
    private SponsorGameScheduler scheduler;
    private SponsorSelector sponsorSelector;
    private SponsorDifficultyConfigurator difficultyConfigurator;

    private void Awake()
    {
        gameAnimation.Initialize();
        clickTargetGame.onGameEnd += OnGameEnd;
        scheduler = new SponsorGameScheduler();
        sponsorSelector = new SponsorSelector();
        difficultyConfigurator = new SponsorDifficultyConfigurator();
        // The scheduler only raises the event; routing it through PlaySponsorGame keeps the
        // isPlaying guard in force.
        scheduler.OnStartGame += PlaySponsorGame;
    }

    private void OnGameEnd(bool didWin)
    {
        isPlaying = false;
        // Rearming resets the scheduler timer, so the minimum and maximum intervals count from the
        // end of this game.
        scheduler.ScheduleNextGame();
        if (didWin)
        {
            Invoke(nameof(GiveRewards), 1f);
        }
    }

    private void Start()
    {
        // Initialise the reward popup
        if (rewardPopup != null)
        {
            rewardPopup.Initialise(gameAnimation);
        }

        // The first countdown is armed here, so it measures from scene start.
        scheduler.ScheduleNextGame();
    }

    private void Update()
    {
        if (isPlaying)
        {
            return;
        }

        // Check for space key to start sponsor game randomly
        if (overrideStartWithSpace && Input.GetKeyDown(KeyCode.Space))
        {
            // This override ignores isMinigameEnabled and the scheduler timing, but the early
            // return above still blocks it during a game.
            PlaySponsorGame();
        }

        if (isMinigameEnabled && !isPlaying)
        {
            // Elapsed time only accumulates while no game is running and the minigame is enabled.
            scheduler.Tick();
        }
    }

    public void PlaySponsorGame()
    {
        if (isPlaying)
        {
            return;
        }

        StartCoroutine(PlaySponsorGameSequence());
    }

    private IEnumerator PlaySponsorGameSequence()
    {
        // The flag is set before the 0.7 s wait, so repeated start requests during the letter
        // animation are ignored.
        isPlaying = true;
        // Select random sponsor from current category
        sponsorSelector.SelectRandomSponsor();
        // Configure minigame difficulty and equipment bonuses based on sponsor level
        difficultyConfigurator.ConfigureMinigameDifficulty(
            clickTargetGame,
            sponsorSelector.CurrentSponsorName
        );
        // Play letter opening animation
        gameAnimation.PlayLetterOpenAnimation();
        // Play notification sound effect
        if (doNotification)
        {
            notificationSFX.PlaySound();
        }
        // Wait for animation to complete
        yield return new WaitForSeconds(0.7f);
        // Start the minigame
        clickTargetGame.StartGame();
    }

    public void SetGameEnabled(bool enabled)
    {
        // This only stops scheduler ticking; the Space override can still start a game.
        isMinigameEnabled = enabled;
    }

    public void SetNotificationsEnabled(bool enabled)
    {
        doNotification = enabled;
    }

    private void GiveRewards()
    {
        // Trigger happy mood
        Invoke(nameof(TriggerHappyMood), 2.5f);

        // Award bits based on difficulty and equipment
        bool wasRelationshipStarting = rewardCalculator.GiveRewards(
            clickTargetGame,
            sponsorSelector.CurrentSponsorName,
            sponsorSelector.CurrentSponsorIcon,
            gameAnimation,
            rewardPopup
        );

        // Notify sponsors UI to update - red dot indicators for sponsors that can be upgraded
        if (sponsorManager != null && wasRelationshipStarting)
        {
            // The UI refresh runs only when this win created a new sponsor relationship.
            sponsorManager.NotifySponsorsUpdated();
        }
    }

    private void TriggerHappyMood()
    {
        if (characterAnimationManager != null)
        {
            characterAnimationManager.SetMood(Mood.Happy);
        }
    }
}
