/*
 * A random, time-driven trigger. After ScheduleNextGame, each Tick adds the frame time. No game
 * starts before MinimumSecondsBetweenGames, a start is forced at MaximumSecondsBetweenGames, and
 * between the two each frame rolls a chance. Starting clears the schedule and raises OnStartGame,
 * so the owner must call ScheduleNextGame again to get another game.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class SponsorGameScheduler
{
    private float timeSinceGame;
    private bool isGameScheduled;
    public UnityAction OnStartGame;

    private GameConfigSponsorGame ConfigSponsorGame =>
        GameManager.GameConfigSponsorGame;

    private GameConfigMinigameEquipmentBonuses ConfigMinigameEquipmentBonuses =>
        GameManager.GameConfigMinigameEquipmentBonuses;

    private PlayerData PlayerData => GameManager.PlayerData;

    public void ScheduleNextGame()
    {
        isGameScheduled = true;
        timeSinceGame = 0f;
    }

    public void Tick()
    {
        if (!isGameScheduled)
        {
            return;
        }
        // Tick relies on Time.deltaTime, so it must be called once per frame.
        timeSinceGame += Time.deltaTime;
        // Too early to play a game
        if (timeSinceGame < ConfigSponsorGame.MinimumSecondsBetweenGames)
        {
            return;
        }
        // Too late, force a game to start
        if (timeSinceGame >= ConfigSponsorGame.MaximumSecondsBetweenGames)
        {
            StartSponsorGame();
            return;
        }
        // Calculate camera bonus
        float cameraBonusPerLevel =
            ConfigMinigameEquipmentBonuses.CameraBonusGameChancePerLevel;
        float playerCameraLevel = PlayerData.CameraLevel;
        // Camera level 1 adds nothing, and the clamp keeps the bonus at zero or above. Example:
        // 0.01 per level at level 4 gives 0.03.
        float cameraBonus = Mathf.Max(
            0f,
            cameraBonusPerLevel * (playerCameraLevel - 1f)
        );
        // Start chance
        float startChanceThisFrame =
            (ConfigSponsorGame.GameChance + cameraBonus) * Time.deltaTime;
        // Determine whether to start
        bool doStartGame = UnityEngine.Random.value < startChanceThisFrame;
        // Start if so
        if (doStartGame)
        {
            StartSponsorGame();
        }
    }

    public void StartSponsorGame()
    {
        // The flag is cleared before invoking, so later Ticks do nothing until the game is
        // rescheduled.
        isGameScheduled = false;
        OnStartGame?.Invoke();
    }
}
