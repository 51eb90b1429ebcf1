/*
 * Runs a timed click-the-target minigame inside a panel that slides up from below. SetDifficulty,
 * and optionally ApplyEquipmentBonuses, fill the tuning values before StartGame resets the round,
 * shows the panel and starts GameSequence. That coroutine waits for the slide. Then, each frame,
 * it adds passive points, updates the two fill bars, spawns targets on a fixed schedule, and ends
 * the round when the goal is reached or time runs out. Clicked targets add points through
 * OnTargetClick. EndGame sets the reward multiplier and clears targets, and FinishSequence plays
 * the result sound, lowers the panel and raises onGameEnd with the win flag.
 */
using System;
using PrimeTween;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

public class ClickTargetGame : MonoBehaviour
{
    [Header("UI References")]
    [SerializeField] private RectTransform gamePanel;
    [SerializeField] private RectTransform container;
    /// <summary>
    /// Inset applied on every side of the container when picking spawn points; the editor gizmo
    /// draws the same padded area.
    /// </summary>
    [SerializeField] private float containerPadding = 50f;
    [SerializeField] private float panelTweenDuration = 0.35f;
    /// <summary>
    /// The second wait in GameSequence is panelTweenDuration minus this, so the two waits together
    /// last exactly as long as the slide-up.
    /// </summary>
    [SerializeField] private float openSoundDelay = 0.2f;
    [SerializeField] private Image pointsProgressFillImage;
    [SerializeField] private Image timerProgressFillImage;

    public event UnityAction<bool> onGameEnd;

    public enum Difficulty
    {
        Easy,
        Medium,
        Hard,
        Extreme
    }
    
    [Header("Game Settings")]
    [SerializeField] private Difficulty currentDifficulty = Difficulty.Easy;

    [Header("Base Difficulty Settings")] 
    private float baseGameDuration, baseTargetSpawnInterval, basePointsPerTarget, basePointsPerSecond, basePointsGoal, baseTargetLifetime, baseTargetSize;

    [Header("Prefabs")]
    [SerializeField] private ClickTarget targetPrefab;

    [Header("Sound Effects")] 
    [SerializeField] private PlaySoundEffect panelRaiseSFX;
    [SerializeField] private PlaySoundEffect panelLowerSFX;
    [SerializeField] private PlaySoundEffect targetSpawnSFX;
    [SerializeField] private PlaySoundEffect targetClickSFX;
    [SerializeField] private PlaySoundEffect winSfx;
    [SerializeField] private PlaySoundEffect loseSfx;
    
    /// <summary>
    /// Targets still on screen; entries leave when clicked or expired, and EndGame destroys
    /// whatever remains.
    /// </summary>
    private List<ClickTarget> activeTargets = new List<ClickTarget>();
    
    /// <summary>
    /// Runtime values the round reads, filled from the base copies by ApplyBaseSettings and raised
    /// by ApplyEquipmentBonuses.
    /// </summary>
    private float gameDuration, targetSpawnInterval, pointsPerTarget, pointsPerSecond, pointsGoal, targetLifetime, targetSize, maxAdditionalTargets;
    private float elapsedTime = 0f;
    /// <summary>
    /// Game-clock time of the next spawn, advanced by a fixed interval rather than reset to
    /// elapsedTime, so a late frame does not shift later spawns.
    /// </summary>
    private float nextSpawnTime = 0f;
    private bool isGameActive = false;
    private float points = 0f;
    private bool didWin = false;
    private float additionalTargetChance;
    private Vector2 panelVisiblePosition;
    private Vector2 panelHiddenPosition;

    private float rewardMultiplier = 0f;
    
    /// <summary>
    /// Shared buffer for GetWorldCorners so gizmo drawing allocates nothing per call; the corner
    /// order is bottom-left, top-left, top-right, bottom-right.
    /// </summary>
    private static readonly Vector3[] gizmoCorners = new Vector3[4];
    
    private void Start()
    {
        // Positions are cached while the panel is still where it was placed in the scene, which is
        // taken as the visible spot, before it is moved down and hidden.
        CachePanelPositions();
        MovePanelInstantly(panelHiddenPosition);
        gamePanel.gameObject.SetActive(false);
    }

public void StartGame()
{
    // Ends a GameSequence or FinishSequence left from an earlier round so only one loop ticks.
    StopAllCoroutines();
    
    // Stops an earlier slide and its delayed deactivation, then snaps the panel down so the
    // slide-up always starts from the hidden spot, even if a hide was mid-way.
    Tween.StopAll(gamePanel);
    MovePanelInstantly(panelHiddenPosition);

    ShowGamePanel();
    
    // didWin and rewardMultiplier are not reset here; they keep the last round's values until
    // EndGame overwrites them.
    elapsedTime = 0f;
    nextSpawnTime = 0f;
    points = 0f;
    isGameActive = true;
    timerProgressFillImage.fillAmount = 1f;
    pointsProgressFillImage.fillAmount = 0f;
        
    StartCoroutine(GameSequence());
}
    
    IEnumerator GameSequence()
    {
        // With the defaults, the raise sound plays 0.2 s in and the loop starts at 0.35 s, so
        // spawning begins once the slide-up ends.
        yield return new WaitForSeconds(openSoundDelay);
        
        panelRaiseSFX.PlaySound();
        
        yield return new WaitForSeconds(panelTweenDuration - openSoundDelay);

        while (isGameActive)
        {
            elapsedTime += Time.deltaTime;
            // Points also trickle in over time, so the goal can be reached without clicks; at 2
            // per second, a 30 s round adds 60.
            points += pointsPerSecond * Time.deltaTime;
            
            // Update progress fill image
            pointsProgressFillImage.fillAmount = Mathf.Clamp01(points / pointsGoal);
            
            // Update timer progress
            timerProgressFillImage.fillAmount = 1f - (elapsedTime / gameDuration);

            // Check if it's time to spawn a new target
            if (elapsedTime >= nextSpawnTime)
            {
                // nextSpawnTime starts at 0, so the first target appears on the first tick, and at
                // most one scheduled batch spawns per frame.
                SpawnTarget();

                // Each extra target needs its own successful roll, and the first failed roll ends
                // the batch: with chance 0.5 and a cap of 3, at least one extra comes half the
                // time, two a quarter and three an eighth.
                for (int i = 0; i < maxAdditionalTargets && UnityEngine.Random.value <= additionalTargetChance; i++)
                {
                    SpawnTarget();
                }
                
                nextSpawnTime += targetSpawnInterval;
            }

            // Check win condition: points goal reached
            if (points >= pointsGoal)
            {
                // The goal is checked before the timer, so reaching it on the last frame still
                // counts as a win.
                didWin = true;
                EndGame();
            }
            else if (elapsedTime >= gameDuration)
            {
                didWin = false;
                EndGame();
            }

            yield return null;
        }
    }

    private void SpawnTarget()
    {
        // Get the corners of the container in container space
        Rect containerRect = container.rect;
        
        // Padding shrinks the rect from each side: a 400-wide rect centred on its pivot spans -200
        // to 200, so with 50 padding x is drawn from -150 to 150.
        float minX = containerRect.xMin + containerPadding;
        float maxX = containerRect.xMax - containerPadding;
        float minY = containerRect.yMin + containerPadding;
        float maxY = containerRect.yMax - containerPadding;

        if (minX >= maxX || minY >= maxY)
        {
            // When the padded area is empty this tick spawns nothing, though the caller still
            // advances the schedule.
            return;
        }

        // Generate random position within container bounds
        Vector2 randomPosition = new Vector2(
            UnityEngine.Random.Range(minX, maxX),
            UnityEngine.Random.Range(minY, maxY)
        );
        
        // A fresh instance is made for each spawn and destroyed when clicked, expired or at game
        // end.
        ClickTarget target = Instantiate(targetPrefab, container);
        target.gameObject.SetActive(true);

        target.Initialise(randomPosition, targetSize, targetLifetime);
        
        activeTargets.Add(target);

        targetSpawnSFX.PlaySound();
        
        // The lambdas capture this target, so each callback removes and destroys the very instance
        // that raised it.
        target.onClickTarget += () => OnTargetClick(target);
        target.onLifeExpired += () =>
        {
            activeTargets.Remove(target);
            Destroy(target.gameObject);
        };
    }

    
    private void EndGame()
    {
        // Guard makes repeated calls harmless.
        if (!isGameActive)
        {
            return;
        }
        
        // Clearing the flag ends the GameSequence loop after this frame. On a win the multiplier
        // is points over goal clamped to 1–2: 150 of 100 gives 1.5, and 250 of 100 gives 2.
        isGameActive = false;

        // Calculate reward multiplier if player won
if (didWin && pointsGoal > 0)
{
    // points/pointsGoal gives us a ratio
    float exceedRatio = points / pointsGoal;
    
    // Cap the multiplier between 1.0 (just reached goal) and 2.0 (doubled scoreboard)
    rewardMultiplier = Mathf.Clamp(exceedRatio, 1.0f, 2.0f);
}
        else
        {
            // No reward if they didn't win
            rewardMultiplier = 0f;
        }

        // Targets already destroyed by Unity compare equal to null, so the check skips them.
        foreach (ClickTarget target in activeTargets)
        {
            if (target != null)
            {
                Destroy(target.gameObject);
            }
        }
        activeTargets.Clear();
        
        StartCoroutine(FinishSequence());
    }

    private void OnDrawGizmos()
    {
        if (container == null)
        {
            return;
        }

        // Draws the padded spawn area in the editor. Corners go from world to screen to
        // canvas-local space, so the padding is subtracted in canvas units.
        Canvas parentCanvas = container.GetComponentInParent<Canvas>();
        RectTransform canvasRect = parentCanvas != null ? parentCanvas.transform as RectTransform : null;

        if (canvasRect == null)
        {
            return;
        }

        // Screen-space overlay canvases take a null camera in the RectTransformUtility calls.
        Camera canvasCamera = parentCanvas.renderMode == RenderMode.ScreenSpaceOverlay
            ? null
            : parentCanvas.worldCamera;

        container.GetWorldCorners(gizmoCorners);

        Vector2 bottomLeftScreen = RectTransformUtility.WorldToScreenPoint(canvasCamera, gizmoCorners[0]);
        Vector2 topRightScreen = RectTransformUtility.WorldToScreenPoint(canvasCamera, gizmoCorners[2]);

        Vector2 bottomLeftLocal;
        Vector2 topRightLocal;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, bottomLeftScreen, canvasCamera, out bottomLeftLocal);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, topRightScreen, canvasCamera, out topRightLocal);

        Vector2 paddingOffset = new Vector2(containerPadding, containerPadding);
        bottomLeftLocal += paddingOffset;
        topRightLocal -= paddingOffset;

        Vector2 paddedSize = topRightLocal - bottomLeftLocal;
        if (paddedSize.x <= 0f || paddedSize.y <= 0f)
        {
            return;
        }

        Vector3 worldBottomLeft = canvasRect.TransformPoint(bottomLeftLocal);
        Vector3 worldTopRight = canvasRect.TransformPoint(topRightLocal);

        Vector3 center = (worldBottomLeft + worldTopRight) * 0.5f;
        Vector3 size = worldTopRight - worldBottomLeft;

        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(center, size);
    }

    private void CachePanelPositions()
    {
        // Forces layout so the rect height is current when read during Start.
        Canvas.ForceUpdateCanvases();

        panelVisiblePosition = gamePanel.anchoredPosition;

        float panelHeight = gamePanel.rect.height;
        // When layout still reports zero height, sizeDelta.y is used instead. With the visible
        // spot at (0, 0) and height 600, the hidden spot is (0, -600), one panel height straight
        // down.
        if (Mathf.Approximately(panelHeight, 0f))
        {
            panelHeight = gamePanel.sizeDelta.y;
        }

        panelHiddenPosition = panelVisiblePosition - new Vector2(0f, panelHeight);
    }

    private void MovePanelInstantly(Vector2 targetPosition)
    {
        gamePanel.anchoredPosition = targetPosition;
    }

    private void ShowGamePanel()
    {
        // Activated first so the slide-up is visible from its first frame.
        gamePanel.gameObject.SetActive(true);
        Tween.UIAnchoredPosition(gamePanel, panelVisiblePosition, panelTweenDuration, Ease.OutCubic);
    }

    private void HideGamePanel()
    {
        Tween.UIAnchoredPosition(gamePanel, panelHiddenPosition, panelTweenDuration, Ease.InCubic);
        // Deactivates the panel once the slide-down has run its full duration.
        Tween.Delay(gamePanel, panelTweenDuration, onComplete: () =>
            gamePanel.gameObject.SetActive(false)
        );
    }

    private IEnumerator FinishSequence()
    {
        if (didWin)
        {
            winSfx.PlaySound();
        }   
        else
        {
            loseSfx.PlaySound();
        }
        
        // Leaves the result sound a second before the panel lowers.
        yield return new  WaitForSeconds(1f);
        
        HideGamePanel();
        
        panelLowerSFX.PlaySound();
        
        // onGameEnd fires as the slide-down begins, not after it ends; GetRewardMultiplier already
        // holds this round's value by then.
        onGameEnd?.Invoke(didWin);
    }

    private void OnTargetClick(ClickTarget target)
    {
        // Pitch follows progress before this click adds its points: no progress gives 0.8, half
        // the goal 1.15, goal reached 1.5; a zero goal uses 0.8.
        float normalized = pointsGoal > 0f ? Mathf.Clamp01(points / pointsGoal) : 0f;
        float pitch = Mathf.Lerp(0.8f, 1.5f, normalized);
        
        targetClickSFX.PlaySound(pitch);
        
        // Reaching the goal from a click is noticed on GameSequence's next tick.
        points += pointsPerTarget;

        activeTargets.Remove(target);

        Destroy(target.gameObject);
    }
    
    public void SetDifficulty(Difficulty difficulty, GameConfigMinigameBase baseSettings, GameConfigMinigameDifficulty settings)
    {
        // Duration and goal come from the per-difficulty settings; spawn interval, points,
        // lifetime and size come from the shared base settings.
        currentDifficulty = difficulty;
        
        // Store base settings
        baseGameDuration = settings.GameDuration;
        baseTargetSpawnInterval = baseSettings.TargetSpawnInterval;
        basePointsPerTarget = baseSettings.PointsPerTarget;
        basePointsPerSecond = baseSettings.PointsPerSecond;
        basePointsGoal = settings.PointsGoal;
        baseTargetLifetime = baseSettings.TargetLifetime;
        baseTargetSize = baseSettings.TargetSize;
        
        // Apply base settings
        ApplyBaseSettings();
    }

    private void ApplyBaseSettings()
    {
        // Resets only values that have base copies; additionalTargetChance and
        // maxAdditionalTargets keep whatever ApplyEquipmentBonuses last set, zero until it runs.
        gameDuration = baseGameDuration;
        targetSpawnInterval = baseTargetSpawnInterval;
        pointsPerTarget = basePointsPerTarget;
        pointsPerSecond = basePointsPerSecond;
        pointsGoal = basePointsGoal;
        targetLifetime = baseTargetLifetime;
        targetSize = baseTargetSize;
    }
    
    public void ApplyEquipmentBonuses(float _additionalTargetChance, float bonusPointsPerTarget, float bonusPointsPerSecond, float bonusGameDuration, float bonusTargetSize, int _maxAdditionalTargets)
    {
        // Always start from base settings
        ApplyBaseSettings();
        
        // Apply equipment bonuses
        pointsPerTarget = basePointsPerTarget + bonusPointsPerTarget;
        // Bonuses add to base values, not current ones, so repeated calls replace earlier bonuses
        // instead of stacking: base 10 plus bonus 5 gives 15 every time.
        pointsPerSecond = basePointsPerSecond + bonusPointsPerSecond;
        gameDuration = baseGameDuration + bonusGameDuration;
        targetSize = baseTargetSize + bonusTargetSize;
        
        // The chance is clamped to 0–1; the integer cap is stored as a float and compared in the
        // spawn loop.
        additionalTargetChance = Mathf.Clamp01(_additionalTargetChance);
        maxAdditionalTargets = _maxAdditionalTargets;
    }
    
    public float GetRewardMultiplier()
    {
        // 0 before any round ends, after a loss, or after a win with a zero goal; between 1 and 2
        // after a normal win. It holds until the next EndGame.
        return rewardMultiplier;
    }

}
